/*
 * Drives the Export and Import dialogs of the actions list page through bunit and checks the
 * results against the saved solution configuration. Export tests click through the dialog and
 * capture the object handed to the downloadFromByteArray interop call. They write its bytes into
 * the test's data copy and read the package back with IActionService. Import tests first build
 * packages with WritePackage in the real Downloads folder, which the import dialog lists. Each
 * package written is recorded in packages so that Dispose can delete it. Row always searches
 * dialog rows, and ClickButton searches the open dialog first, so a same-named page button is not
 * picked.
 */
using AngleSharp.Dom;
using Pelvevan.Models.Actions;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// Export selected actions to a .sab package and import from one, through the
/// Export and Import buttons of the actions list (MainActionPage).
/// </summary>
public class ExportImportTests : EditorTestBase
{
    /// <summary>A full re-render of the list reads the solution once per card: give it time on a busy machine.</summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>The folder the import lists: the server user's Downloads.</summary>
    private static readonly string Downloads = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

    /// <summary>
    /// Full paths of the packages WritePackage wrote outside DataFolder; the base class only
    /// removes DataFolder, so Dispose deletes these.
    /// </summary>
    private readonly List<string> packages = new();

    /// <summary>
    /// Asks the solution service each time it is called, so assertions see what the service holds
    /// at that moment.
    /// </summary>
    private List<IAction> SavedActions() => GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions;

    /// <summary>
    /// Single throws when no row or more than one row contains the text, so an ambiguous name fails
    /// the test instead of clicking the wrong row.
    /// </summary>
    private static IElement Row(IRenderedComponent<MainActionPage> page, string text) =>
        page.FindAll(".e-dialog tbody tr").Single(r => r.TextContent.Contains(text));

    /// <summary>Clicks a button of the open dialog, or of the page when no dialog is open.</summary>
    private static void ClickButton(IRenderedComponent<MainActionPage> page, string text) =>
        page.FindAll(page.FindAll(".e-dialog").Count > 0 ? ".e-dialog button" : "button").Single(b => b.TextContent.Trim() == text).Click();

    /// <summary>
    /// Encodes a package with the same ConvertToJsonListData call used for export, and names it
    /// with a GUID so that tests running side by side do not share a file. Names that match no
    /// saved action are silently dropped by Where. Only the file name is returned, because that is
    /// the text Row matches in the import list.
    /// </summary>
    private string WritePackage(params string[] actionNames)
    {
        var actions = SavedActions().Where(a => actionNames.Contains(a.Name)).ToList();
        var bytes = GetService<IActionService>().ConvertToJsonListData(actions).Result;
        // The folder may be missing on a build machine; CreateDirectory does nothing when it
        // already exists.
        Directory.CreateDirectory(Downloads);
        var file = Path.Combine(Downloads, "pelvevan-test-" + Guid.NewGuid().ToString("N") + ".sab");
        File.WriteAllBytes(file, bytes);
        packages.Add(file);
        return Path.GetFileName(file);
    }

    /// <summary>
    /// Removes every saved action with that name and saves, so the import test starts without the
    /// action it then imports and can count the addition.
    /// </summary>
    private void RemoveSavedAction(string name)
    {
        var configurations = GetService<ISolutionService>().GetSolutionConfigurations(Solution);
        configurations.Actions.RemoveAll(a => a.Name == name);
        GetService<ISolutionService>().SaveSolutionConfigurations(Solution, configurations);
    }

    /// <summary>
    /// File.Delete does not throw for a missing file, so a package that is already gone does not
    /// break disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        packages.ForEach(File.Delete);
        base.Dispose(disposing);
    }

    /// <summary>
    /// Both a bare name and a name already ending in .sab must download as discounts.sab, so the
    /// extension is added once and never doubled.
    /// </summary>
    [Theory]
    [InlineData("discounts", "discounts.sab")]
    [InlineData("discounts.sab", "discounts.sab")]
    public void Export_downloads_the_selected_actions_and_the_methods_they_call_as_a_sab_package(string typedName, string fileName)
    {
        // In loose mode the call would return the default false; this setup makes it return true.
        JSInterop.Setup<bool>("downloadFromByteArray", _ => true).SetResult(true);
        var page = RenderInSolution<MainActionPage>();

        ClickButton(page, "Export");
        Row(page, "DailyDiscountCheck").Click();
        ClickButton(page, "Next");
        page.Find(".e-dialog input").Change(typedName);
        ClickButton(page, "Save");

        // The first argument is read by reflection through its FileName and ByteArray properties,
        // because its type is not referenced here.
        var download = JSInterop.Invocations["downloadFromByteArray"].Single().Arguments[0];
        Assert.Equal(fileName, download.GetType().GetProperty("FileName").GetValue(download));
        // Writing into DataFolder puts the file where the base class's Dispose removes it.
        var file = Path.Combine(DataFolder, fileName);
        File.WriteAllBytes(file, (byte[])download.GetType().GetProperty("ByteArray").GetValue(download));
        var service = GetService<IActionService>();
        var exported = service.ConvertJsonFilesToAction(service.ExtractJsonFiles(file).ToList());
        // Ticking only DailyDiscountCheck must also export CalculateDiscount, the method it calls.
        // The names are ordered so the check does not depend on package order.
        Assert.Equal(new[] { "CalculateDiscount", "DailyDiscountCheck" }, exported.Select(a => a.Name).Order());
        Assert.Empty(page.FindAll(".e-dialog"));
    }

    [Fact]
    public void Import_saves_the_actions_ticked_in_a_package_from_the_downloads_folder()
    {
        // The package is built while GreetCustomer is still saved, and only then is the action
        // removed, so the import brings back an action the solution lacks.
        var package = WritePackage("GreetCustomer");
        RemoveSavedAction("GreetCustomer");
        var userActions = SavedActions().OfType<UserAction>().Count();
        var page = RenderInSolution<MainActionPage>();

        ClickButton(page, "Import");
        Row(page, package).Click();
        ClickButton(page, "Next");
        Row(page, "GreetCustomer").Click();
        ClickButton(page, "Import");

        // The header counts UserActions, so one more than before the render shows the list rebuilt
        // after the save. WaitForAssertion retries for up to Wait.
        page.WaitForAssertion(() => Assert.Equal($"User Action ( {userActions + 1} )", page.Find(".header-name-container").TextContent), Wait);
        Assert.Contains(SavedActions(), a => a.Name == "GreetCustomer");
    }

    [Fact]
    public void An_action_in_two_imported_packages_is_offered_once()
    {
        // Two separate packages hold the same action; after both are ticked, CustomerCreated must
        // appear in exactly one row.
        var first = WritePackage("CustomerCreated");
        var second = WritePackage("CustomerCreated");
        var page = RenderInSolution<MainActionPage>();

        ClickButton(page, "Import");
        Row(page, first).Click();
        Row(page, second).Click();
        ClickButton(page, "Next");

        Assert.Single(page.FindAll(".e-dialog tbody tr"), r => r.TextContent.Contains("CustomerCreated"));
    }

    [Fact]
    public void Ticking_an_action_locks_the_method_it_calls_and_unticking_it_unlocks_the_method()
    {
        var page = RenderInSolution<MainActionPage>();
        IElement MethodBox() => Row(page, "CalculateDiscount").QuerySelector("input[type=checkbox]");

        ClickButton(page, "Export");
        Row(page, "DailyDiscountCheck").Click();
        // Ticking the action ticks the method it calls and disables that checkbox, so the method
        // cannot be left out while the action is chosen.
        Assert.True(MethodBox().HasAttribute("checked"));
        Assert.True(MethodBox().HasAttribute("disabled"));

        // Clicking again unticks the action; the method stays ticked but can be changed again.
        Row(page, "DailyDiscountCheck").Click();
        Assert.False(Row(page, "DailyDiscountCheck").QuerySelector("input").HasAttribute("checked"));
        Assert.True(MethodBox().HasAttribute("checked"));
        Assert.False(MethodBox().HasAttribute("disabled"));
    }

    [Fact]
    public void Export_of_an_action_calling_a_method_the_solution_lacks_goes_on_to_the_file_information()
    {
        var configurations = GetService<ISolutionService>().GetSolutionConfigurations(Solution);
        // Points GreetCustomer's only method caller at an ID no method has, so the export cannot
        // find the callee. The wizard must still go on to the file information step.
        configurations.Actions.Single(a => a.Name == "GreetCustomer").GetChildrenOfType<MethodCallerAction>().Single().MethodId = "gone";
        GetService<ISolutionService>().SaveSolutionConfigurations(Solution, configurations);
        var page = RenderInSolution<MainActionPage>();

        ClickButton(page, "Export");
        Row(page, "GreetCustomer").Click();
        ClickButton(page, "Next");

        Assert.Contains("File Information", page.Find(".e-dialog").TextContent);
    }

    [Fact]
    public void Clicking_an_action_checkbox_ticks_the_action()
    {
        var page = RenderInSolution<MainActionPage>();
        IElement ActionBox() => Row(page, "DailyDiscountCheck").QuerySelector("input[type=checkbox]");

        ClickButton(page, "Export");
        // Click followed by Change mirrors a browser checkbox click firing both events; the box
        // must end ticked rather than toggled twice back to unticked.
        ActionBox().Click();
        ActionBox().Change(true);

        Assert.True(ActionBox().HasAttribute("checked"));
    }
}
