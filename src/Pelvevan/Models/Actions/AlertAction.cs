/*
 * Defines a one-button alert step from a title, a message and the confirm button's style, checked
 * by the common Validate.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Shows a message the user closes with one button.
/// </summary>
public class AlertAction : BaseAction, IUserInteractive
{
    public AlertAction()
    {
        DisplayName = "Alert";
    }

    public PelvevanButtonStyle ConfirmButtonStyle { get; set; } = new();
    public PelvevanParameter Title { get; set; } = new();
    public PelvevanParameter Message { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        // A missing or whitespace-only message is an Error, which makes Validate report Failed.
        if (IsEmpty(Message))
        {
            AddError(errors, ErrorType.Error, "No message is given.");
        }

        // A missing title is only a Warning, so validation can still succeed.
        if (IsEmpty(Title))
        {
            AddError(errors, ErrorType.Warning, "No title is given.");
        }
    }
}
