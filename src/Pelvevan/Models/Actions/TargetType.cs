namespace Pelvevan.Models.Actions;

/// <summary>
/// How a GetEntityAction finds its record: by identifier or by where constraints.
/// </summary>
public enum TargetType
{
    Identifier,
    Constraint,
    Database
}
