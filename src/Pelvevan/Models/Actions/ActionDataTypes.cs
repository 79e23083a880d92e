namespace Pelvevan.Models.Actions;

/// <summary>
/// The type a file is cast to by a data parser.
/// </summary>
public enum ActionDataTypes
{
    String,
    Integer,
    Decimal,
    Boolean,
    DateTime,
    Json,
    Xml,
    DataTable,
    ByteArray
}
