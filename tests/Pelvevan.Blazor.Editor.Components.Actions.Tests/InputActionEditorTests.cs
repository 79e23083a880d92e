/*
 * Exercises the Input action's editor by driving the rendered edit popup and then checking the
 * InputAction object it edits. Most tests open the popup with OpenPopup, click "Add Input
 * Parameter", fill the new-parameter form under .new-input-action and press its Save button
 * through SaveParameter. Assertions then read the saved InputActionParameter list directly, with
 * the rendered table checked where relevant. Pick selects options by their visible label and sends
 * that option's value attribute, so the tests depend on labels rather than stored enum values.
 */
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Models.Actions;
using Pelvevan.Services;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// Input: the Input step's editor in the edit popup, its parameter dialog and settings.
/// </summary>
public class InputActionEditorTests : EditorTestBase
{
    /// <summary>
    /// The cascading NodeGraphEditorState is built on the solution's "GreetCustomer" action
    /// whatever input is passed. The action under test is not placed in that graph. Clicking the
    /// edit button opens the editor body before the popup is returned.
    /// </summary>
    private IRenderedComponent<ActionEditPopupComponent> OpenPopup(InputAction input)
    {
        var main = GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions.First(a => a.Name == "GreetCustomer");
        var state = new NodeGraphEditState(main, JSInterop.JSRuntime);
        var popup = RenderInSolution<ActionEditPopupComponent>(p => p
            .AddCascadingValue("NodeGraphEditorState", state)
            .Add(c => c.Action, input));
        popup.Find(".edit-button button").Click();
        return popup;
    }

    /// <summary>
    /// Options are matched by trimmed text and First throws when none matches, so a renamed label
    /// fails the test at this point.
    /// </summary>
    private static void Pick(IElement select, string text)
    {
        var options = select.QuerySelectorAll("option").ToList();
        select.Change(options.First(o => o.TextContent.Trim() == text).GetAttribute("value"));
    }

    private static void PickType(IRenderedComponent<ActionEditPopupComponent> popup, string type) =>
        Pick(popup.Find(".new-input-action select.e-dropdownlist"), type);

    /// <summary>
    /// The button text is compared exactly, without trimming, and only small buttons inside dialog
    /// content are searched.
    /// </summary>
    private static void SaveParameter(IRenderedComponent<ActionEditPopupComponent> popup) =>
        popup.FindAll(".e-dlg-content button.btn-sm").First(b => b.TextContent == "Save").Click();

    [Fact]
    public void Adds_an_input_parameter_through_the_dialog()
    {
        var input = new InputAction { Name = "AskAge" };
        var popup = OpenPopup(input);

        popup.FindAll("button").First(b => b.TextContent.Contains("Add Input Parameter")).Click();
        popup.Find(".new-input-action input.e-textbox").Change("Age");
        PickType(popup, "Integer");
        // Setting the switch to true is what makes IsRequired true in the assertion below.
        popup.Find(".new-input-action input[role=switch]").Change(true);
        SaveParameter(popup);

        var parameter = Assert.Single(input.InputParameters);
        Assert.Equal("Age", parameter.Name);
        Assert.Equal(InputActionTypes.Integer, parameter.InputType);
        Assert.IsType<InputNumericSettings>(parameter.InputSettings);
        Assert.True(parameter.IsRequired);
        Assert.Equal("", parameter.StringValue);
        // After a successful save the new-parameter form is closed, so no .new-input-action
        // element remains.
        Assert.Empty(popup.FindAll(".new-input-action"));
        Assert.Contains("Age", popup.Find("table.table-striped tbody").TextContent);
    }

    [Theory]
    [InlineData("Text", typeof(InputTextSettings), "Max Length")]
    [InlineData("Integer", typeof(InputNumericSettings), "Dynamic Min")]
    [InlineData("DropDown", typeof(SourceBaseSettings), "Source Type")]
    [InlineData("FileUpload", typeof(FileUploadInputSettings), "File Size")]
    [InlineData("Date", typeof(DateInputSettings), "Is Range")]
    public void The_input_type_picks_its_settings_and_the_preview_shows_the_input(string type, Type settings, string settingsLabel)
    {
        var input = new InputAction { Name = "Ask" };
        var popup = OpenPopup(input);

        popup.FindAll("button").First(b => b.TextContent.Contains("Add Input Parameter")).Click();
        popup.Find(".new-input-action input.e-textbox").Change("Field");
        // Every case picks Integer first and then the target type, so settings are chosen after an
        // earlier type has already been picked. For the "Integer" row the second pick selects the
        // same entry again.
        PickType(popup, "Integer");
        PickType(popup, type);
        Assert.Contains(settingsLabel, popup.Find(".new-input-action").TextContent);
        SaveParameter(popup);

        Assert.IsType(settings, Assert.Single(input.InputParameters).InputSettings);
        popup.FindAll("button").First(b => b.TextContent.Trim() == "Preview").Click();
        // Last is used because the edit popup's own body also carries .e-dlg-content, and the
        // preview's dialog is the one rendered last.
        Assert.NotEmpty(popup.FindAll(".e-dlg-content").Last().Children);
    }

    [Fact]
    public void Custom_options_are_checked_and_kept_when_the_type_is_changed_back()
    {
        var input = new InputAction { Name = "AskColour" };
        var popup = OpenPopup(input);
        popup.FindAll("button").First(b => b.TextContent.Contains("Add Input Parameter")).Click();
        popup.Find(".new-input-action input.e-textbox").Change("Colour");
        PickType(popup, "DropDown");

        // Two clicks give two option rows, and each row has an id input and a text input. Indexes
        // 0 and 1 belong to the first row and 2 and 3 to the second.
        for (var i = 0; i < 2; i++)
        {
            popup.Find(".new-input-action button:has(.fa-plus)").Click();
        }
        var cells = popup.FindAll(".new-input-action .col-4 input");
        cells[0].Change("r");
        cells[1].Change("Red");
        // The inputs are looked up again rather than read from cells, so the event reaches the
        // element rendered after the earlier changes.
        popup.FindAll(".new-input-action .col-4 input")[2].Change("r");
        popup.FindAll(".new-input-action .col-4 input")[3].Change("Rose");
        SaveParameter(popup);
        // Both rows use the id "r", so the save is refused, an error is shown and no parameter is
        // added.
        Assert.Contains("There is duplicated Id", popup.Markup);
        Assert.Empty(input.InputParameters);

        popup.FindAll(".new-input-action .col-4 input")[2].Change("g");
        popup.FindAll(".new-input-action .col-4 input")[3].Change("Green");
        popup.Find(".new-input-action button:has(.fa-lock)").Click();
        // The type passes through Text on its way to Tags. The final assertion shows that the
        // options entered under DropDown survive this detour.
        PickType(popup, "Text");
        PickType(popup, "Tags");
        Assert.Contains("Source Type", popup.Find(".new-input-action").TextContent);
        SaveParameter(popup);

        var settings = Assert.IsType<SourceBaseSettings>(Assert.Single(input.InputParameters).InputSettings);
        Assert.Equal(new Dictionary<string, string> { ["r"] = "Red", ["g"] = "Green" }, settings.OptionsList);
    }

    [Fact]
    public void Custom_options_typed_key_by_key_are_kept()
    {
        var input = new InputAction { Name = "AskColour" };
        var popup = OpenPopup(input);
        popup.FindAll("button").First(b => b.TextContent.Contains("Add Input Parameter")).Click();
        popup.Find(".new-input-action input.e-textbox").Change("Colour");
        PickType(popup, "DropDown");
        popup.Find(".new-input-action button:has(.fa-plus)").Click();
        popup.Find(".new-input-action button:has(.fa-plus)").Click();

        string[] typed = { "r", "Red", "g", "Green" };
        for (var i = 0; i < typed.Length; i++)
        {
            // Each cell receives a KeyDown for its text before the Change, in the order id, text,
            // id, text.
            popup.FindAll(".new-input-action .col-4 input")[i].KeyDown(new KeyboardEventArgs { Key = typed[i] });
            popup.FindAll(".new-input-action .col-4 input")[i].Change(typed[i]);
        }
        SaveParameter(popup);

        var settings = Assert.IsType<SourceBaseSettings>(Assert.Single(input.InputParameters).InputSettings);
        Assert.Equal(new Dictionary<string, string> { ["r"] = "Red", ["g"] = "Green" }, settings.OptionsList);
    }

    [Fact]
    public void A_new_drag_after_a_row_is_deleted_shows_the_drop_zones()
    {
        var input = new InputAction { Name = "Ask" };
        input.InputParameters.AddRange(new[] { "A", "B", "C" }.Select(n => new InputActionParameter { Name = n }));
        // The dialog provider is rendered so the delete confirmation has a host. Its OK button is
        // then clicked.
        var dialogs = Render<SfDialogProvider>();
        var popup = OpenPopup(input);
        // The row is found again on every call by its first cell's text, so each lookup reflects
        // the current table.
        IElement Row(string name) => popup.FindAll("table.table-striped tbody tr").First(r => r.Children[0].TextContent == name);

        Row("A").DragStart();
        Row("C").DragOver();
        Row("C").DragEnd();
        Row("B").QuerySelector("button:has(.fa-trash)").Click();
        // WaitForAssertion retries until the confirmation dialog has rendered with exactly one OK
        // button.
        dialogs.WaitForAssertion(() => dialogs.FindAll(".e-dialog button").Single(b => b.TextContent.Trim() == "OK").Click());
        popup.WaitForAssertion(() => Assert.Equal(2, popup.FindAll("table.table-striped tbody tr").Count));
        Row("A").DragStart();

        // A drag started after the deletion should mark exactly one row as a drop zone.
        Assert.Single(popup.FindAll("tr.drop-zone"));
    }
}
