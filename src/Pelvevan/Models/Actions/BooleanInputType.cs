namespace Pelvevan.Models.Actions;

/// <summary>
/// How a boolean set-variable item gets its value.
/// </summary>
public enum BooleanInputType
{
    Constant,
    Compare
}
