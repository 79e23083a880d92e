/*
 * Checks that a variable defined in one step is offered to the step after it. Each test builds a
 * small chain in memory and creates a NodeGraphEditState over the root user action. It renders
 * ActionEditPopupComponent with that state cascaded, so the popups and the edit service look at
 * the same graph. The outcome is checked in the next step's variable options, and in the
 * IActionEditService suggestions, where the plain name appears with a Parameter: prefix.
 */
using Bunit;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.Inputs;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// The variable a Set Variable step creates, and the return variable of a Method step, reach the
/// steps after it, as the graph editor passes variables on.
/// </summary>
public class VariableFlowTests : EditorTestBase
{
    [Fact]
    public void Text_item_created_in_a_set_variable_step_is_offered_to_the_next_step()
    {
        var next = new SetVariableAction { Name = "Shout" };
        var first = new SetVariableAction { Name = "SetGreeting", Action = next };
        var main = new UserAction { Name = "Main", Action = first };
        // One state is shared by both popups, which is how the variable saved in the first popup
        // reaches the second.
        var state = new NodeGraphEditState(main, JSInterop.JSRuntime);
        IRenderedComponent<ActionEditPopupComponent> Popup(IAction action) => RenderInSolution<ActionEditPopupComponent>(p => p
            .AddCascadingValue("NodeGraphEditorState", state)
            .Add(x => x.Action, action));
        var firstPopup = Popup(first);
        var nextPopup = Popup(next);

        // Opens the editor, picks a text variable, names it Greeting, confirms it with Set
        // Variable and saves the step.
        firstPopup.Find(".edit-button button").Click();
        firstPopup.FindAll("button").First(b => b.TextContent == "Set Text Variable").Click();
        firstPopup.FindComponents<SfTextBox>().Last().Find("input").Change("Greeting");
        firstPopup.FindAll("button.btn-success").Last(b => b.TextContent.Trim() == "Set Variable").Click();
        firstPopup.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();

        // The next step's popup is opened through the shared state on the renderer's dispatcher.
        nextPopup.InvokeAsync(() => state.OpenActionEditPopup(next.ActionId, false));
        nextPopup.FindAll("button").First(b => b.TextContent == "Set Text Variable").Click();
        nextPopup.FindAll("button").First(b => b.TextContent == "Update").Click();

        // The select shows the bare name, while the suggestions carry it as Parameter:Greeting.
        Assert.Contains(nextPopup.FindAll(".right-side select option"), o => o.TextContent == "Greeting");
        Assert.Contains(GetService<Pelvevan.Services.EditorServices.IActionEditService>().GetSuggestions(Solution, next),
            s => s.Name == "Parameter:Greeting");
    }

    [Fact]
    public void Return_variable_of_the_method_picked_in_a_method_step_is_offered_to_the_next_step()
    {
        var next = new SetVariableAction { Name = "UseDiscount" };
        var caller = new MethodCallerAction { Name = "GetDiscount", Action = next };
        var state = new NodeGraphEditState(new UserAction { Name = "Main", Action = caller }, JSInterop.JSRuntime);
        var popup = RenderInSolution<ActionEditPopupComponent>(p => p
            .AddCascadingValue("NodeGraphEditorState", state)
            .Add(x => x.Action, caller));

        popup.Find(".edit-button button").Click();
        popup.Find("button.e-ddl-value").Click();
        popup.FindAll("li.e-list-item").First(i => i.TextContent.Contains("CalculateDiscount")).Click();
        popup.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();
        popup.InvokeAsync(() => state.OpenActionEditPopup(next.ActionId, false));

        // Saving copies CalculateDiscount's return variable Discount onto the caller, and from
        // there it reaches UseDiscount.
        Assert.Equal("Discount", caller.ReturnParameters.Single().Name);
        Assert.Contains(GetService<Pelvevan.Services.EditorServices.IActionEditService>().GetSuggestions(Solution, next),
            s => s.Name == "Parameter:Discount");
    }
}
