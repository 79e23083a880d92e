namespace Pelvevan.Models.Actions;

/// <summary>
/// What a LoadFileAction loads.
/// </summary>
public enum LoadingFileTypes
{
    SingleFile,
    MultipleFiles,
    Directory
}
