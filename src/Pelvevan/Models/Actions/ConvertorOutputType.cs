namespace Pelvevan.Models.Actions;

/// <summary>
/// What a ConvertorAction produces; the name is stored as the file type.
/// </summary>
public enum ConvertorOutputType
{
    Pdf,
    Image,
    Xls,
    Xlsx,
    Compress,
    Decompress
}
