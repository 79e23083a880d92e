namespace Pelvevan.Models.Actions;

/// <summary>
/// What a DataParserAction parses; Caster casts a file to another type.
/// </summary>
public enum DataParserInputTypes
{
    Json,
    Xml,
    Regex,
    DataTable,
    Caster,
    File
}
