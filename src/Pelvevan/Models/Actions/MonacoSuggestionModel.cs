namespace Pelvevan.Models.Actions;

/// <summary>
/// A completion offered in a parameter editor: Name is the variable reference (e.g.
/// "Parameter:x"), Label what the list shows, InsertText what is inserted (e.g. "$$Parameter:x$$").
/// </summary>
public class MonacoSuggestionModel
{
    public string Name { get; set; }
    public string Label { get; set; }
    public string InsertText { get; set; }
}
