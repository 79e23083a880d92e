/*
 * Opens each entity and data action kind in ActionEditPopupComponent and drives the settings
 * editor that the popup picks for it, as a user would, by changing selects, switches, inputs and
 * uploads. Each test then reads the result back from the action object, which the editors change
 * directly, or from the rendered markup. OpenPopup supplies the editor state the popup expects,
 * and Select and OptionValue find a dropdown by one of its option texts.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// Entity and data family: each kind's settings editor as the edit popup
/// (ActionEditPopupComponent) picks it, changed like a user would, with the result read back from
/// the action.
/// </summary>
public class EntityDataEditorTests : EditorTestBase
{
    private IRenderedComponent<ActionEditPopupComponent> OpenPopup(IAction action, IAction main = null)
    {
        // The editor state is built over the main action, or over the action itself when none is
        // given. The convertor test passes a method so that the popup can see that method's
        // incoming variables.
        var state = new NodeGraphEditState(main ?? action, JSInterop.JSRuntime);
        var popup = RenderInSolution<ActionEditPopupComponent>(p => p
            .AddCascadingValue("NodeGraphEditorState", state)
            .Add(c => c.Action, action));
        // The popup shows only its edit button at first; clicking it opens the settings editor.
        popup.Find(".edit-button button").Click();
        return popup;
    }

    /// <summary>
    /// Returns the first select that offers the option, whatever its label. A later select with the
    /// same option is never reached.
    /// </summary>
    private static IElement Select(IRenderedComponent<ActionEditPopupComponent> popup, string optionText)
        => popup.FindAll("select").First(s => s.QuerySelectorAll("option").Any(o => o.TextContent.Trim() == optionText));

    /// <summary>The index value the stand-in dropdown list gives an item.</summary>
    private static string OptionValue(IElement select, string optionText)
        => select.QuerySelectorAll("option").First(o => o.TextContent.Trim() == optionText).GetAttribute("value");

    [Fact]
    public void Entity_editor_picks_a_controller_and_sets_its_switches()
    {
        var action = new UpdateEntityAction();
        var popup = OpenPopup(action);
        // Update Parameters appear only once a controller is picked.
        Assert.DoesNotContain("Update Parameters", popup.Markup);

        // This select takes the option text as its value, unlike the lists that are changed
        // through OptionValue.
        Select(popup, "Customers").Change("Customers");
        popup.FindAll("input[role=switch]")[1].Change(true);

        Assert.True(action.SuppressError);
        // TargetName names the controller, and the entity edit service resolves it to the Customer
        // entity.
        Assert.Equal("Customer", GetService<IBusinessEntityEditService>().Get(Solution, action.TargetName).Name);
        Assert.Contains("Update Parameters", popup.Markup);
        Assert.Equal("Customers", Select(popup, "Customers").GetAttribute("value"));
    }

    [Fact]
    public void Create_adds_the_required_properties_once_and_keeps_them_on_reopen()
    {
        var action = new CreateEntityAction();
        var popup = OpenPopup(action);
        Select(popup, "Customers").Change("Customers");
        // The last text input holds the value of Name, the second required property.
        popup.FindAll("input[type=text]").Last().Change("Ann");

        Assert.Equal(new[] { "Id", "Name" }, action.CreateParameters.Parameters.Select(p => p.Name));
        Assert.Equal("Ann", action.CreateParameters.Parameters[1].Value);
        Assert.Single(popup.FindAll(".card-header button:has(.fa-plus)")); // Email and City can still be added

        // Opening the editor again must not add the required properties a second time.
        var reopened = OpenPopup(action);
        Assert.Contains("Not Requierd", reopened.Markup);
        Assert.Equal(2, action.CreateParameters.Parameters.Count);
    }

    [Fact]
    public void Where_constraint_without_a_field_says_it_cannot_be_empty_until_one_is_picked()
    {
        var action = new GetEntityListAction();
        var popup = OpenPopup(action);
        Select(popup, "Customers").Change("Customers");
        popup.Find("button[title='Add condition']").Click();

        // Submitting the form that holds the constraint list runs its validation.
        popup.Find(".constraints-list").Closest("form").Submit();
        Assert.Contains("Field cannot be empty!", popup.Markup);

        Select(popup, "Email").Change("Email");
        Assert.Equal("Email", action.WhereConstraints.Constraint.Single().PropertyName);
        Assert.DoesNotContain("Field cannot be empty!", popup.Markup);
    }

    [Fact]
    public void Lookup_editor_picks_the_lookup_and_offers_its_columns_for_the_where_condition()
    {
        var action = new GetLookupAction();
        var popup = OpenPopup(action);
        // Both number inputs start at 0 on a new lookup action.
        Assert.Equal(new[] { "0", "0" }, popup.FindAll("input[type=number]").Select(i => i.GetAttribute("value")));
        var lookups = Select(popup, "Cities");
        // The lookup list is changed with the option's index value, not its text.
        lookups.Change(OptionValue(lookups, "Cities"));

        Assert.Equal("Cities", action.TargetName);
        Assert.Contains("Where condition", popup.Markup);
        popup.Find("button[title='Add condition']").Click();
        var columns = Select(popup, "Country");
        columns.Change("Country");
        Assert.Equal("Country", action.Constraints.Constraint.Single().PropertyName);
    }

    [Fact]
    public void Export_editor_names_each_row_of_an_html_template_by_its_placeholder()
    {
        var popup = OpenPopup(new ExportAction());
        var folders = Select(popup, "Reports");
        folders.Change(OptionValue(folders, "Reports"));
        var files = Select(popup, "CustomerCard.html");
        files.Change(OptionValue(files, "CustomerCard.html"));

        // One row per placeholder of CustomerCard.html, in this order; each row's first option
        // names its placeholder.
        Assert.Equal(new[] { "CustomerName", "Greeting", "Discount" },
            popup.FindAll(".parameter-table select").Select(s => s.QuerySelector("option").TextContent));
    }

    [Fact]
    public void Save_editor_keeps_overwrite_and_increment_exclusive()
    {
        var action = new SaveFileAction();
        var popup = OpenPopup(action);
        popup.FindAll("input[role=switch]")[0].Change(true);
        // After overwrite, switching on increment turns overwrite off again, so at most one of the
        // two stays set.
        popup.FindAll("input[role=switch]")[1].Change(true);

        Assert.True(action.CanIncrementIfExist);
        Assert.False(action.CanOverwrite);
    }

    [Fact]
    public void Data_parser_editor_writes_the_picked_input_type_into_the_action()
    {
        var action = new DataParserAction();
        var popup = OpenPopup(action);
        var inputTypes = Select(popup, "Regex");
        // Regex is set by its index value, and the editor writes the matching enum member into
        // InputType.
        inputTypes.Change(OptionValue(inputTypes, "Regex"));
        Assert.Equal(DataParserInputTypes.Regex, action.InputType);
    }

    [Fact]
    public void Delete_list_editor_keeps_stored_constraints_on_open_and_clears_them_on_a_controller_switch()
    {
        // The action starts with a stored Email constraint, to show that opening the editor leaves
        // it in place.
        var action = new DeleteEntityListAction { TargetName = "Customers", WhereConstraints = new ConstraintsEditModel() };
        action.WhereConstraints.Constraint.Add(new ConstraintEditModel { PropertyName = "Email" });
        var popup = OpenPopup(action);
        Assert.Equal("Email", action.WhereConstraints.Constraint.Single().PropertyName);

        // Switching the controller empties the constraint list.
        Select(popup, "Orders").Change("Orders");
        Assert.Empty(action.WhereConstraints.Constraint);
    }

    [Fact]
    public void Convertor_image_output_takes_the_file_type_of_its_input_again()
    {
        var action = new ConvertorAction { VariableId = "data", FileType = "json" };
        var method = new MethodAction { Name = "Convert", Action = action };
        // The input variable carries the json file type that the image output must take back.
        method.RequiredIncomingVariablesMeta.Add(new ActionVariableMeta { ID = "data", Name = "Data", FileType = "json" });
        var popup = OpenPopup(action, method);
        // Compress and Image are in the same select. Switching to Compress and then to Image must
        // give the action the input's file type again.
        Select(popup, "Compress").Change(OptionValue(Select(popup, "Compress"), "Compress"));
        Select(popup, "Compress").Change(OptionValue(Select(popup, "Compress"), "Image"));
        Assert.Equal("json", action.FileType);
    }

    [Fact]
    public void Convertor_image_preview_stays_empty_when_the_uploaded_image_is_too_large()
    {
        var popup = OpenPopup(new ConvertorAction { OutputType = ConvertorOutputType.Image, FileName = "photo.png" });
        // Uploads 600,000 bytes named big.png; at this size the preview stays on its placeholder
        // text.
        popup.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[600_000], "big.png"));
        Assert.Contains("Please select image to show preview", popup.Markup);
    }
}
