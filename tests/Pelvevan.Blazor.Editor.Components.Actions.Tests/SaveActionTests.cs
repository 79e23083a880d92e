/*
 * Exercises the graph editor's Save, Save As, Cancel and Save and Return buttons on the sample
 * solution. Results are checked in the stored configuration, in the JSON data file and in the
 * navigation address. OpenEditor renders GraphEditorComponent for one stored action, optionally
 * cascading a ReturnUrl. Click presses the first button with the given text, optionally looking
 * only inside a CSS scope such as the Save As dialog. One test builds a second service provider
 * over the same data folder to show that a save is read back from disk.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Pelvevan.Blazor.Editor.Components.Actions.NodeGraph;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Actions.Graph;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// Save, save as and cancel in the graph editor, and an action saved in the graph editor is in
/// the data file and is read back after a restart.
/// </summary>
public class SaveActionTests : EditorTestBase
{
    /// <summary>
    /// returnUrl is cascaded only when given, so navigation can be checked both with and without
    /// it.
    /// </summary>
    private IRenderedComponent<GraphEditorComponent> OpenEditor(IAction action, string returnUrl = null)
    {
        return RenderInSolution<GraphEditorComponent>(builder =>
        {
            builder.Add(p => p.Action, action);
            if (returnUrl != null) builder.AddCascadingValue("ReturnUrl", returnUrl);
        });
    }

    /// <summary>
    /// Asks the service on each call, so a test sees what the latest save stored.
    /// </summary>
    private List<IAction> StoredActions() => GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions;

    private IAction Stored(string name) => StoredActions().Single(a => a.Name == name);

    /// <summary>
    /// within is a CSS prefix ending in a space, for example '.e-dialog ', so the dialog's Save is
    /// told apart from the editor's own Save button.
    /// </summary>
    private static void Click(IRenderedComponent<GraphEditorComponent> editor, string button, string within = "") =>
        editor.FindAll(within + "button").First(b => b.TextContent.Trim() == button).Click();

    /// <summary>
    /// Reads the sample solution file again on each access, so asserts see what was last written to
    /// disk.
    /// </summary>
    private string DataFile => File.ReadAllText(Path.Combine(DataFolder, "Solutions", "sample.json"));

    [Fact]
    public void Save_writes_the_moved_action_to_the_data_file_and_a_restart_reads_it_back()
    {
        // The mocked getElementPosition answers every call with top 321px and left 654px. That
        // left value is then searched for in the saved file.
        JSInterop.Setup<GraphPosition>("getElementPosition", _ => true)
            .SetResult(new GraphPosition { Top = "321px", Left = "654px" });
        var editor = OpenEditor(Stored("GreetCustomer"));

        Click(editor, "Save");

        Assert.Contains("654px", DataFile);
        // A second provider, configured only with the data folder, reads the solution from the
        // same file the editor wrote.
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["Pelvevan:DataFolder"] = DataFolder })
            .Build();
        using var restarted = new ServiceCollection().AddPelvevanEditor(configuration).BuildServiceProvider();
        var solutions = restarted.GetRequiredService<ISolutionService>();
        var readBack = solutions.GetSolutionConfigurations(solutions.GetSolution("sample")).Actions.Single(a => a.Name == "GreetCustomer");
        Assert.Equal("654px", ((INodeGraph)readBack).Position.Left);
    }

    /// <summary>
    /// Save As compares the trimmed name without regard to case against actions of the same kind.
    /// An empty name is refused. ' WELCOME ' clashes with the Welcome user action made first. '
    /// calculatediscount ' is accepted because CalculateDiscount is a method action. An accepted
    /// copy gets a new id, and the editor navigates to it.
    /// </summary>
    [Theory]
    [InlineData("", "Name is empty!")]
    [InlineData(" WELCOME ", "Duplicated Name")]
    [InlineData(" calculatediscount ", null)]
    public async Task Save_as_checks_the_name_per_kind_and_opens_the_copy(string name, string error)
    {
        var greet = Stored("GreetCustomer");
        await GetService<IActionService>().SaveAs(Solution, greet, "Welcome");
        var editor = OpenEditor(greet);

        Click(editor, "Save As");
        editor.Find(".e-dialog input").Change(name);
        Click(editor, "Save", ".e-dialog ");

        // Only user actions with the trimmed name count, so the existing CalculateDiscount method
        // is never mistaken for a copy.
        var copies = StoredActions().Where(a => a is UserAction && a.Name == name.Trim()).ToList();
        if (error != null)
        {
            Assert.Equal(error, editor.Find(".save-error-container span").TextContent);
            Assert.Empty(copies);
        }
        else
        {
            var copy = Assert.Single(copies);
            Assert.NotEqual(greet.ActionId, copy.ActionId);
            Assert.EndsWith($"/grapheditor/sample/{copy.ActionId}", GetService<NavigationManager>().Uri);
        }
    }

    /// <summary>
    /// Puts a step that calls a method id missing from the solution at the head of GreetCustomer.
    /// When the action is published, Save opens the validation dialog, whose own Save is disabled,
    /// and the step is not written. When it is unpublished, Save writes the step with no dialog.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Save_of_a_published_action_with_errors_opens_the_validation_popup_instead(bool published)
    {
        var greet = (UserAction)Stored("GreetCustomer");
        greet.Published = published;
        // The new caller takes the old first step as its next action, so the rest of the flow
        // stays attached behind it.
        greet.Action = new MethodCallerAction { Name = "CallGone", MethodId = "gone", MethodName = "Gone", Action = greet.Action };
        var editor = OpenEditor(greet);

        Click(editor, "Save");

        Assert.Equal(published, editor.FindAll(".validation_dialog").Count == 1);
        Assert.Equal(!published, DataFile.Contains("CallGone"));
        if (published)
        {
            Assert.Contains("calls the method Gone, which the solution does not have.", editor.Find(".validation_dialog").TextContent);
            Assert.True(editor.FindAll(".validation_dialog button").First(b => b.TextContent == "Save").HasAttribute("disabled"));
        }
    }

    /// <summary>
    /// Cancel with no return URL goes to the solution's action list. Save and Return with a return
    /// URL goes to that URL, query string included.
    /// </summary>
    [Theory]
    [InlineData("Cancel", null, "http://localhost/editor/sample/actions")]
    [InlineData("Save and Return", "/editor/sample/actions?group=Customers", "http://localhost/editor/sample/actions?group=Customers")]
    public void Cancel_and_save_and_return_go_back_to_the_return_url_or_the_list(string button, string returnUrl, string expected)
    {
        var editor = OpenEditor(Stored("CalculateDiscount"), returnUrl);

        Click(editor, button);

        Assert.Equal(expected, GetService<NavigationManager>().Uri);
    }
}
