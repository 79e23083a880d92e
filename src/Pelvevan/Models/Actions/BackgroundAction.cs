/*
 * Configures a starting action the server runs on a schedule: when it starts and may end, whether
 * and how often it recurs, how many tries it gets and which user it runs as. Its own validation
 * adds two rules to the common ones.
 */
using System.Collections.Generic;
using System;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An action run by the server on a schedule, once or recurrently.
/// </summary>
public class BackgroundAction : BaseAction, IStartingAction, ICancelOnErrorAction
{
    public BackgroundAction()
    {
        DisplayName = "Background Action";
    }

    public bool Published { get; set; }
    public bool CancelOnError { get; set; }
    public string GroupName { get; set; }
    public BackgroundWorkerType WorkerType { get; set; }
    /// <summary>
    /// Defaults to the local time at which the object is created.
    /// </summary>
    public DateTime StartAt { get; set; } = DateTime.Now;
    public DateTime? EndAt { get; set; }
    public int RecurrentValue { get; set; }
    public BackgroundWorkerRecurrentTypes RecurrentType { get; set; }
    public int NumberOfTries { get; set; } = 1;
    /// <summary>
    /// The user the action runs as.
    /// </summary>
    public string UserId { get; set; }

    protected override void ValidateAction(List<Error> errors)
    {
        // A null EndAt means no end, so this check is skipped.
        if (EndAt.HasValue && EndAt.Value < StartAt)
        {
            AddError(errors, ErrorType.Error, "The end lies before the start.");
        }
        // Zero tries passes this check; only a negative count is an Error.
        if (NumberOfTries < 0)
        {
            AddError(errors, ErrorType.Error, "The number of tries cannot be negative.");
        }
    }
}
