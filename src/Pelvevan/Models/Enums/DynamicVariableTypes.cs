namespace Pelvevan.Models.Enums;

/// <summary>
/// How a text with variables is edited and read: as plain text, JSON or XML, as one text value,
/// or as key=value lines.
/// </summary>
public enum DynamicVariableTypes
{
    Text,
    Json,
    Xml,
    TextValue,
    TextKeyValue
}
