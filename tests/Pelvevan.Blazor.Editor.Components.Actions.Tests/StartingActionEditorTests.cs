/*
 * Checks that each starting or method action kind can be edited in the edit popup and that the
 * change is written to the action object. Find searches every configured action and its nested
 * IAction children, and OpenPopup takes both the action to edit and the action that backs the
 * graph state. The theory switches on the action's runtime type, changes one or two controls and
 * asserts on the model. Return and MethodCaller actions are built fresh and edited against an
 * existing graph.
 */
using AngleSharp.Dom;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// Starting and method kinds: each editor opens in the action's edit popup and a change made
/// there lands on the action.
/// </summary>
public class StartingActionEditorTests : EditorTestBase
{
    /// <summary>
    /// Each top-level action is placed ahead of its own descendants. The first action with the name
    /// wins, and First throws if no action matches.
    /// </summary>
    private IAction Find(string name) =>
        GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions
            .SelectMany(a => a.GetChildrenOfType<IAction>().Prepend(a)).First(a => a.Name == name);

    private IRenderedComponent<ActionEditPopupComponent> OpenPopup(IAction action, IAction main)
    {
        var state = new NodeGraphEditState(main, JSInterop.JSRuntime);
        var popup = RenderInSolution<ActionEditPopupComponent>(p => p
            .AddCascadingValue("NodeGraphEditorState", state)
            .Add(c => c.Action, action));
        popup.Find(".edit-button button").Click();
        return popup;
    }

    private static void Pick(IElement select, string text)
    {
        var options = select.QuerySelectorAll("option").ToList();
        select.Change(options.First(o => o.TextContent.Trim() == text).GetAttribute("value"));
    }

    [Theory]
    [InlineData("GreetCustomer")]
    [InlineData("CustomerCreated")]
    [InlineData("DailyDiscountCheck")]
    [InlineData("CalculateDiscount")]
    [InlineData("new Return")]
    [InlineData("new MethodCaller")]
    public void Each_kind_edits_its_settings_in_the_edit_popup(string name)
    {
        var action = name switch
        {
            "new MethodCaller" => new MethodCallerAction { Name = "CallIt" },
            "new Return" => new ReturnAction { Name = "GiveBack", ReturnParameters = { new ActionVariableDynamicMeta { Name = "Discount", Type = ActionVariableTypes.Decimal } } },
            _ => Find(name)
        };
        // A new MethodCaller is edited inside GreetCustomer's graph and a new Return inside
        // CalculateDiscount's graph. Actions found in the solution serve as their own graph.
        var popup = OpenPopup(action, action is MethodCallerAction ? Find("GreetCustomer") : action is ReturnAction ? Find("CalculateDiscount") : action);

        switch (action)
        {
            case UserAction user:
                Pick(popup.Find("select.e-dropdownlist"), "Multiple");
                Assert.Equal(ActionRunType.Multiple, user.ActionRunType);
                // Index 1 picks the second switch in the popup, and that switch sets AllowCancel.
                popup.FindAll("input[role=switch]")[1].Change(true);
                Assert.True(user.AllowCancel);
                break;
            case EventAction eventAction:
                Assert.Contains("Source", popup.Markup);
                Pick(popup.Find("select.e-dropdownlist"), "UserCreated");
                Assert.Equal(EventActionType.UserCreated, eventAction.EventType);
                // Matching ">Source<" targets an element whose entire text is Source, so the check
                // does not trip on other occurrences of the word.
                Assert.DoesNotContain(">Source<", popup.Markup);
                break;
            case BackgroundAction background:
                popup.Find(".e-combobox input").Change("Pricing-Nightly");
                Assert.Equal("Pricing-Nightly", background.GroupName);
                // The second value replaces the first GroupName rather than adding to it.
                popup.Find(".e-combobox input").Change("Maintenance");
                Assert.Equal("Maintenance", background.GroupName);
                Pick(popup.Find("select.e-dropdownlist"), "Scheduled");
                Assert.Equal(BackgroundWorkerType.Scheduled, background.WorkerType);
                Assert.Contains("Starting Time", popup.Markup);
                break;
            case MethodAction method:
                popup.Find("input[role=switch]").Change(true);
                Assert.True(method.EnableCache);
                // Several dropdowns are rendered, so the one with a "Memory" option is chosen.
                Pick(popup.FindAll("select.e-dropdownlist").First(s => s.QuerySelectorAll("option").Any(o => o.TextContent == "Memory")), "Memory");
                Assert.Equal(CachingType.Memory, method.CachingType);
                popup.FindAll("button").First(b => b.InnerHtml.Contains("fa-plus")).Click();
                // One click is expected to give two variables, so the sample method already starts
                // with one.
                Assert.Equal(2, method.RequiredIncomingVariablesMeta.Count);
                break;
            case ReturnAction returnAction:
                // The parameter-type select is found by its "Variable" option. The text input
                // excludes the Name field, so it is the value cell.
                Pick(popup.FindAll("td select").First(s => s.QuerySelectorAll("option").Any(o => o.TextContent == "Variable")), "Value");
                Assert.Equal(PelvevanParameterType.Value, returnAction.ReturnParameters[0].Parameter.ParameterType);
                popup.Find("td input[type=text]:not([placeholder=Name])").Change("42");
                Assert.Equal("42", returnAction.ReturnParameters[0].Parameter.Value);
                break;
            case MethodCallerAction caller:
                popup.Find(".action-method-selector button").Click();
                // Choosing CalculateDiscount sets the method id and WaitForCompletion. It also
                // copies the method's single "Total" parameter into RequiredParameters, and that
                // parameter appears in the table.
                popup.FindAll("li.e-list-item").First(li => li.TextContent.Contains("CalculateDiscount")).Click();
                Assert.Equal("sample-01-MethodAction", caller.MethodId);
                Assert.True(caller.WaitForCompletion);
                Assert.Equal("Total", Assert.Single(caller.RequiredParameters).Name);
                Assert.Contains("Total", popup.Find("table").TextContent);
                break;
        }
    }

    [Fact]
    public void A_method_in_use_is_not_unpublished_and_its_users_are_listed()
    {
        var method = (MethodAction)Find("CalculateDiscount");
        var popup = OpenPopup(method, method);

        // CalculateDiscount is used by GreetCustomer, so the unpublish is refused and Published
        // stays true. The error lists that user action.
        popup.FindAll("button").First(b => b.TextContent.Trim() == "Unpublish").Click();

        Assert.True(method.Published);
        Assert.Contains("UnPublish Errors", popup.Markup);
        Assert.Contains("(User Action) GreetCustomer", popup.Markup);
    }
}
