/*
 * Drives the method caller popup as a user would and checks what ends up on the
 * MethodCallerAction. OpenPopup renders the popup with a hand-built caller editor fragment and
 * opens it. Each test then picks a method from the dropdown, presses Save and reads the caller.
 * The tests show three things. The caller stays untouched until Save. A method whose inputs no
 * longer match the stored caller raises a confirmation dialog, and its answer decides whether the
 * inputs are reloaded. The popup can be limited to given return types. Two tests first change a
 * stored method and save the solution, so the popup reads the changed definition.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Editor.Components.Actions.MethodCallerActions;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Services;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>The method caller popup with the caller editor, as UserActionEditComponent joins them.</summary>
public class MethodCallerPopupTests : EditorTestBase
{
    /// <summary>
    /// Single throws unless exactly one stored action has this exact name.
    /// </summary>
    private IAction LoadAction(string name) =>
        GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions.Single(a => a.Name == name);

    /// <summary>
    /// A null returnTypes sets ReturnAllVariables to true and passes null types, while any list
    /// sets it to false. Each method the popup reports through OnMethodActionSelect is appended to
    /// selected, so a test can check which method was reported and how often.
    /// </summary>
    private IRenderedComponent<MethodCallerActionPopupComponent> OpenPopup(MethodCallerAction caller, List<MethodAction> selected, List<ActionVariableTypes?> returnTypes = null)
    {
        var popup = RenderInSolution<MethodCallerActionPopupComponent>(p => p
            .Add(x => x.MethodCallerAction, caller)
            .Add(x => x.ReturnAllVariables, returnTypes == null)
            .Add(x => x.ReturnTypes, returnTypes)
            .Add(x => x.OnMethodActionSelect, EventCallback.Factory.Create<MethodAction>(this, selected.Add))
            .Add(x => x.EditorContent, (RenderFragment<MethodCallerEditorContext>)(context => content =>
            {
                // The fragment builds the caller editor from the context the popup hands it. The
                // sequence numbers 0 to 4 are fixed and increasing, as the render tree builder
                // expects.
                content.OpenComponent<MethodCallerActionEditComponent>(0);
                content.AddComponentParameter(1, "MethodCallerAction", context.MethodCallerAction);
                content.AddComponentParameter(2, "IsBaseMethodCaller", context.IsBaseMethodCaller);
                content.AddComponentParameter(3, "OnMethodActionSelect", context.OnMethodActionSelect);
                content.AddComponentParameter(4, "MethodTypes", context.MethodTypes);
                content.CloseComponent();
            })));
        // The popup renders closed, and the first button in its markup opens it. This click has to
        // come before any lookup of the dropdown or of Save.
        popup.Find("button").Click();
        return popup;
    }

    [Fact]
    public void Picking_a_method_loads_its_inputs_and_return_variable_and_save_writes_them_to_the_caller()
    {
        var caller = new MethodCallerAction();
        var selected = new List<MethodAction>();
        var popup = OpenPopup(caller, selected);

        // Find returns the first element in document order that matches either selector, so the
        // dropdown button is found whether or not the selector wrapper is present.
        popup.Find(".action-method-selector button.e-ddl-value, button.e-ddl-value").Click();
        // Takes the first list item whose text contains the method name.
        popup.FindAll("li.e-list-item").First(i => i.TextContent.Contains("CalculateDiscount")).Click();

        // The picked method's return variable is shown as its name with its type in brackets while
        // the caller itself is still empty.
        Assert.Contains("Discount(Decimal)", popup.Markup);
        Assert.Null(caller.MethodId); // nothing reaches the caller before Save
        popup.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();

        // Save writes the method id, the method's single required input, its single return
        // variable and WaitForCompletion onto the caller. The picked method is reported exactly
        // once.
        Assert.Equal("sample-01-MethodAction", caller.MethodId);
        Assert.Equal("Total", caller.RequiredParameters.Single().Name);
        Assert.Equal("Discount", caller.ReturnParameters.Single().Name);
        Assert.True(caller.WaitForCompletion);
        Assert.Equal("CalculateDiscount", selected.Single().Name);
    }

    /// <summary>
    /// The stored CalculateDiscount method gains a required Rate input, so the GetDiscount step
    /// inside GreetCustomer, which holds only Total, no longer matches it. OK reloads the inputs as
    /// Total then Rate, and Cancel keeps Total alone. In both cases Total keeps the value 100 it
    /// already had.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void A_changed_method_contract_asks_before_the_inputs_are_reloaded(bool reload)
    {
        var solutions = GetService<ISolutionService>();
        var configurations = solutions.GetSolutionConfigurations(Solution);
        var method = configurations.Actions.OfType<MethodAction>().Single(a => a.Name == "CalculateDiscount");
        method.RequiredIncomingVariablesMeta.Add(new ActionVariableMeta(method) { Name = "Rate", Type = ActionVariableTypes.Number, IsRequired = true });
        // Saving writes the changed method back, so the popup compares the caller against the new
        // contract.
        solutions.SaveSolutionConfigurations(Solution, configurations);
        // The caller is taken from GreetCustomer's step tree by its name, so it carries its stored
        // inputs and values.
        var caller = (MethodCallerAction)LoadAction("GreetCustomer").GetChildrenOfType<IAction>().Single(a => a.Name == "GetDiscount");
        // The confirmation dialog renders into this separate provider, so the dialog's text and
        // buttons are searched there and not in the popup.
        var dialogs = Render<SfDialogProvider>();
        var selected = new List<MethodAction>();

        var popup = OpenPopup(caller, selected);
        // The dialog may only appear on a later render, so the assertion is retried until it
        // holds.
        dialogs.WaitForAssertion(() => Assert.Contains("has changed", dialogs.Markup));
        dialogs.FindAll("button").Single(b => b.TextContent.Trim() == (reload ? "OK" : "Cancel")).Click();
        // After either answer, the popup goes on to show the input parameters before Save is
        // pressed.
        popup.WaitForAssertion(() => Assert.Contains("Input Parameters", popup.Markup));
        popup.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();

        Assert.Equal(reload ? new[] { "Total", "Rate" } : new[] { "Total" }, caller.RequiredParameters.Select(p => p.Name));
        Assert.Equal("100", caller.RequiredParameters[0].Parameter.Value); // the kept input keeps its value
    }

    /// <summary>
    /// Adds a required string input to IsPreferredCustomer and opens the popup limited to Boolean
    /// return types. Once text is typed into the input, Save is enabled, and saving stores the
    /// method id and the typed value on the caller.
    /// </summary>
    [Fact]
    public void A_boolean_method_with_a_required_input_saves_once_the_input_has_a_value()
    {
        var solutions = GetService<ISolutionService>();
        var configurations = solutions.GetSolutionConfigurations(Solution);
        var method = configurations.Actions.OfType<MethodAction>().Single(a => a.Name == "IsPreferredCustomer");
        method.RequiredIncomingVariablesMeta.Add(new ActionVariableMeta(method) { Name = "CustomerName", Type = ActionVariableTypes.String, IsRequired = true });
        solutions.SaveSolutionConfigurations(Solution, configurations);
        var caller = new MethodCallerAction();
        var popup = OpenPopup(caller, new List<MethodAction>(), new() { ActionVariableTypes.Boolean });

        popup.Find("button.e-ddl-value").Click();
        popup.FindAll("li.e-list-item").First(i => i.TextContent.Contains("IsPreferredCustomer")).Click();
        // Change raises the input's change event. The entered text is what Save later writes into
        // the caller's only required parameter.
        popup.Find("td input.form-control").Change("Ann");
        var save = popup.FindAll("button").Single(b => b.TextContent.Trim() == "Save");
        // Checks that Save is enabled before clicking it, so the stored values below can only come
        // from this save.
        Assert.False(save.HasAttribute("disabled"));
        save.Click();

        Assert.Equal(method.ActionId, caller.MethodId);
        Assert.Equal("Ann", caller.RequiredParameters.Single().Parameter.Value);
    }
}
