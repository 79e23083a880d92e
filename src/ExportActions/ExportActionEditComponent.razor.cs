/*
 * Edits an export action's template folder, template file and template parameters, building the
 * Blazor render tree by hand. OnParametersSet loads the folders under the application's xml
 * directory, the files of the chosen folder and the names of incoming business-entity variables,
 * and for XSLT actions discovers stylesheet parameters once per action, folder and template.
 * Choosing a folder or file first passes ConvertorParametersCheck, which may ask the user to
 * confirm; if they decline, the selection is cancelled. Stylesheets have their top-level
 * parameters discovered and merged with existing bindings, while other templates get one variable
 * parameter per name from the template service. Both template paths then copy ExportResult
 * metadata onto the outgoing variables, and discovery errors are kept in templateError and shown
 * as an alert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Application;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.DropDowns;
using Microsoft.AspNetCore.Components.Web;

namespace Pelvevan.Blazor.Editor.Components.Actions.ExportActions
{
    public class ExportActionEditComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// The action being edited; every handler below changes it in place rather than working on
        /// a copy.
        /// </summary>
        [Parameter]
        public ExportAction ExportAction { get; set; }

        [Inject]
        private SfDialogService dialogService { get; set; }

        [Inject]
        private IActionEditService actionEditService { get; set; }

        [Inject]
        IActionTemplateService atService { get; set; }

        /// <summary>
        /// Stays null until a folder is known; the render treats null and empty alike and shows "No
        /// Template found".
        /// </summary>
        private List<string> TemplateFiles;

        private List<string> DirectoryNames = new List<string>();
        /// <summary>
        /// Enum member names used as the format dropdown's items; ChangeXsltFormat parses the
        /// picked name back with Enum.TryParse.
        /// </summary>
        private static readonly string[] XsltOutputFormats = Enum.GetNames(typeof(XsltOutputFormat));
        /// <summary>
        /// The "xml" subfolder of the configured application path, set in OnParametersSet; folder
        /// and file lookups use it, but XSLT discovery is given the bare ApplicationPath plus
        /// folder and file.
        /// </summary>
        string applicationPath;

        /// <summary>
        /// Names of incoming variables of type BusinessEntity; SbelList below holds the
        /// ShortBusinessEntity ones, and both go to every parameter row.
        /// </summary>
        List<string> BeList;
        List<string> SbelList;
        /// <summary>
        /// Tooltip text for both dropdowns, rewritten by CheckFileTypeDropdown each time it runs
        /// during render.
        /// </summary>
        string inUseVariableMessage = "";
        string templateError;
        /// <summary>
        /// Scope key of the last template discovered in OnParametersSet, so repeated parameter sets
        /// for the same template do not rediscover and overwrite it.
        /// </summary>
        string inspectedTemplate;

        /// <summary>
        /// Sequence numbers are fixed literals per source position, as Blazor's diff expects; new
        /// markup needs its own unused numbers, not a renumbering of these.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row-flex");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-group w-50");
            builder.AddMarkupContent(6, "<div class=\"card-header \"><div><label>Template Folder: </label></div></div>");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-element");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "title", inUseVariableMessage);
            builder.OpenComponent<SfDropDownList<string, string>>(11);
            // False while any outgoing variable other than ActionName and ActionDescription is
            // used by another action; the same call sets inUseVariableMessage.
            builder.AddComponentParameter(12, "Enabled", CheckFileTypeDropdown());
            builder.AddComponentParameter(13, "DataSource", (IEnumerable<string>)DirectoryNames);
            builder.AddComponentParameter(14, "Value", ExportAction.FolderName);
            // Events are attached through a nested DropDownListEvents; a handler that sets
            // args.Cancel keeps the previous value selected.
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<DropDownListEvents<string, string>>(16);
                events.AddComponentParameter(17, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, FileTypeChanged));
                events.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The template picker appears only once a folder has been chosen.
            if (!string.IsNullOrEmpty(ExportAction.FolderName))
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "card-group w-50");
                builder.AddMarkupContent(20, "<div class=\"card-header \"><div><label>Select Template</label></div></div>");
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "card-element");
                if (TemplateFiles != null && TemplateFiles.Count > 0)
                {
                    builder.OpenElement(23, "div");
                    builder.AddAttribute(24, "title", inUseVariableMessage);
                    builder.OpenComponent<SfDropDownList<string, string>>(25);
                    builder.AddComponentParameter(26, "Enabled", CheckFileTypeDropdown());
                    builder.AddComponentParameter(27, "DataSource", (IEnumerable<string>)TemplateFiles);
                    builder.AddComponentParameter(28, "Value", ExportAction.TemplateName);
                    builder.AddAttribute(29, "ChildContent", (RenderFragment)(events =>
                    {
                        events.OpenComponent<DropDownListEvents<string, string>>(30);
                        events.AddComponentParameter(31, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, TemplateFileChanged));
                        events.CloseComponent();
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(32, "<strong> No Template found </strong>");
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            // Shows the last discovery error from RefreshXsltParameters or TemplateFileChanged; a
            // successful discovery or a non-XSLT selection clears it.
            if (!string.IsNullOrEmpty(templateError))
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "alert alert-danger");
                builder.AddAttribute(35, "role", "alert");
                builder.AddContent(36, templateError);
                builder.CloseElement();
            }

            // Format picker and refresh button appear only for XSLT actions.
            if (ExportAction.IsXslt)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "edit-card");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "row-flex");

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "card-group w-50");
                builder.AddMarkupContent(43, "<div class=\"card-header\"><div><label>XSLT output format</label></div></div>");
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "card-element");
                builder.OpenComponent<SfDropDownList<string, string>>(46);
                builder.AddComponentParameter(47, "DataSource", (IEnumerable<string>)XsltOutputFormats);
                // ToString yields one of the names in XsltOutputFormats, so the current value
                // matches a list item.
                builder.AddComponentParameter(48, "Value", ExportAction.XsltOutputFormat.ToString());
                builder.AddAttribute(49, "ChildContent", (RenderFragment)(events =>
                {
                    events.OpenComponent<DropDownListEvents<string, string>>(50);
                    events.AddComponentParameter(51, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, ChangeXsltFormat));
                    events.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "card-group w-50");
                builder.AddMarkupContent(54, "<div class=\"card-header\"><div><label>Template parameters</label></div></div>");
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "card-element");
                builder.OpenElement(57, "button");
                builder.AddAttribute(58, "type", "button");
                builder.AddAttribute(59, "class", "btn btn-secondary");
                // An EventCallback bound to this component re-renders it after
                // RefreshXsltParameters returns, so new rows or an error show without an explicit
                // StateHasChanged.
                builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshXsltParameters));
                builder.AddContent(61, "Refresh template parameters");
                builder.CloseElement();
                builder.AddMarkupContent(62, "\n");
                builder.AddMarkupContent(63, "<small>Top-level xsl:param inputs. Existing bindings are preserved by name. Unconfigured rows use stylesheet defaults when present.</small>");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            // The parameter card needs both a template name and a loaded, non-empty file list.
            if (!string.IsNullOrEmpty(ExportAction.TemplateName) && TemplateFiles != null && TemplateFiles.Count > 0)
            {
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "edit-card");
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "card-header ");
                builder.OpenElement(68, "div");
                builder.OpenElement(69, "label");
                builder.AddContent(70, ExportAction.TemplateName);
                builder.AddContent(71, " template");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "card-element");
                // Each parameter gets its own CascadingValue and table; suggestions are fetched
                // again for every parameter on every render.
                foreach (var parameter in ExportAction.TemplateParameters.Parameters)
                {
                    builder.OpenComponent<CascadingValue<List<MonacoSuggestionModel>>>(74);
                    builder.AddComponentParameter(75, "Name", "SuggestionVariables");
                    builder.AddComponentParameter(76, "Value", actionEditService.GetSuggestions(Solution, ExportAction, new List<string> { "Export template parameters" }));
                    builder.AddComponentParameter(77, "ChildContent", (RenderFragment)(table =>
                    {
                        table.OpenElement(78, "table");
                        table.AddAttribute(79, "class", "table table-sm parameter-table");
                        table.AddMarkupContent(80, "<thead><tr><th width=\"20%\"></th><th width=\"20%\"></th><th width=\"60%\"></th></tr></thead>");
                        table.OpenElement(81, "tbody");
                        table.OpenComponent<ParameterRowComponent>(82);
                        // Rows show only the value editor, with the parameter name as placeholder
                        // and no remove button, so the list can only be changed by choosing or
                        // refreshing a template.
                        table.AddComponentParameter(83, "ValueOnly", true);
                        table.AddComponentParameter(84, "Parameter", parameter);
                        table.AddComponentParameter(85, "PlaceHolder", parameter.Name);
                        table.AddComponentParameter(86, "HideRemoveButton", true);
                        table.AddComponentParameter(87, "ShowLabel", false);
                        table.AddComponentParameter(88, "IsConstraint", true);
                        table.AddComponentParameter(89, "BeList", BeList);
                        table.AddComponentParameter(90, "SbelList", SbelList);
                        table.AddComponentParameter(91, "Action", (IAction)ExportAction);
                        table.CloseComponent();
                        table.CloseElement();
                        table.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Rediscovers the current stylesheet's parameters and merges them with the existing
        /// bindings by name, so values the user already set are kept.
        /// </summary>
        private void RefreshXsltParameters()
        {
            try
            {
                // Reads from the bare ApplicationPath with the folder and file name; a missing or
                // invalid stylesheet surfaces as an exception caught below.
                var definitions = XsltTemplateService.DiscoverFile(
                    PelvevanApplication.Instance.Configuration.ApplicationPath,
                    ExportAction.FolderName,
                    ExportAction.TemplateName);
                var merged = XsltTemplateService.MergeBindings(
                    definitions,
                    (ExportAction.TemplateParameters ?? (ExportAction.TemplateParameters = new PelvevanParameters())).Parameters);
                // Clears and refills the existing list rather than replacing it, so the same
                // PelvevanParameters instance stays on the action. The refill runs only after the
                // merge succeeds, so a failed discovery never leaves the list empty.
                ExportAction.TemplateParameters.Parameters.Clear();
                foreach (var binding in merged) ExportAction.TemplateParameters.Parameters.Add(binding);
                // Clears an error left by an earlier failed discovery.
                templateError = null;
            }
            catch (Exception exception)
            {
                // Only XsltExportException text reaches the alert; any other exception shows a
                // fixed message, and the parameter list is left as it was.
                templateError = exception is XsltExportException ? exception.Message : "Unable to discover XSLT template parameters.";
            }
        }

        /// <summary>
        /// Names that do not parse are ignored, leaving the format unchanged; a valid one is stored
        /// and the ExportResult metadata is synced again.
        /// </summary>
        private void ChangeXsltFormat(SelectEventArgs<string> args)
        {
            if (!Enum.TryParse(args.ItemData, out XsltOutputFormat outputFormat)) return;
            ExportAction.XsltOutputFormat = outputFormat;
            UpdateOutputMetadata();
        }

        /// <summary>
        /// Runs on every parameter set from the parent, so lists are reloaded each time, while XSLT
        /// discovery is guarded by inspectedTemplate.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Ensures render and the handlers can enumerate Parameters without null checks.
            ExportAction.TemplateParameters ??= new PelvevanParameters();
            applicationPath = Path.Combine(PelvevanApplication.Instance.Configuration.ApplicationPath, "xml");
            BeList = actionEditService.GetIncomingVariableMetasByType(ExportAction, ActionVariableTypes.BusinessEntity).Select(p => p.Name).ToList();
            SbelList = actionEditService.GetIncomingVariableMetasByType(ExportAction, ActionVariableTypes.ShortBusinessEntity).Select(p => p.Name).ToList();

            DirectoryNames = atService.GetDirectories(applicationPath);

            if (!string.IsNullOrEmpty(ExportAction.FolderName))
            {
                // With no folder, TemplateFiles keeps whatever it held before, or null on first
                // load.
                TemplateFiles = atService.GetAllFilesName(applicationPath, ExportAction.FolderName);
            }

            // For example, action 7 with folder "Invoices" and file "report.xslt" gives
            // "7/Invoices/report.xslt"; any change in the three parts triggers a new discovery.
            var templateScope = $"{ExportAction.ActionId}/{ExportAction.FolderName}/{ExportAction.TemplateName}";
            if (ExportAction.IsXslt && inspectedTemplate != templateScope)
            {
                inspectedTemplate = templateScope;
                // Errors are held in templateError rather than thrown, so parameter setting always
                // completes.
                RefreshXsltParameters();
            }
        }

        /// <summary>
        /// Handles a folder choice; picking the folder already set does nothing.
        /// </summary>
        private async Task FileTypeChanged(SelectEventArgs<string> args)
        {

            if (ExportAction.FolderName != args.ItemData)
            {
                var result = await ConvertorParametersCheck();
                if (!result)
                {
                    // Cancelling keeps the old folder shown and leaves the action untouched.
                    args.Cancel = true;
                    return;
                }
                ExportAction.FolderName = args.ItemData;
                // A new folder clears the template and all its parameters, since the old file no
                // longer belongs to the list.
                ExportAction.TemplateName = "";
                ExportAction.TemplateParameters = new PelvevanParameters();
                TemplateFiles = new List<string>();
                // Reloads the file list for the new folder; an empty result renders "No Template
                // found".
                TemplateFiles = atService.GetAllFilesName(applicationPath, args.ItemData);

                StateHasChanged();
            }
        }
        /// <summary>
        /// Splits on file extension: stylesheets go through discovery and merging, all other files
        /// through the template service's parameter names.
        /// </summary>
        private async Task TemplateFileChanged(SelectEventArgs<string> args)
        {
            // Compared in lower case, so "Report.XSL" counts; a name without an extension yields
            // an empty string and takes the non-XSLT path.
            if (new[] { ".xslt", ".xsl" }.Contains(Path.GetExtension(args.ItemData).ToLowerInvariant()))
            {
                try
                {
                    // Discovery runs before any confirmation, so a file that fails to load is
                    // rejected without prompting and the action is left unchanged.
                    var definitions = XsltTemplateService.DiscoverFile(
                        PelvevanApplication.Instance.Configuration.ApplicationPath,
                        ExportAction.FolderName,
                        args.ItemData);
                    // Confirmation is asked only when switching to a different file; reselecting
                    // the current one skips the dialog.
                    if (ExportAction.TemplateName != args.ItemData && !await ConvertorParametersCheck())
                    {
                        args.Cancel = true;
                        return;
                    }
                    // Reselecting the same file keeps its current bindings; a new file passes
                    // null, so the merged list holds only what the stylesheet defines.
                    var bindings = ExportAction.TemplateName == args.ItemData
                        ? ExportAction.TemplateParameters?.Parameters
                        : null;
                    var merged = XsltTemplateService.MergeBindings(definitions, bindings);
                    ExportAction.TemplateName = args.ItemData;
                    // A new PelvevanParameters instance replaces the old one, unlike
                    // RefreshXsltParameters, which refills the existing list.
                    ExportAction.TemplateParameters = new PelvevanParameters();
                    foreach (var binding in merged) ExportAction.TemplateParameters.Parameters.Add(binding);
                    UpdateOutputMetadata();
                    templateError = null;
                }
                catch (Exception exception)
                {
                    // Cancelling on error keeps the previously chosen file selected.
                    args.Cancel = true;
                    templateError = exception is XsltExportException ? exception.Message : "Unable to discover XSLT template parameters.";
                }
                // The XSLT path ends here whether it succeeded or failed.
                return;
            }

            // A non-XSLT choice clears any stylesheet error still showing.
            templateError = null;

            // Reselecting the current non-XSLT template keeps its parameters and values untouched.
            if (ExportAction.TemplateName != args.ItemData)
            {
                var result = await ConvertorParametersCheck();
                if (!result)
                {
                    args.Cancel = true;
                    return;
                }
                ExportAction.TemplateName = args.ItemData;
                ExportAction.TemplateParameters = new PelvevanParameters();
                // Each name returned becomes a Variable parameter with no value yet.
                foreach (var parameter in atService.GetTemplateParameters(applicationPath, ExportAction.FolderName, args.ItemData))
                {
                    ExportAction.TemplateParameters.Parameters.Add(new PelvevanParameter
                    {
                        Name = parameter,
                        ParameterType=PelvevanParameterType.Variable
                    });
                }
                UpdateOutputMetadata();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Returns true when nothing would be lost. The first dialog appears when there are
        /// outgoing variables besides ActionName and ActionDescription and a parameter has a value;
        /// the second appears whenever a parameter has a value. With parameters A = "x" and B = ""
        /// and an outgoing ExportResult, both dialogs show and both must be confirmed; with only
        /// empty values, neither shows.
        /// </summary>
        private async Task<bool> ConvertorParametersCheck()
        {
            var result = true;
            var variableMetaList = ExportAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription");
            //Warning: this actions will remove all related variables
            if (variableMetaList != null && variableMetaList.Count() > 0)
            {
                if (ExportAction.TemplateParameters != null && ExportAction.TemplateParameters.Parameters.Count > 0)
                {
                    // Null or empty values do not count, so a template whose parameters were never
                    // filled in is replaced without asking.
                    if (ExportAction.TemplateParameters.Parameters.Any(x => !string.IsNullOrEmpty(x.Value)))
                    {
                        result = await dialogService.ConfirmAsync("Changing the template will remove all outgoing variables. Are you sure you want to continue?", "", new DialogOptions
                        {
                            PrimaryButtonOptions = new DialogButtonOptions() { Content = "Ok" },
                            CancelButtonOptions = new DialogButtonOptions() { Content = "Cancel" }
                        });
                        if (!result)
                        {
                            return false;
                        }
                    }
                }
            }


            if (ExportAction.TemplateParameters != null && ExportAction.TemplateParameters.Parameters.Count > 0 && ExportAction.TemplateParameters.Parameters.Any(x => !string.IsNullOrEmpty(x.Value)))
            {
                result = await dialogService.ConfirmAsync("Changing the template or file type will remove existing export variables and reset all export parameters. Are you sure you want to continue?", "", new DialogOptions
                {
                    PrimaryButtonOptions = new DialogButtonOptions() { Content = "Ok" },
                    CancelButtonOptions = new DialogButtonOptions() { Content = "Cancel" }
                });
                if (!result)
                {
                    return false;
                }
            }
            return result;
        }


        /// <summary>
        /// Decides whether the folder and template dropdowns are enabled; it resets the tooltip
        /// first so a stale message clears once no variable is in use.
        /// </summary>
        private bool CheckFileTypeDropdown()
        {
            inUseVariableMessage = "";
            var variableMetaList = ExportAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription");
            //error message: when file type has been changed and variable still is in use by another action.
            //change template with file type 

            if (variableMetaList != null)
            {
                foreach (var cascadedVariable in variableMetaList)
                {
                    // A non-empty list means another action uses this variable; the first such
                    // variable disables both dropdowns and ends the scan.
                    var list = ExportAction.VariableIsInUse(cascadedVariable);
                    if (list != null && list.Count > 0)
                    {
                        inUseVariableMessage = "Template and File Type cannot be changed because export variables are used by following actions.";
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Copies Type, TypeString, FileType and Variable from the action's local ExportResult
        /// variable onto every outgoing cascaded variable named ExportResult; without a local one
        /// nothing changes.
        /// </summary>
        private void UpdateOutputMetadata()
        {
            var exportResult = ExportAction.GetLocalVariables().FirstOrDefault(v => v.LocalName == "ExportResult");
            if (exportResult == null) return;
            foreach (var variable in ExportAction.OutgoingCascadedVariablesMeta.Where(v => v.LocalName == "ExportResult"))
            {
                variable.Type = exportResult.Type;
                variable.TypeString = exportResult.TypeString;
                variable.FileType = exportResult.FileType;
                variable.Variable = exportResult.Variable;
            }
        }
    }
}
