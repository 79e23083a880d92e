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
        action.Name ??= "Step";
        main ??= new UserAction { Name = "Main", Action = action };
        var state = new NodeGraphEditState(main, JSInterop.JSRuntime);
        var popup = RenderInSolution<ActionEditPopupComponent>(p => p
            .AddCascadingValue("NodeGraphEditorState", state)
            .Add(x => x.Action, action));
        popup.Find(".edit-button button").Click();
        return popup;
    }

    private static ActionVariableMeta List(IAction owner, string name, ActionVariableTypes type) =>
        new(owner) { Name = name, Type = type, AccessType = ActionVariableAccessType.OutgoingCascaded };

    [Fact]
    public void Flow_editors_write_conditions_delay_and_loop_targets()
    {
        var ifAction = new IfAction();
        var popup = OpenEditor(ifAction);
        popup.FindAll("button").First(b => b.TextContent.Contains("Add Constraint")).Click();
        popup.FindAll("button[title='Add condition']")[0].Click();
        Assert.Equal(2, ifAction.OrConstraint.Count);
        Assert.Single(ifAction.OrConstraint[0].Constraint);
        popup.FindAll("button[title='Delete group']")[1].Click();
        Assert.Single(ifAction.OrConstraint);

        var delay = new DelayAction();
        popup = OpenEditor(delay);
        popup.FindAll("select.time-input")[0].Change("2");
        popup.FindAll("select.time-input")[1].Change("5");
        Assert.Equal(125, delay.Seconds);

        var brk = new BreakLoop();
        var loop = new LoopAction { Name = "EachName", Action = brk };
        var main = new UserAction { Name = "Main", Action = loop };
        var names = List(main, "Names", ActionVariableTypes.StringList);
        main.OutgoingCascadedVariablesMeta.Add(names);
        main.OutgoingCascadedVariablesMeta.Add(List(main, "Title", ActionVariableTypes.Text));
        popup = OpenEditor(loop, main);
        Assert.DoesNotContain("Title", popup.Find(".card-element select").TextContent);
        popup.Find(".card-element select").Change(names.ID);
        Assert.Equal(names.ID, loop.LoopTarget);
        Assert.Equal(LoopTypes.StringList, loop.LoopType);

        popup = OpenEditor(brk, main);
        popup.Find(".card-element select").Change("0");
        Assert.Equal(loop.ActionId, brk.LoopTarget);
    }

    [Fact]
    public void Message_editors_write_texts_styles_and_recipients()
    {
        var toast = new ToastAction();
        var popup = OpenEditor(toast);
        popup.Find(".toast-dropdown button").Click();
        popup.FindAll(".toast-dropdown li").First(li => li.TextContent == "Error").Click();
        popup.FindAll(".parameter-table input")[1].Change("Saved");
        popup.Find("button.text-danger").Click();
        Assert.Equal(INotification.NotificationType.Error, toast.ToastType);
        Assert.Equal("Saved", toast.Message.Value);
        Assert.Null(toast.Title);

        var alert = new AlertAction();
        OpenEditor(alert).FindAll(".parameter-table input").Last().Change("Stop");
        Assert.Equal("Stop", alert.Message.Value);

        var confirm = new ConfirmAction();
        OpenEditor(confirm).FindAll(".parameter-table input").Last().Change("Sure?");
        Assert.Equal("Sure?", confirm.Message.Value);

        var loading = new LoadingAction();
        popup = OpenEditor(loading);
        popup.Find("input[role=switch]").Change(false);
        popup.Find(".parameter-table input").Change("Wait");
        Assert.False(loading.IsLoading);
        Assert.Equal("Wait", loading.LoadingText.Value);

        var navigation = new NavigationAction();
        popup = OpenEditor(navigation);
        popup.Find(".card-element input").Change("/orders");
        Assert.Equal("/orders", navigation.Navigation);
        Assert.Contains("Edit", popup.Find(".card-element button").TextContent);

        var mail = new SendMailAction();
        popup = OpenEditor(mail);
        popup.FindAll("button").First(b => b.TextContent.Contains("Add Recipient")).Click();
        popup.FindAll(".parameter-table input")[2].Change("a@b.c");
        Assert.Equal("a@b.c", Assert.Single(mail.Recipients.Parameters).Value);
    }

    [Fact]
    public void WebService_editor_writes_method_header_parameters_and_timeout()
    {
        var webService = new WebServiceAction();
        var popup = OpenEditor(webService);
        popup.FindAll("select").First(s => s.TextContent.Contains("POST")).Change("1");
        popup.Find(".card-element.mb-3 .card-header button").Click();
        popup.FindAll("select.time-input")[0].Change("2");

        Assert.Equal(WebServiceMethods.POST, webService.Method);
        Assert.NotEmpty(webService.HeaderParameters.Parameters);
        Assert.Equal(160, webService.TimeoutDelay);
    }

    [Fact]
    public void SetVariable_editor_adds_one_item_of_each_kind_and_lists_it()
    {
        var action = new SetVariableAction();
        var popup = OpenEditor(action);
        foreach (var kind in new[] { "Text", "Number", "Date Time", "Boolean", "Array" })
        {
            popup.FindAll("button").First(b => b.TextContent.Contains($"Set {kind} Variable")).Click();
            popup.FindAll("button.btn-success").Last(b => b.TextContent.Trim() == "Set Variable").Click();
        }

        Assert.Collection(action.Items,
            i => Assert.IsType<SetTextVariableItem>(i), i => Assert.IsType<SetNumberVaribaleItem>(i),
            i => Assert.IsType<SetDateTimeVariableItem>(i), i => Assert.IsType<SetBooleanVariableItem>(i),
            i => Assert.IsType<SetArrayVariableOperator>(i));
        Assert.Contains("(Boolean)", popup.Find(".left-side").TextContent);
        Assert.Contains("(Array)", popup.Find(".left-side").TextContent);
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
        toast.Message.Value = "$$Index:Item$$";
        var loop = new LoopAction { Name = "Each", Action = toast };
        var main = new UserAction { Name = "Main", Action = loop };
        var oldList = List(main, "Old", ActionVariableTypes.StringList);
        var newList = List(main, "New", newType);
        main.OutgoingCascadedVariablesMeta.AddRange(new[] { oldList, newList });
        loop.LoopTarget = oldList.ID;
        loop.OutgoingIndexVariablesMeta.Add(new ActionVariableMeta(loop) { Name = "Item", LocalName = "Item", AccessType = ActionVariableAccessType.IndexItem });

        var dialogs = Render<Syncfusion.Blazor.Popups.SfDialogProvider>();

        OpenEditor(loop, main).Find(".card-element select").Change(newList.ID);

        Assert.Equal(accepted ? newList.ID : oldList.ID, loop.LoopTarget);
        Assert.Equal(!accepted, dialogs.Markup.Contains("index is in use"));
        Assert.Single(loop.OutgoingIndexVariablesMeta);
    }
}
