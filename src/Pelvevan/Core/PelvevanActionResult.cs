using System.Collections.Generic;

namespace Pelvevan.Core;

/// <summary>
/// The outcome of running or validating an action: Result says how it ended, ResultObject holds
/// what it produced (for validation, the action it checked) and Errors the messages.
/// </summary>
public class PelvevanActionResult
{
    public PelvevanActionsResults Result { get; set; } = PelvevanActionsResults.Success;
    public object ResultObject { get; set; }
    public List<Error> Errors { get; set; } = new();

    /// <summary>
    /// How an action ended.
    /// </summary>
    public enum PelvevanActionsResults
    {
        Success,
        Failed,
        Canceled
    }
}
