/*
 * Describes a wait of Seconds seconds; a zero or negative value only raises a warning and is not
 * rejected as an error.
 */
using System.Collections.Generic;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Waits a number of seconds.
/// </summary>
public class DelayAction : BaseAction
{
    public DelayAction()
    {
        DisplayName = "Delay";
    }

    public int Seconds { get; set; }

    protected override void ValidateAction(List<Error> errors)
    {
        if (Seconds <= 0)
        {
            AddError(errors, ErrorType.Warning, "The delay is 0 seconds.");
        }
    }
}
