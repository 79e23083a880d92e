/*
 * Prepares a mail-sending action for editing. Each time parameters arrive, OnParametersSet fills
 * any null containers on the bound action, loads template names with "Custom" first, and builds
 * the list of data-source variable names offered as attachments.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.Actions.SendMailActions
{
    public partial class SendMailActionEditComponent:PelvevanSolutionComponentBase
    {
        [Inject]
        private IActionTemplateService atService { get; set; }
        private List<string> TemplatesFileName = new List<string>();
        private string applicationPath;
        [Parameter]
        public SendMailAction MailAction { get; set; }
        [Inject]
        private IActionEditService actionEditService { get; set; }
        private List<string> AttachmentDataSources;
        protected override void OnParametersSet()
        {
            // Body is only created for HTML mail, so a plain-text action can still have a null
            // Body after this.
            if (MailAction.HtmlBody)
            {
                MailAction.Body ??= new PelvevanParameter();
            }
            // The ??= assignments keep existing values and only replace nulls, so later code can
            // use these members without null checks.
            MailAction.Recipients ??= new PelvevanParameters();
            MailAction.CCRecipients ??= new PelvevanParameters();
            MailAction.BccRecipients ??= new PelvevanParameters();
            MailAction.Attachments ??= new List<MailAttachmentMeta>();
            MailAction.Subject ??= new PelvevanParameter();
            applicationPath = Path.Combine(Pelvevan.Application.PelvevanApplication.Instance.Configuration.ApplicationPath, "xml");

            TemplatesFileName = 
                atService.GetAllFilesName(applicationPath, "Emails");
            // Index 0 puts "Custom" first: a service result of [A, B] becomes [Custom, A, B].
            TemplatesFileName.Insert(0, "Custom");

            // Building a new list on every parameter update stops names from earlier calls piling
            // up.
            AttachmentDataSources = new List<string>();

            // Names are appended by type in the order any, SQL, then CSV, and no duplicates are
            // removed.
            var AccessDataSources = actionEditService
                .GetIncomingVariableMetasByType(MailAction, ActionVariableTypes.AnyDataSource)
                .Select(p => p.Name)
                .ToList();

            AttachmentDataSources.AddRange(AccessDataSources);

            var SqlDataSources = actionEditService
                .GetIncomingVariableMetasByType(MailAction, ActionVariableTypes.SqlDataSource)
                .Select(p => p.Name)
                .ToList();

            AttachmentDataSources.AddRange(SqlDataSources);

            var CSVDataSources = actionEditService
                .GetIncomingVariableMetasByType(MailAction, ActionVariableTypes.CSVDataSource)
                .Select(p => p.Name)
                .ToList();

            AttachmentDataSources.AddRange(CSVDataSources);
        }
    }
}
