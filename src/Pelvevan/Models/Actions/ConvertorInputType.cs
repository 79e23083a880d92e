namespace Pelvevan.Models.Actions;

/// <summary>
/// Where a ConvertorAction takes its input from.
/// </summary>
public enum ConvertorInputType
{
    File,
    Variable
}
