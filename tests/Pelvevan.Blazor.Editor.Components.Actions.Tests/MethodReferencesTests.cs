/*
 * Checks how the editor counts and lists the places that call a method, and where each listed link
 * leads. The tests either render MainActionPage and open a card's reference popup through the
 * small element beside the card, or render MethodUsedByList directly with dictionaries of sub
 * controller and entity uses. After a link is clicked, the NavigationManager's Uri shows the
 * target. One test rewrites the sample solution's JSON before rendering, adding a dashboard, a
 * menu entry and an uncalled copy of a method, and the page reads the changed file.
 */
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json.Linq;
using Pelvevan.Blazor.Editor.Components.Actions.MethodActions;
using Pelvevan.Models.Actions;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// A method card's "N references" popup (MethodActionUsedByPopup) and the links of
/// its list (MethodUsedByList).
/// </summary>
public class MethodReferencesTests : EditorTestBase
{
    /// <summary>
    /// Read on each access, so after a click it holds the address the link navigated to.
    /// </summary>
    private string Uri => GetService<NavigationManager>().Uri;

    /// <summary>
    /// The link is found by its exact title attribute and clicked through its icon element. A title
    /// that differs in any word matches nothing, and Find throws.
    /// </summary>
    private static void ClickLink<T>(IRenderedComponent<T> component, string title) where T : IComponent =>
        component.Find($"div[title='{title}'] i").Click();

    [Fact]
    public void The_references_popup_lists_the_callers_and_a_link_opens_one()
    {
        var page = RenderInSolution<MainActionPage>();

        // The method card carries the method's ActionId as its element id. Its reference label is
        // the small element under the card's parent.
        page.Find("[id='sample-01-MethodAction']").ParentElement.QuerySelector("small").Click();
        var dialog = page.Find(".e-dialog");
        Assert.Contains("Use in User Action: GreetCustomer Action .", dialog.TextContent);
        Assert.Contains("Use in Event Action: CustomerCreated Action .", dialog.TextContent);
        Assert.Contains("Use in Background Action: DailyDiscountCheck Action .", dialog.TextContent);

        ClickLink(page, "Go to CustomerCreated Action");
        // An action link leads to the graph editor with an empty returnurl query.
        Assert.EndsWith("/grapheditor/sample/sample-09-EventAction?returnurl=", Uri);
    }

    [Fact]
    public void Dashboards_and_menus_that_call_the_method_count_and_link_and_an_unused_method_has_none()
    {
        // The file is edited in place in the test's data folder. The dashboard widget and the
        // first dynamic menu each add one reference to the method id.
        var file = Path.Combine(DataFolder, "Solutions", "sample.json");
        var document = JObject.Parse(File.ReadAllText(file));
        document["Dashboards"] = JArray.Parse("""[{ "Id": "board-1", "LayoutName": "Sales board", "Widgets": [{ "MethodId": "sample-01-MethodAction" }] }]""");
        document["Configurations"]["Building"]["DynamicMenus"]["Menus"][0]["MethodIds"] = new JArray("sample-01-MethodAction");
        var actions = (JArray)document["Configurations"]["Actions"];
        // DeepClone leaves the stored first action as it was, while the copy gets its own id and
        // name and has no callers.
        var unused = actions[0].DeepClone();
        unused["ActionId"] = "unused-method";
        unused["Name"] = "RoundPrice";
        actions.Add(unused);
        File.WriteAllText(file, document.ToString());
        // Counts stored actions whose step tree holds at least one caller of the method. An action
        // with several such callers counts once.
        var callers = GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions
            .Count(a => a.GetChildrenOfType<MethodCallerAction>().Any(c => c.MethodId == "sample-01-MethodAction"));
        var page = RenderInSolution<MainActionPage>();
        IElement References(string methodId) => page.Find($"[id='{methodId}']").ParentElement.QuerySelector("small");

        // A method with no callers reads 'No references' rather than a zero count.
        Assert.Equal("No references", References("unused-method").TextContent);
        // Example: if 3 actions call the method, the label reads '5 References', the 3 callers
        // plus the dashboard and the menu.
        Assert.Equal($"{callers + 2} References", References("sample-01-MethodAction").TextContent);
        References("sample-01-MethodAction").Click();
        Assert.Contains("Use in Sales board", page.Find(".e-dialog").TextContent);
        Assert.Contains("Use in Main menu Dynamic menu", page.Find(".e-dialog").TextContent);

        ClickLink(page, "Go to Sales board Action");
        // Dashboard links end with an empty returnurl. The menu link below has no query, and the
        // menu name is used in the path as stored, space included.
        Assert.EndsWith("/Editor/sample/UserDashboard/board-1?returnurl=", Uri);
        ClickLink(page, "Go to Main menu Dynamic menu");
        Assert.EndsWith("/Editor/sample/Buildings/DynamicMenus/Main menu", Uri);
    }

    /// <summary>
    /// MethodUsedByList shows the sub controller id 'customer-orders' under Customers as Orders. It
    /// shows the 'Kind/Name' entity paths 'Properties/Email' and 'Sources/Mailing' as a property
    /// and a source, and links each use to its editor page.
    /// </summary>
    [Fact]
    public void Sub_controller_and_entity_uses_show_their_names_and_link_to_them()
    {
        var list = RenderInSolution<MethodUsedByList>(p => p
            .Add(x => x.MethodInSubcontrollers, new Dictionary<string, List<string>> { ["Customers"] = new() { "customer-orders" } })
            .Add(x => x.MethodInBSE, new Dictionary<string, List<string>> { ["Customer"] = new() { "Properties/Email", "Sources/Mailing" } }));

        var text = list.Markup;
        Assert.Contains("<b>Orders</b> Sub Controller", text);
        Assert.Contains("Property  : <b>Email</b>", text);
        Assert.Contains("Source : <b>Mailing</b>", text);

        ClickLink(list, "Go to Orders Sub Controller");
        Assert.EndsWith("/Editor/sample/BusinessControllers/Customers/SubController/customer-orders", Uri);
        ClickLink(list, "Go to Mailing Property");
        Assert.EndsWith("/Editor/sample/BusinessEntities/Customer/Sources/Mailing", Uri);
    }
}
