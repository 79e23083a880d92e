/*
 * Renders a send-mail action's debug view: an Is Html row, then one variable block holding the
 * optional sender, subject, recipients, optional CC and BCC lists, optional attachments and body,
 * each shown with the shared parameter viewer. Single values get a fixed ParameterName label; list
 * entries get a one-based ParameterIndex instead. Sender, CC, BCC and attachments are skipped when
 * their source is null or empty, while subject, the recipient heading and body are always
 * rendered.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Microsoft.AspNetCore.Components.Rendering;
using System;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class SendMailActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public SendMailAction SendMailAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "row-item");
        __builder.AddMarkupContent(2, "<div class=\"name\">\n        Is Html\n    </div>\n    ");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "value type");
        // HtmlBody is boxed to object, so AddContent renders the value's string form in the value
        // cell.
        __builder.AddContent(5, (object)this.SendMailAction.HtmlBody);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(6, "\n\n");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "variable");
        // When Sender is null neither the Sender heading nor its viewer is emitted, so the block
        // starts with Subject.
        if (this.SendMailAction.Sender != null)
        {
            __builder.AddMarkupContent(9, "<div class=\"variable-name\">Sender</div>\n        ");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "variable-content");
            __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(12);
            __builder.AddComponentParameter(13, "Parameter", (object)this.SendMailAction.Sender);
            __builder.AddComponentParameter(14, "ParameterName", (object)"Sender");
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        __builder.AddMarkupContent(15, "<div class=\"variable-name\">Subject</div>\n    ");
        __builder.OpenElement(16, "div");
        __builder.AddAttribute(17, "class", "variable-content");
        __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(18);
        __builder.AddComponentParameter(19, "Parameter", (object)this.SendMailAction.Subject);
        __builder.AddComponentParameter(20, "ParameterName", (object)"Subject");
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(21, "\n    ");
        __builder.AddMarkupContent(22, "<div class=\"variable-name\">Recipient</div>");
        // Recipients and its Parameters list are used without a null check, so both must be set;
        // an empty list leaves the Recipient heading with no entries beneath it.
        foreach (Pelvevan.Models.PelvevanModels.PelvevanParameter recipient in this.SendMailAction.Recipients.Parameters)
        {
            __builder.OpenElement(23, "div");
            __builder.AddAttribute(24, "class", "variable-content");
            __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(25);
            __builder.AddComponentParameter(26, "Parameter", (object)recipient);
            // The label index comes from IndexOf plus one, so distinct entries at positions 0, 1
            // and 2 are labelled 1, 2 and 3, while an entry equal to an earlier one gets the
            // earlier entry's number.
            __builder.AddComponentParameter(27, "ParameterIndex", (object)(this.SendMailAction.Recipients.Parameters.IndexOf(recipient) + 1));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        // Unlike Recipients, a null or empty CC list hides the heading too, so no CC heading ever
        // appears without entries; the BCC section below follows the same rule.
        if (this.SendMailAction.CCRecipients != null && this.SendMailAction.CCRecipients.Parameters.Count > 0)
        {
            __builder.AddMarkupContent(28, "<div class=\"variable-name\">CC</div>");
            foreach (Pelvevan.Models.PelvevanModels.PelvevanParameter recipient in this.SendMailAction.CCRecipients.Parameters)
            {
                __builder.OpenElement(29, "div");
                __builder.AddAttribute(30, "class", "variable-content");
                __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(31);
                __builder.AddComponentParameter(32, "Parameter", (object)recipient);
                __builder.AddComponentParameter(33, "ParameterIndex", (object)(this.SendMailAction.CCRecipients.Parameters.IndexOf(recipient) + 1));
                __builder.CloseComponent();
                __builder.CloseElement();
            }
        }
        if (this.SendMailAction.BccRecipients != null && this.SendMailAction.BccRecipients.Parameters.Count > 0)
        {
            __builder.AddMarkupContent(34, "<div class=\"variable-name\">BCC</div>");
            foreach (Pelvevan.Models.PelvevanModels.PelvevanParameter recipient in this.SendMailAction.BccRecipients.Parameters)
            {
                __builder.OpenElement(35, "div");
                __builder.AddAttribute(36, "class", "variable-content");
                __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(37);
                __builder.AddComponentParameter(38, "Parameter", (object)recipient);
                __builder.AddComponentParameter(39, "ParameterIndex", (object)(this.SendMailAction.BccRecipients.Parameters.IndexOf(recipient) + 1));
                __builder.CloseComponent();
                __builder.CloseElement();
            }
        }
        if (this.SendMailAction.Attachments != null && this.SendMailAction.Attachments.Count > 0)
        {
            __builder.AddMarkupContent(40, "<div class=\"variable-name\">Attachments</div>");
            // Each attachment passes FileName as the shown parameter and FileData as FileDataName,
            // together with the action's incoming variable metadata list, and is numbered by its
            // position in Attachments.
            foreach (MailAttachmentMeta attachment in this.SendMailAction.Attachments)
            {
                __builder.OpenElement(41, "div");
                __builder.AddAttribute(42, "class", "variable-content");
                __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(43);
                __builder.AddComponentParameter(44, "Parameter", (object)attachment.FileName);
                __builder.AddComponentParameter(45, "FileDataName", (object)attachment.FileData);
                __builder.AddComponentParameter(46, "IncomingVariableMetaList", (object)this.SendMailAction.IncomingCascadedVariablesMeta);
                __builder.AddComponentParameter(47, "ParameterIndex", (object)(this.SendMailAction.Attachments.IndexOf(attachment) + 1));
                __builder.CloseComponent();
                __builder.CloseElement();
            }
        }
        // Body is the last entry of the variable block; the final CloseElement closes the wrapper
        // div that holds every section from the sender onward.
        __builder.AddMarkupContent(48, "<div class=\"variable-name\">Body</div>\n    ");
        __builder.OpenElement(49, "div");
        __builder.AddAttribute(50, "class", "variable-content");
        __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(51);
        __builder.AddComponentParameter(52, "Parameter", (object)this.SendMailAction.Body);
        __builder.AddComponentParameter(53, "ParameterName", (object)"Body");
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
