/*
 * Describes a toast step: the title and message it shows, the notification type, and an optional
 * page to navigate to.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Shows a toast of a type, optionally leading to a page.
/// </summary>
public class ToastAction : BaseAction, IUserInteractive
{
    public ToastAction()
    {
        DisplayName = "Toast";
    }

    public PelvevanParameter Title { get; set; } = new();
    public PelvevanParameter Message { get; set; } = new();
    public string Navigation { get; set; }
    public INotification.NotificationType ToastType { get; set; }

    protected override void ValidateAction(List<Error> errors)
    {
        // The title may stay empty. Only a missing message is reported, and it is reported as an
        // error.
        if (IsEmpty(Message))
        {
            AddError(errors, ErrorType.Error, "No message is given.");
        }
    }
}
