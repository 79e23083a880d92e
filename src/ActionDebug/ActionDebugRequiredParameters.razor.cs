/*
 * Renders a three-column table with one row for each required parameter of an action. Each row's
 * layout is chosen by the parameter's variable type. Most layouts add an editor whose change
 * callback writes the chosen value into that parameter's Variable property. The callers'
 * ActionVariableMeta objects are therefore updated in place while the user edits.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.PelvevanVariable;
using Pelvevan.BusinessEntities;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Services.EditorServices;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug;

public class ActionDebugRequiredParametersComponent : PelvevanSolutionComponentBase
{
    [Inject] IPelvevanBusinessEntityEditService sbeES { get; set; }

    /// <summary>
    /// Each item is rendered as one row. Editors mutate the items directly, so whoever passed this
    /// list sees the entered values through the same objects.
    /// </summary>
    [Parameter] public List<ActionVariableMeta> RequiredParameters { get; set; }
    /// <summary>
    /// This is the source of the variables offered in the dropdown rows. Only the typed and
    /// data-source rows read it.
    /// </summary>
    [Parameter] public IAction Action { get; set; }
    [Parameter] public Dictionary<string, object> StartingValues { get; set; }

    private List<ActionVariableMeta> incomingBusinessEntityMeta = new();
    private List<ActionVariableMeta> incomingBusinessListEntityMeta = new();


    protected override void OnParametersSet()
    {
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "table");
        builder.AddAttribute(1, "class", "table");
        // The header is emitted as a single markup block. The middle column stays an empty cell in
        // every row kind.
        builder.AddMarkupContent(2, "<thead><tr><th width=\"20%\">Required Parameters</th><th width=\"15%\"></th><th width=\"65%\">Available Parameters</th></tr></thead>");
        builder.OpenElement(3, "tbody");

        // An empty list renders just the header and an empty tbody.
        foreach (var rpr in RequiredParameters)
        {
            // A null Type matches none of the case labels and falls to the default branch. That is
            // why the branches below can read Type.Value without a check.
            switch (rpr.Type)
            {
                case ActionVariableTypes.String:
                case ActionVariableTypes.Integer:
                    // Each branch wraps its helper in a region with its own id. Inside a region,
                    // sequence numbers are scoped, so every helper can restart at 0. The distinct
                    // ids keep rows of different kinds from being diffed against each other.
                    builder.OpenRegion(10);
                    RenderTextboxRow(builder, rpr);
                    builder.CloseRegion();
                    break;

                case ActionVariableTypes.Object:
                case ActionVariableTypes.Dictionary:
                case ActionVariableTypes.List:
                    builder.OpenRegion(11);
                    RenderLabelOnlyRow(builder, rpr);
                    builder.CloseRegion();
                    break;

                case ActionVariableTypes.Json:
                case ActionVariableTypes.Decimal:
                case ActionVariableTypes.Double:
                case ActionVariableTypes.Guid:
                case ActionVariableTypes.Boolean:
                case ActionVariableTypes.Long:
                    builder.OpenRegion(12);
                    // Passing true binds the dropdown to Variable, so the dropdown both shows and
                    // stores the selection.
                    RenderTypedDropdownRow(builder, rpr, rpr.Type.Value, true);
                    builder.CloseRegion();
                    break;

                case ActionVariableTypes.DataSet:
                case ActionVariableTypes.DataTable:
                case ActionVariableTypes.DataRow:
                    builder.OpenRegion(13);
                    RenderDataSourceDropdownRow(builder, rpr);
                    builder.CloseRegion();
                    break;

                case ActionVariableTypes.Xml:
                case ActionVariableTypes.DateTime:
                case ActionVariableTypes.ByteArray:
                    builder.OpenRegion(14);
                    // Passing false omits the Value and ValueChanged parameters. The dropdown is
                    // still shown, but a selection is not written into Variable.
                    RenderTypedDropdownRow(builder, rpr, rpr.Type.Value, false);
                    builder.CloseRegion();
                    break;

                case ActionVariableTypes.BusinessEntity:
                    builder.OpenRegion(15);
                    RenderBusinessEntityRow(builder, rpr);
                    builder.CloseRegion();
                    break;

                case ActionVariableTypes.BusinessEntityList:
                    builder.OpenRegion(16);
                    RenderBusinessEntityListRow(builder, rpr);
                    builder.CloseRegion();
                    break;

                default:
                    builder.OpenRegion(17);
                    RenderNotImplementedRow(builder, rpr);
                    builder.CloseRegion();
                    break;
            }
        }

        // The first call closes tbody and the second closes table, matching the two open calls
        // above in reverse order.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// For Name "Amount" and Type Decimal this gives "Amount (Decimal)". A null Type interpolates
    /// as empty, giving "Amount ()".
    /// </summary>
    private static string GetLabel(ActionVariableMeta rpr) => $"{rpr.Name} ({rpr.Type})";

    private void RenderTextboxRow(RenderTreeBuilder builder, ActionVariableMeta rpr)
    {
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "td");
        builder.AddContent(2, GetLabel(rpr));
        builder.CloseElement();
        builder.AddMarkupContent(3, "<td></td>");
        builder.OpenElement(4, "td");
        builder.OpenComponent<PelvevanDynamicVariableTextbox>(5);
        builder.AddComponentParameter(6, "Width", "100%");
        builder.AddComponentParameter(7, "Text", rpr.Variable);
        // The lambda captures this row's rpr, so each keystroke result is stored on that parameter
        // object. Creating the callback with this as receiver lets the component re-render after
        // the update.
        builder.AddComponentParameter(8, "TextChanged", EventCallback.Factory.Create<string>(this, (string value) => rpr.Variable = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The row has a single cell, so it carries no editor and no available-parameter column.
    /// </summary>
    private void RenderLabelOnlyRow(RenderTreeBuilder builder, ActionVariableMeta rpr)
    {
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "td");
        builder.AddContent(2, GetLabel(rpr));
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderTypedDropdownRow(RenderTreeBuilder builder, ActionVariableMeta rpr, ActionVariableTypes type, bool bindValue)
    {
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "td");
        builder.AddContent(2, GetLabel(rpr));
        builder.CloseElement();
        builder.AddMarkupContent(3, "<td></td>");
        builder.OpenElement(4, "td");
        builder.OpenComponent<ActionVariableDropdownList>(5);
        builder.AddComponentParameter(6, "Action", Action);
        // The dropdown lists only the action's variables whose Type equals the parameter's type
        // exactly. The list is rebuilt on every render.
        builder.AddComponentParameter(7, "DataSource", Action.GetActionVariables().Where(av => av.Type == type).ToList());
        if (bindValue)
        {
            builder.AddComponentParameter(8, "Value", rpr.Variable);
            builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => rpr.Variable = value));
        }
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderDataSourceDropdownRow(RenderTreeBuilder builder, ActionVariableMeta rpr)
    {
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "td");
        builder.AddContent(2, GetLabel(rpr));
        builder.CloseElement();
        builder.AddMarkupContent(3, "<td></td>");
        builder.OpenElement(4, "td");
        builder.OpenComponent<ActionVariableDropdownList>(5);
        builder.AddComponentParameter(6, "Action", Action);
        // Instead of a filtered DataSource list, the dropdown is only flagged as a data source. It
        // is still two-way bound to Variable.
        builder.AddComponentParameter(7, "IsDataSource", true);
        builder.AddComponentParameter(8, "Value", rpr.Variable);
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => rpr.Variable = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderBusinessEntityRow(RenderTreeBuilder builder, ActionVariableMeta rpr)
    {
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "td");
        builder.AddContent(2, GetLabel(rpr));
        // The newline is raw markup between the label and the bold entity name. In HTML it appears
        // as whitespace.
        builder.AddMarkupContent(3, "\n");
        builder.OpenElement(4, "strong");
        builder.AddContent(5, rpr.BusinessEntityName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(6, "<td></td>");
        builder.OpenElement(7, "td");
        builder.OpenComponent<ActionDebugControllerSelectorComponent>(8);
        builder.AddComponentParameter(9, "ControllerName", rpr.BusinessEntityName);
        // On selection, Variable receives the selected entity's key property rendered as a string,
        // not the entity itself.
        builder.AddComponentParameter(10, "OnSbeSelection", EventCallback.Factory.Create<PelvevanBusinessEntity>(this, (PelvevanBusinessEntity sbe) => rpr.Variable = sbe.Data.KeyProperty.ValueToString));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderBusinessEntityListRow(RenderTreeBuilder builder, ActionVariableMeta rpr)
    {
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "td");
        builder.AddContent(2, GetLabel(rpr));
        builder.AddContent(3, " ");
        builder.OpenElement(4, "i");
        builder.AddContent(5, rpr.BusinessEntityName);
        builder.CloseElement();
        builder.CloseElement();
        // Both remaining cells are emitted empty, so this row has no editor.
        builder.AddMarkupContent(6, "<td></td><td></td>");
        builder.CloseElement();
    }

    private void RenderNotImplementedRow(RenderTreeBuilder builder, ActionVariableMeta rpr)
    {
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "td");
        // The label cell is vertically centred to line up with the message cell added below.
        builder.AddAttribute(2, "valign", "middle");
        builder.AddContent(3, GetLabel(rpr));
        builder.CloseElement();
        builder.AddMarkupContent(4, "<td></td>");
        builder.AddMarkupContent(5, "<td valign=\"middle\">Type is not implemented yet!</td>");
        builder.CloseElement();
    }

}
