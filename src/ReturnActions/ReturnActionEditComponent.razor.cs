/*
 * Renders an editor table for a return action's parameters and keeps them aligned with the return
 * variables declared by the enclosing method action. Each time parameters arrive, OnParametersSet
 * adds a parameter for every declared return variable whose name is not yet present, and rebuilds
 * the lists of incoming business entity variables. BuildRenderTree wraps the rows in a cascading
 * list of suggestions, and RenderReturnParameters picks an editor for each parameter by its type,
 * using the lookup helpers to fill the dropdowns. Edits are written straight into each parameter's
 * PelvevanParameter value, so the ReturnAction object itself holds the edited state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Blazor.Editor.Components.General.PelvevanVariable;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Pelvevan.Blazor.Editor.Components.Actions.ReturnActions
{
    public class ReturnActionEditComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// The return action being edited; OnParametersSet may add to its ReturnParameters list,
        /// and the editors change its parameters' values in place.
        /// </summary>
        [Parameter]
        public ReturnAction ReturnAction { get; set; }

        /// <summary>
        /// Supplied by an ancestor cascading value with this name; its MainAction has to be a
        /// MethodAction for OnParametersSet to find the declared return variables.
        /// </summary>
        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState NodeGraphEditState { get; set; }

        [Inject]
        private IActionEditService actionEditService { get; set; }
        /// <summary>
        /// Holds the main action cast with as, so it is null when the main action is not a
        /// MethodAction.
        /// </summary>
        MethodAction MainMethodAction;

        protected override void OnParametersSet()
        {
            MainMethodAction = NodeGraphEditState.MainAction as MethodAction;

            // Matching is by name only. An existing parameter with the same name is left untouched
            // even if its type or other metadata differs, and parameters whose names the method
            // does not declare are not removed. Because this runs on every parameter set, it only
            // fills gaps, so repeated calls add no duplicates.
            foreach (var av in MainMethodAction.ReturnVariablesMeta)
            {
                if (!ReturnAction.ReturnParameters.Any(x => x.Name == av.Name))
                {
                    // The metadata is copied property by property onto a new object, so later
                    // assignments to this parameter's properties do not change the method's
                    // declared variable.
                    var param = new ActionVariableDynamicMeta(ReturnAction)
                    {
                        BusinessEntityName = av.BusinessEntityName,
                        BusinessEntityValue = av.BusinessEntityValue,
                        Description = av.Description,
                        LookupName = av.LookupName,
                        Type = av.Type,
                        EditMode = av.EditMode,
                        IsRequired = av.IsRequired,
                        Name = av.Name,
                        ParseMode = av.ParseMode,
                        Source = av.Source,
                        Variable = av.Variable,
                        SourceAction = av.SourceAction
                    };
                    ReturnAction.ReturnParameters.Add(param);
                }
            }

            // Business entity candidates are gathered from the plain, cascaded and index incoming
            // variables, and the BusinessEntity row later filters them by entity name. Both lists
            // are rebuilt on each parameter set, so they follow changes to the incoming variables.
            incomingBusinessEntityMeta = ReturnAction.IncomingVariableMeta.Where(meta => meta.Type == ActionVariableTypes.BusinessEntity)
                .Concat(ReturnAction.IncomingCascadedVariablesMeta.Where(meta => meta.Type == ActionVariableTypes.BusinessEntity))
                .Concat(ReturnAction.IncomingIndexVariablesMeta.Where(meta => meta.Type == ActionVariableTypes.BusinessEntity)).ToList();
            incomingBusinessListEntityMeta = ReturnAction.IncomingVariableMeta.Where(meta => meta.Type == ActionVariableTypes.BusinessEntityList)
                .Concat(ReturnAction.IncomingCascadedVariablesMeta.Where(meta => meta.Type == ActionVariableTypes.BusinessEntityList))
                .Concat(ReturnAction.IncomingIndexVariablesMeta.Where(meta => meta.Type == ActionVariableTypes.BusinessEntityList)).ToList();
        }

        /// <summary>
        /// Initialised empty and replaced with fresh lists in OnParametersSet.
        /// </summary>
        List<ActionVariableMeta> incomingBusinessEntityMeta = new List<ActionVariableMeta>();
        List<ActionVariableMeta> incomingBusinessListEntityMeta = new List<ActionVariableMeta>();

        /// <summary>
        /// Runs when a business entity list is chosen for a return parameter. It copies where the
        /// selected variable comes from onto the parameter (oldAv), in addition to the Value that
        /// ValueChanged stores.
        /// </summary>
        private void BSEListValueChange(ActionVariableMeta newAvArgs, ActionVariableMeta oldAv)
        {
            oldAv.Source = newAvArgs.Source;
            oldAv.SourceActionId = newAvArgs.SourceActionId;
        }

        /// <summary>
        /// Records the chosen data source's action and lookup name on the return parameter. Once
        /// LookupName is set, GetDataTableActionVariables offers only data sources with that same
        /// lookup.
        /// </summary>
        void OnDataTableSelect(ActionVariableDynamicMeta avdm, ActionVariableMeta avm)
        {
            avdm.SourceActionId = avm.SourceActionId;
            avdm.LookupName = avm.LookupName;
        }

        /// <summary>
        /// Returns the DataSource-typed variables visible to the return action. A null LookupName
        /// means nothing has been chosen yet, so all of them are offered. Example: with sources
        /// whose lookups are A, B and A, and LookupName A, two entries remain.
        /// </summary>
        List<ActionVariableMeta> GetDataTableActionVariables(ActionVariableDynamicMeta avdm)
        {
            var metas = ReturnAction.GetActionVariables().Where(av => av.Type == ActionVariableTypes.DataSource).ToList();
            if (avdm.LookupName is null)
            {
                return metas;
            }
            return metas.Where(x => x.LookupName == avdm.LookupName).ToList();
        }

        /// <summary>
        /// Variables with no Type are skipped, because HasValue is checked before Contains.
        /// </summary>
        List<ActionVariableMeta> GetActionVariablesOfType(params ActionVariableTypes[] types)
        {
            return ReturnAction.GetActionVariables().Where(av => av.Type.HasValue && types.Contains(av.Type.Value)).ToList();
        }

        /// <summary>
        /// Sequence numbers are fixed literals at each call site so Blazor's diffing can match
        /// frames between renders. The table body comes from RenderReturnParameters, passed as the
        /// child content of a cascading value.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.AddMarkupContent(2, "<div class=\"card-header\"><div><label>Return Parameters : </label></div></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-element");
            builder.OpenElement(5, "div");
            builder.OpenElement(6, "table");
            builder.AddAttribute(7, "class", "table");
            builder.AddMarkupContent(8, "<thead><tr><th width=\"23%\">Return Parameters</th><th width=\"15%\">Avaiable Parameters</th><th></th></tr></thead>");
            builder.OpenElement(9, "tbody");
            builder.OpenComponent<CascadingValue<List<MonacoSuggestionModel>>>(10);
            builder.AddComponentParameter(11, "Name", "SuggestionVariables");
            // Suggestions are recomputed on every render and cascaded under the name
            // SuggestionVariables to any descendant that asks for it.
            builder.AddComponentParameter(12, "Value", actionEditService.GetSuggestions(Solution, ReturnAction, null));
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment)RenderReturnParameters);
            builder.CloseComponent();
            // Closes tbody, table, the inner div, the card-element div and the outer edit-card
            // div, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        void RenderReturnParameters(RenderTreeBuilder builder)
        {
            // Each parameter becomes one table row: the name cell comes first, and most types add
            // an empty middle cell before the editor cell. Each case makes sure Parameter exists
            // before anything else, because the editors read and write Parameter.Value.
            foreach (var rpr in ReturnAction.ReturnParameters)
            {
                switch (rpr.Type)
                {
                    case ActionVariableTypes.String:
                    case ActionVariableTypes.Text:
                        rpr.Parameter ??= new PelvevanParameter();
                        builder.OpenElement(20, "tr");
                        AddNameCell(builder, rpr);
                        builder.AddMarkupContent(21, "<td></td>");
                        builder.OpenElement(22, "td");
                        builder.OpenComponent<PelvevanDynamicVariableTextbox>(23);
                        builder.AddComponentParameter(24, "Width", "100%");
                        builder.AddComponentParameter(25, "Text", rpr.Parameter.Value);
                        // Edits go straight into the parameter's Value; no other state is updated.
                        builder.AddComponentParameter(26, "TextChanged", EventCallback.Factory.Create<string>(this, value => rpr.Parameter.Value = value));
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.CloseElement();
                        break;
                    case ActionVariableTypes.Integer:
                    case ActionVariableTypes.Decimal:
                    case ActionVariableTypes.Double:
                        rpr.Parameter ??= new PelvevanParameter();
                        builder.OpenElement(30, "tr");
                        AddNameCell(builder, rpr);
                        // No empty middle cell is added for numeric types, so the cells
                        // ParameterRowComponent renders follow the name cell directly.
                        builder.OpenComponent<ParameterRowComponent>(31);
                        builder.AddComponentParameter(32, "ValueOnly", false);
                        builder.AddComponentParameter(33, "IsNotRow", true);
                        builder.AddComponentParameter(34, "IsConstraint", false);
                        builder.AddComponentParameter(35, "Parameter", rpr.Parameter);
                        builder.AddComponentParameter(36, "ShowLabel", false);
                        builder.AddComponentParameter(37, "Action", ReturnAction);
                        // String variables are offered alongside the numeric ones.
                        builder.AddComponentParameter(38, "ActionVariableDataSource", GetActionVariablesOfType(ActionVariableTypes.Double, ActionVariableTypes.Integer, ActionVariableTypes.Decimal, ActionVariableTypes.String));
                        builder.CloseComponent();
                        builder.CloseElement();
                        break;
                    case ActionVariableTypes.Boolean:
                        rpr.Parameter ??= new PelvevanParameter();
                        builder.OpenElement(40, "tr");
                        AddNameCell(builder, rpr);
                        // The Boolean row also has no empty middle cell, so its dropdown sits in
                        // the second column.
                        AddDropdownCell(builder, rpr, b => b.AddComponentParameter(100, "DataSource", GetActionVariablesOfType(ActionVariableTypes.Boolean)));
                        builder.CloseElement();
                        break;
                    case ActionVariableTypes.Database:
                    case ActionVariableTypes.Query:
                    case ActionVariableTypes.StoredProcedure:
                        rpr.Parameter ??= new PelvevanParameter();
                        builder.OpenElement(41, "tr");
                        AddNameCell(builder, rpr);
                        builder.AddMarkupContent(42, "<td></td>");
                        // For database, query and stored procedure types the dropdown gets no
                        // DataSource; only IsDataSource is set.
                        AddDropdownCell(builder, rpr, b => b.AddComponentParameter(101, "IsDataSource", true));
                        builder.CloseElement();
                        break;
                    case ActionVariableTypes.Collection:
                        rpr.Parameter ??= new PelvevanParameter();
                        builder.OpenElement(43, "tr");
                        AddNameCell(builder, rpr);
                        builder.AddMarkupContent(44, "<td></td>");
                        AddDropdownCell(builder, rpr, b => b.AddComponentParameter(102, "IsCollectionSource", true));
                        builder.CloseElement();
                        break;
                    case ActionVariableTypes.Object:
                    case ActionVariableTypes.DateTime:
                    case ActionVariableTypes.Xml:
                    case ActionVariableTypes.Json:
                        rpr.Parameter ??= new PelvevanParameter();
                        // The type is copied into a local before the lambda uses it. rpr.Type is
                        // non-null here because the switch matched one of these values.
                        var variableType = rpr.Type.Value;
                        builder.OpenElement(45, "tr");
                        AddNameCell(builder, rpr);
                        builder.AddMarkupContent(46, "<td></td>");
                        AddDropdownCell(builder, rpr, b => b.AddComponentParameter(103, "DataSource", GetActionVariablesOfType(variableType)));
                        builder.CloseElement();
                        break;
                    case ActionVariableTypes.DataSource:
                        rpr.Parameter ??= new PelvevanParameter();
                        builder.OpenElement(47, "tr");
                        AddNameCell(builder, rpr);
                        builder.AddMarkupContent(48, "<td></td>");
                        AddDropdownCell(builder, rpr, b =>
                        {
                            // Choosing a data source also records its lookup name, which on later
                            // renders narrows this list to sources with the same lookup.
                            b.AddComponentParameter(104, "DataSource", GetDataTableActionVariables(rpr));
                            b.AddComponentParameter(105, "OnInputSelect", EventCallback.Factory.Create<ActionVariableMeta>(this, x => OnDataTableSelect(rpr, x)));
                        });
                        builder.CloseElement();
                        break;
                    case ActionVariableTypes.BusinessEntity:
                        rpr.Parameter ??= new PelvevanParameter();
                        builder.OpenElement(50, "tr");
                        builder.OpenElement(51, "td");
                        // Business entity rows build their own name cell so that the entity name
                        // can follow it in bold.
                        builder.AddContent(52, $"{rpr.Name} ({rpr.Type})");
                        builder.OpenElement(53, "strong");
                        builder.AddContent(54, rpr.BusinessEntityName);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(55, "<td></td>");
                        // Only incoming business entity variables with the same entity name are
                        // offered. For example, a parameter for entity Customer lists none of the
                        // variables of any other entity.
                        AddDropdownCell(builder, rpr, b => b.AddComponentParameter(106, "DataSource", incomingBusinessEntityMeta.Where(x => x.BusinessEntityName == rpr.BusinessEntityName).ToList()));
                        builder.CloseElement();
                        break;
                    case ActionVariableTypes.BusinessEntityList:
                        rpr.Parameter ??= new PelvevanParameter();
                        builder.OpenElement(60, "tr");
                        builder.OpenElement(61, "td");
                        builder.AddContent(62, $"{rpr.Name} ({rpr.Type})");
                        builder.AddContent(63, " ");
                        builder.OpenElement(64, "i");
                        builder.AddContent(65, rpr.BusinessEntityName);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(66, "<td></td>");
                        AddDropdownCell(builder, rpr, b =>
                        {
                            b.AddComponentParameter(107, "DataSource", incomingBusinessListEntityMeta.Where(x => x.BusinessEntityName == rpr.BusinessEntityName).ToList());
                            // Besides storing the Value, a selection copies the source details
                            // through BSEListValueChange.
                            b.AddComponentParameter(108, "OnInputSelect", EventCallback.Factory.Create<ActionVariableMeta>(this, av => BSEListValueChange(av, rpr)));
                        });
                        builder.CloseElement();
                        break;
                    // Unhandled types get only a name cell and a message, and their Parameter is
                    // not created.
                    default:
                        builder.OpenElement(70, "tr");
                        AddNameCell(builder, rpr);
                        builder.AddContent(71, "Type is not implemented yet!");
                        builder.CloseElement();
                        break;
                }
            }
        }

        /// <summary>
        /// Shared by most cases, so its sequence numbers 80 and 81 repeat in every row.
        /// </summary>
        void AddNameCell(RenderTreeBuilder builder, ActionVariableDynamicMeta rpr)
        {
            builder.OpenElement(80, "td");
            builder.AddContent(81, $"{rpr.Name} ({rpr.Type})");
            builder.CloseElement();
        }

        /// <summary>
        /// addSourceParameters runs between Action and Value, so the caller's sequence numbers (100
        /// to 108) fall between 92 and 110 and keep the component's parameters in ascending
        /// sequence order. Callers must have set rpr.Parameter beforehand.
        /// </summary>
        void AddDropdownCell(RenderTreeBuilder builder, ActionVariableDynamicMeta rpr, Action<RenderTreeBuilder> addSourceParameters)
        {
            builder.OpenElement(90, "td");
            builder.OpenComponent<ActionVariableDropdownList>(91);
            builder.AddComponentParameter(92, "Action", ReturnAction);
            addSourceParameters(builder);
            builder.AddComponentParameter(110, "Value", rpr.Parameter.Value);
            // Two-way binding: the string chosen in the dropdown is written into the parameter's
            // Value.
            builder.AddComponentParameter(111, "ValueChanged", EventCallback.Factory.Create<string>(this, value => rpr.Parameter.Value = value));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
