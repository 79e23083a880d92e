namespace Pelvevan.Models.Actions;

/// <summary>
/// How a UserAction runs on selected records: once, or once per record.
/// </summary>
public enum ActionRunType
{
    Single,
    Multiple
}
