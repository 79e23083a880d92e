// Stand-in for the Brism highlighter's CodeLanguage: the language a CodeBlock shows. The stand-in
// does not highlight; the language only becomes a "language-..." class on the code element.
namespace Brism
{
    public enum CodeLanguage
    {
        Plain = 0,
        CSharp = 1,
        Css = 2,
        Html = 3,
        JavaScript = 4,
        Json = 5,
        Markdown = 6,
        SQL = 7,
        XML = 8,
        Yaml = 9
    }
}
