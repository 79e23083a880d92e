namespace Pelvevan.Models.Actions;

/// <summary>
/// What an XML parse parameter returns.
/// </summary>
public enum ParserXmlResultTypes
{
    Value,
    InnerXml,
    OuterXml,
    Count
}
