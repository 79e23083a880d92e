/*
 * Shows a filterable dropdown of the published method actions in the current solution and reports
 * the one the user picks. OnParametersSet builds the MethodActions list from the solution's
 * configured actions whenever that list is still null or empty. It narrows the list by user
 * interactivity, by return types, or by whether a method returns anything. BuildRenderTree then
 * renders a Syncfusion dropdown over that list, or a plain message when the list is empty. Typed
 * text goes through OnFiltering, which relies on the ddlObj reference captured while rendering. A
 * selection hands the whole MethodAction to OnInputSelect, while the bound ActionId string flows
 * back through Value and ValueChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Models.Actions;
using Pelvevan.Services;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.DropDowns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Pelvevan.Blazor.Editor.Components.Actions.MethodCallerActions;

public class MethodSelectionDropdownListComponent : PelvevanSolutionComponentBase
{
    [CascadingParameter(Name = "NodeGraphEditorState")] public NodeGraphEditState NodeGraphEditorState { get; set; }

    [Inject] private ISolutionService solutionService { get; set; }
    [Inject] private IActionService actionService { get; set; }
    [Parameter] public string PlaceHolder { get; set; }
    [Parameter] public bool IsBaseMethodSelection { get; set; } = false;
    [Parameter] public List<ActionVariableTypes?> MethodTypes { get; set; }
    [Parameter] public EventCallback<MethodAction> OnInputSelect { get; set; }
    [Parameter] public bool IgnoreVoidMethods { get; set; }
    [Parameter] public bool Enable { get; set; } = true;
    /// <summary>
    /// Kept between parameter updates. A null or empty list makes OnParametersSet rebuild it and
    /// makes BuildRenderTree show the no-method message instead of the dropdown.
    /// </summary>
    private List<MethodAction> MethodActions;

    private string value;
    [Parameter]
    public string Value
    {
        get => value;
        // ValueChanged is raised only for a non-empty value that differs from the stored one. For
        // example, going from "a" to "b" notifies with "b", and setting "b" again does nothing.
        // Clearing to null or empty updates the field without notifying the parent.
        set
        {
            if (!string.IsNullOrEmpty(value) && this.value != value)
            {
                ValueChanged?.Invoke(value);
            }
            this.value = value;
        }
    }
    [Parameter] public System.Action<string> ValueChanged { get; set; } 

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (MethodActions != null && MethodActions.Count > 0)
        {
            builder.OpenComponent<SfDropDownList<string, MethodAction>>(0);
            builder.AddComponentParameter(1, "Enabled", Enable);
            builder.AddComponentParameter(2, "Width", "1000px");
            builder.AddComponentParameter(3, "AllowFiltering", true);
            builder.AddComponentParameter(4, "fil", true);
            builder.AddComponentParameter(5, "DataSource", (IEnumerable<MethodAction>)MethodActions);
            builder.AddComponentParameter(6, "CssClass", "action-method-selector");
            builder.AddComponentParameter(7, "Placeholder", PlaceHolder);
            builder.AddComponentParameter(8, "Value", Value);
            // Two-way binding is wired by hand: a change in the dropdown goes through the Value
            // setter, which in turn raises ValueChanged for the parent.
            builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, (string newValue) => Value = newValue));
            builder.AddComponentParameter(10, "ValueExpression", (Expression<Func<string>>)(() => Value));
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<DropDownListFieldSettings>(12);
                // Items are keyed by ActionId, so Value holds the ActionId string of the selected
                // MethodAction rather than its Name.
                childBuilder.AddComponentParameter(13, "Value", "ActionId");
                childBuilder.CloseComponent();

                childBuilder.OpenComponent<DropDownListTemplates<MethodAction>>(15);
                // The closed dropdown shows only the bold action name, while each open list row
                // uses the fuller information card.
                childBuilder.AddAttribute(16, "ValueTemplate", (RenderFragment<MethodAction>)(context => templateBuilder =>
                {
                    templateBuilder.OpenElement(17, "span");
                    templateBuilder.AddAttribute(18, "style", "display:flex;align-items: center;height: 100%;margin-left:.5rem;");
                    templateBuilder.OpenElement(19, "strong");
                    templateBuilder.AddContent(20, context.Name);
                    templateBuilder.CloseElement();
                    templateBuilder.CloseElement();
                }));
                childBuilder.AddAttribute(21, "ItemTemplate", (RenderFragment<MethodAction>)(context => templateBuilder =>
                {
                    templateBuilder.OpenComponent<MethodSelectionItemsInformationComponent>(22);
                    templateBuilder.AddComponentParameter(23, "MethodAction", context);
                    templateBuilder.CloseComponent();
                }));
                childBuilder.CloseComponent();

                childBuilder.OpenComponent<DropDownListEvents<string, MethodAction>>(25);
                // Selection and typing are routed to InputUpdated and OnFiltering.
                childBuilder.AddComponentParameter(26, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<MethodAction>>(this, InputUpdated));
                childBuilder.AddComponentParameter(27, "Filtering", EventCallback.Factory.Create<FilteringEventArgs>(this, OnFiltering));
                childBuilder.CloseComponent();
            }));
            // Keeps the rendered dropdown instance because OnFiltering calls FilterAsync on it, so
            // filtering depends on this capture having run.
            builder.AddComponentReferenceCapture(28, reference => ddlObj = (SfDropDownList<string, MethodAction>)reference);
            builder.CloseComponent();
        }
        else
        {
            builder.AddMarkupContent(29, "<div><strong>There is no Method </strong></div>");
        }
    }

    protected override void OnParametersSet()
    {
        // The actions are fetched on every parameter update, even when the cached list is kept and
        // the result goes unused.
        var AllConfigurations = solutionService.GetSolutionConfigurations(Solution).Actions.ToList();
        if (MethodActions == null || MethodActions.Count==0)
        {
            MethodActions = new List<MethodAction>();

            var filteredConfiguration = AllConfigurations.OfType<MethodAction>();
            MethodActions = filteredConfiguration.Where(a=>a.Published).ToList();
            if (IsBaseMethodSelection == false)
            {
                // Outside base-method selection, user-interactive methods are dropped when the
                // main graph is not user-interactive. NodeGraphEditorState must be cascaded in
                // this mode.
                if (NodeGraphEditorState.IsMainUserInteractive() == false)
                {
                    MethodActions = MethodActions.Where(x => x.IsUserInteractive == false).ToList();

                }

            }
            else
            {
                if (MethodTypes != null && MethodTypes.Count > 0)
                {
                    // In base selection, a method is kept if at least one of its return variables
                    // has a listed type. For example, with the types [Int], a method returning
                    // (Text, Int) stays and one returning only Text is removed.
                    MethodActions = MethodActions.Where(x => x.ReturnVariablesMeta.Any(y => MethodTypes.Contains(y.Type))).ToList();

                }
            }
            if (IgnoreVoidMethods)
            {
                // Applied in both modes: a method with no return variables is removed.
                MethodActions = MethodActions.Where(x => x.ReturnVariablesMeta.Count > 0).ToList();

            }
        }
    }
    SfDropDownList<string, MethodAction> ddlObj;
    public async Task OnFiltering(FilteringEventArgs args)
    {
        // Turns off the dropdown's built-in filtering so that the query below replaces it.
        args.PreventDefaultAction = true;
        // An item matches when its Name or its GroupName contains the typed text, ignoring case
        // and accents. For example, typing "log" matches the Name "WriteLog" or the GroupName
        // "Logging".
        var orWhere = WhereFilter.Or(new List<WhereFilter>
        {
            new WhereFilter { Field = "Name", value = args.Text, Operator = "contains", IgnoreAccent = true, IgnoreCase = true },
            new WhereFilter { Field = "GroupName", value = args.Text, Operator = "contains", IgnoreAccent = true, IgnoreCase = true }
        });

        var query = new Query().Where(orWhere);
        // Empty text uses a blank Query instead, which brings back the full list.
        query = !string.IsNullOrEmpty(args.Text) ? query : new Query();
        await this.ddlObj.FilterAsync(this.ddlObj.DataSource, query, null);
    }
    private async void InputUpdated(SelectEventArgs<MethodAction> args)
    {
        // Passes the whole selected MethodAction to the parent, separate from the ActionId string
        // carried by Value.
        await OnInputSelect.InvokeAsync(args.ItemData);

    }
}
