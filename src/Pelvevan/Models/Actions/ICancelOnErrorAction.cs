namespace Pelvevan.Models.Actions;

/// <summary>
/// An action whose run stops at the first error when CancelOnError is set.
/// </summary>
public interface ICancelOnErrorAction
{
    bool CancelOnError { get; set; }
}
