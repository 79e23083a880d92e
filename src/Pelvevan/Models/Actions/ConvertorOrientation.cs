namespace Pelvevan.Models.Actions;

/// <summary>
/// Page orientation of a PDF conversion.
/// </summary>
public enum ConvertorOrientation
{
    Portrait,
    Landscape
}
