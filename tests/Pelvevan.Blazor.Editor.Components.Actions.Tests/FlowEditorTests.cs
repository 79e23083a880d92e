/*
 * Opens one flow-step editor at a time through ActionEditPopupComponent and checks that its
 * controls write straight into the action object. OpenEditor hangs the step under a new UserAction
 * unless the test passes its own main action. It builds a NodeGraphEditState from that main
 * action, cascades it under the name NodeGraphEditorState, and clicks the edit button. Tests that
 * need variables pass a main action carrying cascaded variable metas made by List.
 */
using Bunit;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Core;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// Flow and misc family: each editor opened through the action edit popup, as the graph
/// editor opens it, with the action placed after a user action.
/// </summary>
public class FlowEditorTests : EditorTestBase
{
    private IRenderedComponent<ActionEditPopupComponent> OpenEditor(IAction action, BaseAction main = null)
    {
        // Only a null name is replaced, so a name set by the test is kept.
        action.Name ??= "Step";
        main ??= new UserAction { Name = "Main", Action = action };
        var state = new NodeGraphEditState(main, JSInterop.JSRuntime);
        var popup = RenderInSolution<ActionEditPopupComponent>(p => p
            .AddCascadingValue("NodeGraphEditorState", state)
            .Add(x => x.Action, action));
        popup.Find(".edit-button button").Click();
        return popup;
    }

    /// <summary>
    /// Makes a variable owned by the given action and cascaded outward to later steps, the kind a
    /// loop can offer as its source.
    /// </summary>
    private static ActionVariableMeta List(IAction owner, string name, ActionVariableTypes type) =>
        new(owner) { Name = name, Type = type, AccessType = ActionVariableAccessType.OutgoingCascaded };

    [Fact]
    public void Flow_editors_write_conditions_delay_and_loop_targets()
    {
        var ifAction = new IfAction();
        var popup = OpenEditor(ifAction);
        popup.FindAll("button").First(b => b.TextContent.Contains("Add Constraint")).Click();
        popup.FindAll("button[title='Add condition']")[0].Click();
        // One Add Constraint plus one Add condition is expected to give two OR groups, the first
        // with one condition; deleting the second group leaves one.
        Assert.Equal(2, ifAction.OrConstraint.Count);
        Assert.Single(ifAction.OrConstraint[0].Constraint);
        popup.FindAll("button[title='Delete group']")[1].Click();
        Assert.Single(ifAction.OrConstraint);

        var delay = new DelayAction();
        popup = OpenEditor(delay);
        popup.FindAll("select.time-input")[0].Change("2");
        popup.FindAll("select.time-input")[1].Change("5");
        // The two time selects are read as minutes, then seconds: 2 and 5 give 2 × 60 + 5 = 125.
        Assert.Equal(125, delay.Seconds);

        var loop = new LoopAction { Name = "EachName" };
        var main = new UserAction { Name = "Main", Action = loop };
        var names = List(main, "Names", ActionVariableTypes.StringList);
        main.OutgoingCascadedVariablesMeta.Add(names);
        main.OutgoingCascadedVariablesMeta.Add(List(main, "Title", ActionVariableTypes.Text));
        popup = OpenEditor(loop, main);
        // Only list variables are offered, so the Text-typed Title is absent. Choosing Names sets
        // both the target ID and the StringList loop type.
        Assert.DoesNotContain("Title", popup.Find(".card-element select").TextContent);
        popup.Find(".card-element select").Change(names.ID);
        Assert.Equal(names.ID, loop.LoopTarget);
        Assert.Equal(LoopTypes.StringList, loop.LoopType);
    }

    [Fact]
    public void SetVariable_text_operator_row_starts_as_replace_with_its_target_and_value()
    {
        var action = new SetVariableAction();
        var popup = OpenEditor(action);
        popup.FindAll("button").First(b => b.TextContent.Contains("Set Text Variable")).Click();
        popup.FindAll("button").Last(b => b.InnerHtml.Contains("fa-plus")).Click();
        popup.FindAll(".add-input input")[0].Change("a");
        popup.FindAll(".add-input input")[1].Change("b");
        popup.FindAll("button.btn-success").Last(b => b.TextContent.Trim() == "Set Variable").Click();

        // The new text row must default to Replace and keep the two inputs in the order they were
        // typed.
        var op = Assert.Single(Assert.IsType<SetTextVariableItem>(Assert.Single(action.Items)).Operators);
        Assert.Equal(SetTextVariableOperationsTypes.Replace, op.OperatorType);
        Assert.Equal(new[] { "a", "b" }, op.AdditionalInputs.Select(i => i.Value));
    }

    [Theory]
    [InlineData(ActionVariableTypes.IntegerList, false)]
    [InlineData(ActionVariableTypes.StringList, true)]
    public void Loop_source_change_while_its_index_is_used_keeps_only_the_same_type(ActionVariableTypes newType, bool accepted)
    {
        var toast = new ToastAction { Name = "ShowItem" };
        // The toast uses the loop's Item index, so changing the loop source is guarded. A new
        // source of the same StringList type is accepted. An IntegerList source is refused with an
        // "index is in use" dialog, and the old target stays.
        toast.Message.Value = "$$Index:Item$$";
        var loop = new LoopAction { Name = "Each", Action = toast };
        var main = new UserAction { Name = "Main", Action = loop };
        var oldList = List(main, "Old", ActionVariableTypes.StringList);
        var newList = List(main, "New", newType);
        main.OutgoingCascadedVariablesMeta.AddRange(new[] { oldList, newList });
        loop.LoopTarget = oldList.ID;
        loop.OutgoingIndexVariablesMeta.Add(new ActionVariableMeta(loop) { Name = "Item", LocalName = "Item", AccessType = ActionVariableAccessType.IndexItem });

        // Dialogs render through this provider, so its markup is where the refusal message shows.
        var dialogs = Render<Syncfusion.Blazor.Popups.SfDialogProvider>();

        OpenEditor(loop, main).Find(".card-element select").Change(newList.ID);

        Assert.Equal(accepted ? newList.ID : oldList.ID, loop.LoopTarget);
        Assert.Equal(!accepted, dialogs.Markup.Contains("index is in use"));
        // In both cases the index variable survives the change once, neither dropped nor
        // duplicated.
        Assert.Single(loop.OutgoingIndexVariablesMeta);
    }
}
