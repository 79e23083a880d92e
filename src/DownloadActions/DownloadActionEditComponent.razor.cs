/*
 * Renders the editing form for a download action as two cards, one for the file name and one for
 * the file data, each holding a single value-only ParameterRowComponent. Each editor is wrapped in
 * a CascadingValue named SuggestionVariables that carries suggestions built by actionEditService
 * for this action, so nested components can pick them up by that name. OnParametersSet creates an
 * empty FileName parameter when none is set, so the file name editor appears on the next render.
 * The file data editor is drawn only when FileData is already present, and it also receives the
 * action and the incoming variables filtered by GetActionDataSource.
 */
using System.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.Actions.DownloadActions
{
    public class DownloadActionEditComponent : PelvevanSolutionComponentBase
    {
        [Inject] private IActionTemplateService atService { get; set; }

        [Inject] private IActionEditService actionEditService { get; set; }

        /// <summary>
        /// Must be supplied by the parent, because OnParametersSet and BuildRenderTree dereference
        /// it without a null check.
        /// </summary>
        [Parameter]
        public DownloadAction DownloadAction { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals, one per source position, including those inside the
        /// ChildContent lambdas, so Blazor's diff can match frames between renders; keep them
        /// constant and unique when editing the markup.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // File name
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.AddMarkupContent(2, "<div class=\"card-header\"><div><label>File Name: </label></div></div>\n    ");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-element");
            // When no FileName parameter exists the card still renders, but only with its header
            // and an empty card-element div.
            if (DownloadAction.FileName != null)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "w-100");
                builder.OpenComponent<CascadingValue<List<MonacoSuggestionModel>>>(7);
                builder.AddComponentParameter(8, "Name", "SuggestionVariables");
                // The suggestion list is rebuilt on every render, and GetSuggestions receives the
                // label "File name" for this card.
                builder.AddComponentParameter(9, "Value",
                    actionEditService.GetSuggestions(Solution, DownloadAction, new List<string> { "File name" }));
                builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(tableBuilder =>
                {
                    tableBuilder.OpenElement(11, "table");
                    tableBuilder.AddAttribute(12, "class", "table table-sm parameter-table");
                    tableBuilder.OpenElement(13, "tbody");
                    tableBuilder.OpenComponent<ParameterRowComponent>(14);
                    tableBuilder.AddComponentParameter(15, "ValueOnly", true);
                    tableBuilder.AddComponentParameter(16, "Parameter", DownloadAction.FileName);
                    tableBuilder.AddComponentParameter(17, "ShowLabel", false);
                    tableBuilder.AddComponentParameter(18, "IsConstraint", false);
                    tableBuilder.CloseComponent();
                    tableBuilder.CloseElement();
                    tableBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // File data
            builder.AddMarkupContent(19, "\n");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "edit-card");
            builder.AddMarkupContent(22, "<div class=\"card-header\"><div><label>Select File</label></div></div>\n    ");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "card-element");
            // FileData is not created in OnParametersSet, so unlike the file name card this one
            // stays empty until something else assigns it.
            if (DownloadAction.FileData != null)
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "w-100");
                builder.OpenComponent<CascadingValue<List<MonacoSuggestionModel>>>(27);
                builder.AddComponentParameter(28, "Name", "SuggestionVariables");
                builder.AddComponentParameter(29, "Value",
                    actionEditService.GetSuggestions(Solution, DownloadAction, new List<string> { "File data" }));
                builder.AddComponentParameter(30, "ChildContent", (RenderFragment)(tableBuilder =>
                {
                    tableBuilder.OpenElement(31, "table");
                    tableBuilder.AddAttribute(32, "class", "table table-sm parameter-table");
                    tableBuilder.OpenElement(33, "tbody");
                    tableBuilder.OpenComponent<ParameterRowComponent>(34);
                    tableBuilder.AddComponentParameter(35, "ValueOnly", true);
                    tableBuilder.AddComponentParameter(36, "Parameter", DownloadAction.FileData);
                    tableBuilder.AddComponentParameter(37, "ShowLabel", false);
                    tableBuilder.AddComponentParameter(38, "IsConstraint", false);
                    // Unlike the file name row, this row also gets the action itself and the
                    // filtered variable list from GetActionDataSource.
                    tableBuilder.AddComponentParameter(39, "Action", (IAction)DownloadAction);
                    tableBuilder.AddComponentParameter(40, "ActionVariableDataSource", GetActionDataSource());
                    tableBuilder.CloseComponent();
                    tableBuilder.CloseElement();
                    tableBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            // ??= keeps an existing FileName and fills only a missing one, so parameter updates
            // never replace a parameter that is already being edited.
            DownloadAction.FileName ??= new PelvevanParameter();
        }


        /// <summary>
        ///  Incoming variables that can be used as file data.
        /// </summary>
        private List<ActionVariableMeta> GetActionDataSource()
        {
            // Keeps only variables whose Type is StringArray, DictionaryStringString,
            // DictionaryStringList or TupleListArray; for example an incoming StringArray passes
            // and any other type is dropped. An empty incoming list gives an empty result.
            var actions = DownloadAction.IncomingCascadedVariablesMeta.Where(x =>
                    x.Type is ActionVariableTypes.StringArray or ActionVariableTypes.DictionaryStringString
                        or ActionVariableTypes.DictionaryStringList or ActionVariableTypes.TupleListArray)
                .ToList();

            return actions;
        }
    }
}
