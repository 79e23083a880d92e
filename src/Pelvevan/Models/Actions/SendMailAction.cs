/*
 * Defines a mail step with sender, subject and body parameters, separate To, CC and Bcc recipient
 * lists, and attachments. Validation treats only missing recipients as an error.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Sends a mail with attachments.
/// </summary>
public class SendMailAction : BaseAction
{
    public SendMailAction()
    {
        DisplayName = "Send Mail";
    }

    public bool HtmlBody { get; set; }
    public PelvevanParameter Sender { get; set; } = new();
    public PelvevanParameter Subject { get; set; } = new();
    public PelvevanParameter Body { get; set; } = new();
    public PelvevanParameters Recipients { get; set; } = new();
    public PelvevanParameters CCRecipients { get; set; } = new();
    public PelvevanParameters BccRecipients { get; set; } = new();
    public List<MailAttachmentMeta> Attachments { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        // Only the To list is required. A mail whose recipients are all in CC or Bcc still gets
        // this error.
        if (IsEmpty(Recipients))
        {
            AddError(errors, ErrorType.Error, "The mail has no recipient.");
        }

        // A missing subject or sender only warns, so such a mail still passes validation. Body and
        // Attachments are not checked.
        if (IsEmpty(Subject))
        {
            AddError(errors, ErrorType.Warning, "The mail has no subject.");
        }

        if (IsEmpty(Sender))
        {
            AddError(errors, ErrorType.Warning, "The mail has no sender; the default sender is used.");
        }
    }
}
