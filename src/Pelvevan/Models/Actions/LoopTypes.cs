namespace Pelvevan.Models.Actions;

/// <summary>
/// What a LoopAction iterates over.
/// </summary>
public enum LoopTypes
{
    StringList,
    IntegerList,
    FloatList,
    BooleanList,
    EntityList,
    FilesList,
    FoldersList
}
