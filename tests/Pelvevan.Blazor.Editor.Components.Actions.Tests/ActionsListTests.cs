/*
 * Renders the actions page (MainActionPage) against a sample solution and checks its markup for
 * the listing by kind and group, search, navigation, delete refusals and confirmations, the entity
 * filter and group moves. Tests that need other data rewrite the solution file on disk before
 * rendering. SavedActions then reads what was persisted, so each check compares the page with the
 * saved state. Confirm and prompt dialogs appear only in a separately rendered SfDialogProvider,
 * so those tests render it first. Saves finish after the click returns, so checks that follow them
 * retry with WaitForAssertion for up to Wait.
 */
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json.Linq;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Services;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>The actions list (MainActionPage) as the app's actions page renders it.</summary>
public class ActionsListTests : EditorTestBase
{
    /// <summary>A full re-render of the list reads the solution once per card: give it time on a busy machine.</summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Reads the persisted configuration rather than the page, so expected counts and names follow
    /// whatever the sample file holds.
    /// </summary>
    private List<IAction> SavedActions() => GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions;

    /// <summary>
    /// Rewrites Solutions/sample.json in place. It must run before RenderInSolution, or the page
    /// shows the old data.
    /// </summary>
    private void EditSolutionFile(Action<JObject> change)
    {
        var file = Path.Combine(DataFolder, "Solutions", "sample.json");
        var document = JObject.Parse(File.ReadAllText(file));
        change(document);
        File.WriteAllText(file, document.ToString());
    }

    /// <summary>
    /// Single throws when no card, or more than one card, has this name, so action names on the
    /// page must be unique.
    /// </summary>
    private static IRenderedComponent<MainActionsCardComponent> Card(IRenderedComponent<MainActionPage> page, string name) =>
        page.FindComponents<MainActionsCardComponent>().Single(c => c.Instance.Action.Name == name);

    /// <summary>
    /// Opens the card's context menu through the component instance at (10, 10), then clicks the
    /// entry whose trimmed text equals item: a group name, "New Group" or "Ungroup".
    /// </summary>
    private static void PickGroupMenu(IRenderedComponent<MainActionPage> page, string name, string item)
    {
        var menu = Card(page, name).FindComponent<SfContextMenu<MenuItem>>();
        menu.InvokeAsync(() => menu.Instance.OpenAsync(10, 10));
        page.FindAll("ul.e-contextmenu li").Single(li => li.TextContent.Trim() == item).Click();
    }

    [Fact]
    public void Lists_the_actions_by_kind_and_sub_group()
    {
        var saved = SavedActions();
        var page = RenderInSolution<MainActionPage>();

        // Each header reads "Kind ( n )", with n counted from the saved actions; the expected
        // order is user, event, background, method.
        Assert.Equal(new[]
            {
                $"User Action ( {saved.OfType<UserAction>().Count()} )", $"Event Action ( {saved.OfType<EventAction>().Count()} )",
                $"Background Action ( {saved.OfType<BackgroundAction>().Count()} )", $"Method Action ( {saved.OfType<MethodAction>().Count()} )"
            },
            page.FindAll(".header-name-container").Select(h => h.TextContent));
        // Index 3 is the method container, given the order asserted above; the cards of a group
        // follow its header as the next sibling.
        var methodGroup = page.FindAll(".action-type-container")[3].QuerySelectorAll(".action-group-header").Single(h => h.TextContent.Trim() == "Pricing");
        Assert.Contains("CalculateDiscount", methodGroup.NextElementSibling.TextContent);
        Assert.Contains("Customers", page.FindAll(".action-type-container")[0].QuerySelector(".action-group-header").TextContent);
    }

    [Fact]
    public void Search_shows_one_flat_list_of_matches_and_a_group_search_hides_the_groups_without_one()
    {
        var page = RenderInSolution<MainActionPage>();

        // A non-empty search replaces the per-kind containers with one flat list; the expected
        // names keep their saved order.
        page.Find(".action-searchbar input").Input("discount");
        Assert.Empty(page.FindAll(".action-type-container"));
        Assert.Equal(SavedActions().Select(a => a.Name).Where(n => n.Contains("Discount")),
            page.FindAll(".filtered-action-container .card-header").Select(c => c.TextContent.Trim()));

        // Clearing the search brings the kind containers back. A kind's own group search that
        // matches nothing hides its group header with d-none.
        page.Find(".action-searchbar input").Input("");
        var methodKind = page.FindAll(".action-type-container")[3];
        methodKind.QuerySelector(".action-component-header input").Change("nothing like it");
        Assert.Contains("d-none", page.FindAll(".action-type-container")[3].QuerySelector(".action-group-header").ClassName);
    }

    [Fact]
    public void Clicking_a_card_opens_the_action_in_the_graph_editor()
    {
        var page = RenderInSolution<MainActionPage>();

        // The graph editor URL ends with the solution name followed by the action id.
        page.Find("[id='sample-09-EventAction'] .card-header").Click();

        Assert.EndsWith("/grapheditor/sample/sample-09-EventAction", GetService<NavigationManager>().Uri);
    }

    [Fact]
    public void Deleting_a_method_in_use_is_refused_with_its_used_by_list()
    {
        var page = RenderInSolution<MainActionPage>();

        // The refusal shows in the page's own dialog, not the provider: its footer offers only
        // Cancel, and the method stays saved.
        page.Find("button[title='Delete CalculateDiscount']").Click();

        var dialog = page.Find(".e-dialog");
        Assert.Contains("This action cannot be deleted because it is used in these actions", dialog.TextContent);
        foreach (var caller in new[] { "GreetCustomer", "CustomerCreated", "DailyDiscountCheck" })
        {
            Assert.Contains(caller, dialog.TextContent);
        }
        Assert.Equal(new[] { "Cancel" }, dialog.QuerySelectorAll(".e-footer-content button").Select(b => b.TextContent.Trim()));
        dialog.QuerySelectorAll("button").Single(b => b.TextContent.Trim() == "Cancel").Click();
        Assert.Empty(page.FindAll(".e-dialog"));
        Assert.Contains(SavedActions(), a => a.Name == "CalculateDiscount");
    }

    [Fact]
    public void Deleting_an_action_after_confirming_removes_it_from_the_list_and_the_solution()
    {
        // Counted before the delete; the provider must exist before the click so that the confirm
        // request can be shown.
        var userActions = SavedActions().OfType<UserAction>().Count();
        var provider = Render<SfDialogProvider>();
        var page = RenderInSolution<MainActionPage>();

        page.Find("button[title='Delete GreetCustomer']").Click();
        Assert.Contains("Do you want to delete action ?", provider.Markup);
        // Clicking Delete answers the service's confirm. The delete and re-render run afterwards,
        // hence the wait on the user-action header, which comes first.
        provider.FindAll(".e-dialog button").Single(b => b.TextContent.Trim() == "Delete").Click();

        page.WaitForAssertion(() => Assert.Equal($"User Action ( {userActions - 1} )", page.Find(".header-name-container").TextContent), Wait);
        Assert.DoesNotContain(SavedActions(), a => a.Name == "GreetCustomer");
    }

    [Theory]
    [InlineData(true, false, "This action cannot be deleted because it is published")]
    [InlineData(false, true, "This action cannot be deleted because This action is running")]
    public void A_published_or_running_background_action_is_not_deleted(bool published, bool running, string message)
    {
        // Case one marks DailyDiscountCheck as published; case two queues it under its name,
        // making it count as running.
        EditSolutionFile(d => d["Configurations"]["Actions"].Single(a => (string)a["Name"] == "DailyDiscountCheck")["Published"] = published);
        if (running)
        {
            GetService<IActionQueueService>().InQueueActions["DailyDiscountCheck"] = new BackgroundAction();
        }
        var provider = Render<SfDialogProvider>();
        var page = RenderInSolution<MainActionPage>();

        page.Find("button[title='Delete DailyDiscountCheck']").Click();

        // The refusal text appears and the confirm question does not, so the check comes before
        // any confirmation and nothing is removed.
        Assert.Contains(message, provider.Markup);
        Assert.DoesNotContain("Do you want to delete action ?", provider.Markup);
        Assert.Contains(SavedActions(), a => a.Name == "DailyDiscountCheck");
    }

    [Fact]
    public void With_an_entity_only_its_controllers_user_and_event_actions_are_listed_and_empty_kinds_are_hidden()
    {
        // Moving CustomerCreated to another controller leaves Customers with no event action. Only
        // the user-action header remains, so the empty event kind is hidden and the background and
        // method kinds are not listed.
        EditSolutionFile(d => d["Configurations"]["Actions"].Single(a => (string)a["Name"] == "CustomerCreated")["TargetController"] = "Orders");
        var userActions = SavedActions().OfType<UserAction>().Count(a => a.TargetController == "Customers");
        var page = RenderInSolution<MainActionPage>(p => p.Add(x => x.BSE, new BusinessEntityEditModel { Name = "Customers" }));

        Assert.Equal(new[] { $"User Action ( {userActions} )" }, page.FindAll(".header-name-container").Select(h => h.TextContent));
    }

    [Fact]
    public void Group_by_puts_a_method_in_a_new_group_moves_it_to_another_and_ungroups_it_saved()
    {
        // A second method in its own group, so there is a group to move to.
        EditSolutionFile(d =>
        {
            // The clone needs its own ActionId and Name so that Card lookups stay unique; its
            // group, Rounding, gives the method a group to move to.
            var actions = (JArray)d["Configurations"]["Actions"];
            var other = actions.Single(a => (string)a["Name"] == "CalculateDiscount").DeepClone();
            other["ActionId"] = "extra-method";
            other["Name"] = "RoundPrice";
            other["GroupName"] = "Rounding";
            actions.Add(other);
        });
        var provider = Render<SfDialogProvider>();
        var page = RenderInSolution<MainActionPage>();
        string SavedGroup() => SavedActions().OfType<MethodAction>().Single(m => m.Name == "CalculateDiscount").GroupName;

        PickGroupMenu(page, "CalculateDiscount", "New Group");
        // The padded name is saved trimmed as "Sales".
        provider.Find("input.e-dlg-prompt").Input("  Sales ");
        provider.FindAll(".e-dialog button").Single(b => b.TextContent.Trim() == "Move to the group").Click();
        page.WaitForAssertion(() => Assert.Equal("Sales", SavedGroup()), Wait);
        Assert.Contains("Sales", page.FindAll(".action-group-header").Select(h => h.TextContent.Trim()));

        // Once CalculateDiscount moves to Rounding, Sales is empty and its header is gone.
        PickGroupMenu(page, "CalculateDiscount", "Rounding");
        page.WaitForAssertion(() => Assert.Equal("Rounding", SavedGroup()), Wait);
        Assert.DoesNotContain("Sales", page.FindAll(".action-group-header").Select(h => h.TextContent.Trim()));

        // Ungrouping saves an empty group name, not null.
        PickGroupMenu(page, "CalculateDiscount", "Ungroup");
        page.WaitForAssertion(() => Assert.Equal("", SavedGroup()), Wait);
    }
}
