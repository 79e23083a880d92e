/*
 * Checks the action variables dialog for one step's outgoing cascaded variables, and the entity
 * variable selector. The constructor builds a chain of Main, Compute and Show. Compute owns a
 * Decimal cascaded variable named Total, and Show's message may refer to it as $$Cascaded:Total$$.
 * OpenDialog renders the dialog with the graph state and a debug handler cascaded, then opens it.
 * Rename edits the first variable row and confirms it. A referenced variable asks before it is
 * renamed and has its references rewritten, and it cannot be deleted while any reference remains.
 */
using Bunit;
using Pelvevan.Blazor.Editor.Components.Actions.Variables;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// The action variables dialog as a card opens it (graph state and debug handler cascaded).
/// </summary>
public class VariablesTests : EditorTestBase
{
    /// <summary>
    /// xUnit creates a new instance for each test, so these fields start fresh every time, and a
    /// test may change them freely.
    /// </summary>
    private readonly ToastAction toast = new() { Name = "Show" };
    private readonly SetVariableAction owner;
    private readonly UserAction main;

    public VariablesTests()
    {
        owner = new SetVariableAction { Name = "Compute", Action = toast };
        main = new UserAction { Name = "Main", Action = owner };
        owner.OutgoingCascadedVariablesMeta.Add(new ActionVariableMeta(owner)
        {
            Name = "Total", Type = ActionVariableTypes.Decimal, AccessType = ActionVariableAccessType.OutgoingCascaded
        });
    }

    private IRenderedComponent<ActionVariablesEditPopupComponent> OpenDialog()
    {
        var state = new NodeGraphEditState(main, JSInterop.JSRuntime);
        var popup = RenderInSolution<ActionVariablesEditPopupComponent>(p => p
            .AddCascadingValue("NodeGraphEditorState", state)
            .AddCascadingValue("ActionDebugHandler", new ActionDebugHandler(main, Services, Solution))
            .Add(x => x.Action, owner));
        popup.Find(".variable-button button").Click();
        return popup;
    }

    private static void Rename(IRenderedComponent<ActionVariablesEditPopupComponent> popup, string name)
    {
        // Find takes the first edit icon, text box and check icon, so this always renames the
        // first variable row.
        popup.Find("button:has(.fa-edit)").Click();
        popup.FindComponent<SfTextBox>().Find("input").Input(name);
        popup.Find("button:has(.fa-check)").Click();
    }

    private static void Press(IRenderedComponent<ActionVariablesEditPopupComponent> popup, string text) =>
        popup.FindAll("button").First(b => b.TextContent.Trim() == text).Click();

    [Fact]
    public void Dialog_lists_adds_renames_with_references_and_refuses_delete_while_used()
    {
        toast.Message.Value = "Total is $$Cascaded:Total$$";
        var popup = OpenDialog();
        Assert.Contains("Total", popup.Find(".out-cascaded-variables tbody").TextContent);

        // Show refers to Total, so the rename asks first and names Show as a step that uses it.
        Rename(popup, "Sum");
        Assert.Contains("Rename Confirmation", popup.Markup);
        Assert.Contains("Show", popup.Markup);
        Press(popup, "Rename");
        Assert.Equal("Sum", owner.OutgoingCascadedVariablesMeta[0].Name);
        Assert.Equal("Total is $$Cascaded:Sum$$", toast.Message.Value);

        // While Show still refers to the variable, Delete only shows a confirmation and the
        // variable stays. Close dismisses it.
        Press(popup, "Delete");
        Assert.Contains("Delete Confirmation", popup.Markup);
        Assert.Single(owner.OutgoingCascadedVariablesMeta);
        Press(popup, "Close");

        // With no reference left, Delete removes the variable straight away.
        toast.Message.Value = "no reference";
        Press(popup, "Delete");
        Assert.Empty(owner.OutgoingCascadedVariablesMeta);

        // A variable added through the name box is appended to the same cascaded list.
        popup.Find("input[placeholder='New variable name']").Input("Count");
        popup.Find("button[title='Add variable']").Click();
        Assert.Equal("Count", Assert.Single(owner.OutgoingCascadedVariablesMeta).Name);
    }

    [Fact]
    public void Rename_of_an_unused_variable_needs_no_confirmation()
    {
        toast.Message.Value = "$$Cascaded:Other$$";
        var popup = OpenDialog();

        Rename(popup, "Sum");

        Assert.DoesNotContain("Rename Confirmation", popup.Markup);
        Assert.Equal("Sum", owner.OutgoingCascadedVariablesMeta[0].Name);
        Assert.Equal("$$Cascaded:Other$$", toast.Message.Value);
    }

    /// <summary>
    /// With the variable named Cas, 'Cas' also occurs inside the 'Cascaded' prefix. Only the name
    /// after the colon changes, giving 'x $$Cascaded:Sum$$'.
    /// </summary>
    [Fact]
    public void Rename_of_a_name_found_in_its_prefix_rewrites_only_the_name()
    {
        owner.OutgoingCascadedVariablesMeta[0].Name = "Cas";
        toast.Message.Value = "x $$Cascaded:Cas$$";
        var popup = OpenDialog();

        Rename(popup, "Sum");
        Press(popup, "Rename");

        Assert.Equal("x $$Cascaded:Sum$$", toast.Message.Value);
    }

    /// <summary>
    /// After the dropdown change and the confirm button, the selector sets Cust's entity value to
    /// 'Customer.PrimaryKey' and its type to String. It then hands that same object, not a copy, to
    /// OnSelect.
    /// </summary>
    [Fact]
    public void Entity_variable_selector_builds_the_path_and_selects_the_variable()
    {
        var customer = new ActionVariableMeta(main) { Name = "Cust", Type = ActionVariableTypes.BusinessEntity, BusinessEntityName = "Customer" };
        ActionVariableMeta selected = null;
        var selector = RenderInSolution<NewVariableSelector>(p => p
            .AddCascadingValue("NodeGraphEditorState", new NodeGraphEditState(main, JSInterop.JSRuntime))
            .Add(x => x.ActionVariableMetaList, new List<ActionVariableMeta> { customer })
            .Add(x => x.OnSelect, (ActionVariableMeta m) => selected = m));

        selector.FindComponent<SfDropDownList<string, string>>().Find("select").Change("3");
        selector.Find("button.btn-primary").Click();

        Assert.Same(customer, selected);
        Assert.Equal("Customer.PrimaryKey", customer.BusinessEntityValue);
        Assert.Equal(ActionVariableTypes.String, customer.Type);
    }
}
