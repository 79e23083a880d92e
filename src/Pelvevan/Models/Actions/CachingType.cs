namespace Pelvevan.Models.Actions;

/// <summary>
/// Where a method's result is cached.
/// </summary>
public enum CachingType
{
    None,
    Memory,
    Distributed
}
