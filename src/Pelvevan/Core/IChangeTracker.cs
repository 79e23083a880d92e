namespace Pelvevan.Core;

/// <summary>
/// Something that reports when it has changed, so views can refresh or revalidate.
/// </summary>
public interface IChangeTracker
{
    event System.Action Changed;
}
