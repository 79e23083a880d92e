namespace Pelvevan.Models.Actions;

/// <summary>
/// The output an XSLT export produces.
/// </summary>
public enum XsltOutputFormat
{
    Xml,
    Html,
    Text,
    Pdf
}
