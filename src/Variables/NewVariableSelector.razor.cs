/*
 * Renders one table row per action variable meta, with an editable name, read-only details, a type
 * cell and a Select button that hands the chosen meta to the parent through OnSelect. Edits write
 * straight into the meta objects from ActionVariableMetaList, so the parent sees the changes
 * without any copy. OnParametersSet must run before rendering, because it builds the path
 * dictionary that BuildRenderTree checks and reads. For Data_Column variables, GetDataTableColumns
 * walks from the variable's source action to a Data_Table meta and then to a lookup to get the
 * combo box choices.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.Lookup;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Pelvevan.Blazor.Editor.Components.Actions.Variables
{
    public class NewVariableSelector : PelvevanSolutionComponentBase
    {
        [Inject] private ILookupEditService lookupEs { get; set; }
        [Inject] private IActionEditService actionEditService { get; set; }
        [Inject] private IBusinessEntityEditService businessEntityEs { get; set; }

        /// <summary>
        /// Supplies MainAction, the root that GetDataTableColumns searches for a variable's source
        /// action.
        /// </summary>
        [CascadingParameter(Name = "NodeGraphEditorState")] public NodeGraphEditState NodeGraphEditState { get; set; }

        /// <summary>
        /// When true, each business entity selector also gets the variable's starting path from
        /// incomingVariablePathList.
        /// </summary>
        [Parameter] public bool IsIncomingMeta { get; set; } = false;
        [Parameter] public List<ActionVariableMeta> ActionVariableMetaList { get; set; }
        [Parameter] public EventCallback<ActionVariableMeta> OnSelect { get; set; }
        /// <summary>
        /// A row whose meta ID equals this value gets the e-error class on its name box; null or an
        /// unmatched ID marks no row.
        /// </summary>
        [Parameter] public string errorAvId { get; set; }

        /// <summary>
        /// Maps each meta to its BusinessEntityValue as it stood when parameters were last set, so
        /// later edits through ValueChanged do not change the path passed to the selector.
        /// </summary>
        private Dictionary<ActionVariableMeta, string> incomingVariablePathList;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Renders nothing until OnParametersSet has filled the dictionary, and also when the
            // meta list is empty.
            if (incomingVariablePathList == null || incomingVariablePathList.Count == 0)
            {
                return;
            }

            foreach (var incomingParameter in ActionVariableMetaList)
            {
                builder.OpenElement(0, "tr");

                builder.OpenElement(1, "td");
                builder.OpenComponent<SfTextBox>(2);
                builder.AddComponentParameter(3, "Enabled", incomingParameter.CanEditName);
                builder.AddComponentParameter(4, "CssClass", incomingParameter.ID == errorAvId ? "e-error" : "");
                builder.AddComponentParameter(5, "Value", incomingParameter.Name);
                // Writes the typed name straight onto the shared meta object rather than onto a
                // local copy.
                builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => incomingParameter.Name = value));
                builder.AddComponentParameter(7, "ValueExpression", (Expression<Func<string>>)(() => incomingParameter.Name));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(8, "\n            ");

                builder.OpenElement(9, "td");
                builder.AddContent(10, incomingParameter.Description);
                builder.CloseElement();
                builder.AddMarkupContent(11, "\n            ");

                builder.OpenElement(12, "td");
                builder.AddContent(13, incomingParameter.SourceAction);
                builder.CloseElement();
                builder.AddMarkupContent(14, "\n            ");

                builder.OpenElement(15, "td");
                builder.AddContent(16, incomingParameter.BusinessEntityValue);
                builder.CloseElement();

                // Only BusinessEntity and Data_Row variables get the selector, and the entity is
                // looked up on every render by BusinessEntityName.
                if (incomingParameter.Type == ActionVariableTypes.BusinessEntity || incomingParameter.Type == ActionVariableTypes.Data_Row)
                {
                    var bse = businessEntityEs.Get(Solution, incomingParameter.BusinessEntityName);
                    builder.OpenComponent<BusinessEntityVariableSelectorComponent>(17);
                    if (IsIncomingMeta)
                    {
                        // The indexer requires the meta to be a key from the last OnParametersSet,
                        // which holds because both loops walk the same list.
                        builder.AddComponentParameter(18, "IncomingVariablePath", incomingVariablePathList[incomingParameter]);
                    }
                    builder.AddComponentParameter(19, "BusinessEntity", bse);
                    // The selector reports a new type, and OnParameterTypeChange applies it with
                    // this entity's name as the possible source.
                    builder.AddComponentParameter(20, "TypeChanged", new Action<ActionVariableTypes?>(newType => OnParameterTypeChange(incomingParameter, newType, bse.Name)));
                    builder.AddComponentParameter(21, "FileExtensionChanged", new Action<string>(extension => OnParameterFileExtensionChange(incomingParameter, extension)));
                    builder.AddComponentParameter(22, "Value", incomingParameter.BusinessEntityValue);
                    builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => incomingParameter.BusinessEntityValue = value));
                    builder.CloseComponent();
                }

                builder.OpenElement(56, "td");
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "d-flex align-items-center type");
                builder.OpenElement(59, "div");
                builder.AddContent(60, incomingParameter.Type);
                builder.CloseElement();
                // A FileType of "csv" renders as a bold "(csv)" beside the type name; a null or
                // empty FileType shows nothing.
                if (!string.IsNullOrEmpty(incomingParameter.FileType))
                {
                    builder.OpenElement(61, "div");
                    builder.OpenElement(62, "strong");
                    builder.AddContent(63, "(");
                    builder.AddContent(64, incomingParameter.FileType);
                    builder.AddContent(65, ")");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // Data_Column variables get a combo box that offers the source table's columns,
                // and AllowCustom still accepts a name that is not in that list.
                if (incomingParameter.Type == ActionVariableTypes.Data_Column)
                {
                    builder.OpenElement(66, "div");
                    builder.AddAttribute(67, "class", "d-flex ms-3");
                    builder.OpenComponent<SfComboBox<string, string>>(68);
                    // The column list is computed again on every render, so it follows changes to
                    // the source action or lookup.
                    builder.AddComponentParameter(69, "DataSource", (IEnumerable<string>)GetDataTableColumns(incomingParameter));
                    builder.AddComponentParameter(70, "Autofill", true);
                    builder.AddComponentParameter(71, "AllowFiltering", true);
                    builder.AddComponentParameter(72, "FilterType", FilterType.Contains);
                    builder.AddComponentParameter(73, "AllowCustom", true);
                    builder.AddComponentParameter(74, "ShowClearButton", true);
                    builder.AddComponentParameter(75, "Value", incomingParameter.Variable);
                    builder.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, value => incomingParameter.Variable = value));
                    builder.AddComponentParameter(77, "ValueExpression", (Expression<Func<string>>)(() => incomingParameter.Variable));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(78, "\n\n            ");

                builder.OpenElement(79, "td");
                builder.OpenElement(80, "button");
                builder.AddAttribute(81, "class", "btn btn-primary");
                // The lambda captures this row's meta, so each button selects its own variable.
                builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectVariable(incomingParameter)));
                builder.AddContent(83, "Select");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
        }

        protected override void OnParametersSet()
        {
            System.Console.WriteLine("NewVariableSelector for Node");
            // The dictionary is rebuilt from scratch each time the parent sets parameters, and Add
            // throws if the list holds two metas that compare equal.
            incomingVariablePathList = new Dictionary<ActionVariableMeta, string>();
            foreach (var avMeta in ActionVariableMetaList)
            {
                incomingVariablePathList.Add(avMeta, avMeta.BusinessEntityValue);
            }
        }

        private void SelectVariable(ActionVariableMeta av)
        {
            // The returned task is not awaited, so this method returns before the parent's handler
            // finishes.
            OnSelect.InvokeAsync(av);
        }

        private void OnParameterTypeChange(ActionVariableMeta av, ActionVariableTypes? type, string sourceName)
        {
            // Data_Row keeps the entity name as its Source, while every other type clears Source
            // to an empty string.
            av.Type = type.Value;
            if (av.Type == ActionVariableTypes.Data_Row)
            {
                av.Source = sourceName;
            }
            else
            {
                av.Source = "";
            }
        }

        private void OnParameterFileExtensionChange(ActionVariableMeta av, string fileType)
        {
            av.FileType = fileType;
        }

        /// <summary>
        /// Gets columns needed for parameter
        /// </summary>
        private List<string> GetDataTableColumns(ActionVariableMeta av)
        {
            // Example: a variable whose source is a loop with LoopTarget equal to the ID of a
            // Data_Table meta with LookupName "Orders" gets the columns of lookup "Orders".
            var mainAction = NodeGraphEditState.MainAction as IAction;
            var sourceAction = mainAction.GetActionById(av.SourceActionId);
            // Only the source action's incoming Data_Table metas are searched for the table that
            // feeds the column list.
            var sourceAvMetas = actionEditService.GetIncomingVariableMetasByType(sourceAction, ActionVariableTypes.Data_Table);

            if (sourceAction is LoopAction loopAction)
            {
                // A loop's table is the incoming meta whose ID matches LoopTarget, and no match
                // yields null, which then falls through to the empty list.
                var avMeta = sourceAvMetas.FirstOrDefault(l => l.ID == loopAction.LoopTarget);
                var columns = GetLookupActionColumns(avMeta, mainAction);
                if (columns != null)
                {
                    return columns;
                }
            }
            else if (sourceAction is DataParserAction dataParserAction)
            {
                // A parser without an input parameter has no table to read, so it falls through to
                // the empty list.
                if (dataParserAction.InputParameter != null)
                {
                    var avMeta = sourceAvMetas.FirstOrDefault(a => a.ID == dataParserAction.InputParameter.Value);
                    var columns = GetLookupActionColumns(avMeta, mainAction);
                    if (columns != null)
                    {
                        return columns;
                    }
                }
            }
            // Any other source action type, or a failed match, gives an empty list, so the combo
            // box shows no choices but still accepts typed values.
            return new List<string>();
        }

        private List<string> GetLookupActionColumns(ActionVariableMeta avMeta, IAction mainAction)
        {
            // Returns null instead of an empty list so the caller can tell "no lookup found" apart
            // from a lookup that has no columns.
            if (avMeta != null)
            {
                if (avMeta.LookupName != null)
                {
                    // The lookup is found by name within the current Solution, and its columns
                    // become the combo box data source.
                    var lookup = lookupEs.GetLookup(Solution, avMeta.LookupName);
                    return lookup.GetColumns();
                }
            }
            return null;
        }
    }
}
