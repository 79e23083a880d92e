/*
 * Covers reading template folders, file lists and template parameters through
 * IActionTemplateService, and the export action editor built on that service. The editor tests
 * choose a folder and then a file in the editor's two select elements. They then check the folder,
 * template name and parameter names written onto the ExportAction, and what the editor shows. The
 * service tests write extra template files into the test's data copy and check which parameter
 * names each kind of file yields.
 */
using Pelvevan.Application;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Pelvevan.Blazor.Editor.Components.Actions.ExportActions;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// The template folders (app/Data/xml/Templates) read through IActionTemplateService. The export
/// editor reads the application path from the process-wide PelvevanApplication that every test
/// context sets to its own data copy, so these tests run outside the parallel ones.
/// </summary>
[Collection(nameof(TemplateServiceTests))]
public class TemplateServiceTests : EditorTestBase
{
    /// <summary>
    /// Root handed to the service. Templates live under its Templates subfolder, one folder per
    /// group.
    /// </summary>
    private string XmlPath => Path.Combine(DataFolder, "xml");

    [Fact]
    public void Export_editor_lists_folders_and_files_and_binds_the_picked_templates_parameters()
    {
        var export = new ExportAction { Name = "ExportCard" };
        var editor = RenderInSolution<ExportActionEditComponent>(p => p.Add(c => c.ExportAction, export));

        // Dropdown 0 lists folders and dropdown 1 lists files, so the folder is picked first.
        Pick(editor, 0, "Reports");
        Pick(editor, 1, "CustomerCard.html");

        Assert.Equal("Reports", export.FolderName);
        // The parameters are kept in the order the template gives them.
        Assert.Equal(new[] { "CustomerName", "Greeting", "Discount" }, export.TemplateParameters.Parameters.Select(p => p.Name));
        Assert.Contains("CustomerCard.html template", editor.Markup);
        // Three parameter tables are expected for the three parameter names.
        Assert.Equal(3, editor.FindAll("table.parameter-table").Count);

        // Picking another file replaces the parameter list rather than adding to it, and the
        // editor then offers to refresh the parameters.
        Pick(editor, 1, "CustomerSummary.xslt");

        Assert.Equal(new[] { "Title", "Discount" }, export.TemplateParameters.Parameters.Select(p => p.Name));
        Assert.Contains("Refresh template parameters", editor.Markup);
    }

    [Fact]
    public void Export_editor_shows_why_an_xslt_template_cannot_be_read_and_keeps_the_old_one()
    {
        // A file with the .xslt extension but plain HTML content, so reading it as a stylesheet
        // fails.
        File.WriteAllText(Path.Combine(XmlPath, "Templates", "Reports", "Broken.xslt"), "<html><body/></html>");
        var export = new ExportAction { Name = "ExportCard" };
        var editor = RenderInSolution<ExportActionEditComponent>(p => p.Add(c => c.ExportAction, export));
        Pick(editor, 0, "Reports");
        Pick(editor, 1, "CustomerCard.html");

        Pick(editor, 1, "Broken.xslt");

        // After the failed pick, the earlier template stays selected and the reason shows in a
        // danger alert.
        Assert.Equal("CustomerCard.html", export.TemplateName);
        Assert.Contains("not an XSLT stylesheet", editor.Find(".alert-danger").TextContent);
    }

    /// <summary>
    /// The expected lists keep first-seen order. In the Razor view, quoted ViewBag and ViewData
    /// indexers count and the repeated Title is listed once, while member access such as
    /// ViewBag.Ignored is not read. The .txt file yields nothing even though it has dollar markers.
    /// </summary>
    [Theory]
    [InlineData("Reports", "CustomerSummary.xslt", new[] { "Title", "Discount" })]
    [InlineData("Letters", "WelcomeLetter.docx", new[] { "CustomerName", "Discount", "ValidUntil" })]
    [InlineData("Reports", "CustomerData.json", new[] { "CustomerName", "Discount" })]
    [InlineData("Views", "Card.cshtml", new[] { "Title", "Total" })]
    [InlineData("Views", "Notes.txt", new string[0])]
    public void Template_parameters_are_read_by_the_files_kind(string folder, string file, string[] expected)
    {
        Directory.CreateDirectory(Path.Combine(XmlPath, "Templates", "Views"));
        File.WriteAllText(Path.Combine(XmlPath, "Templates", "Views", "Card.cshtml"),
            "<h1>@ViewBag[\"Title\"]</h1><p>@ViewData[\"Total\"] @ViewBag[\"Title\"] @ViewBag.Ignored</p>");
        File.WriteAllText(Path.Combine(XmlPath, "Templates", "Views", "Notes.txt"), "$$NotRead$$");

        var parameters = GetService<IActionTemplateService>().GetTemplateParameters(XmlPath, folder, file);

        Assert.Equal(expected, parameters);
    }

    [Fact]
    public void Folders_and_files_are_listed_and_a_missing_folder_is_created_empty()
    {
        var service = GetService<IActionTemplateService>();

        // Order sorts the names, so the check does not depend on the file system's listing order.
        Assert.Equal(new[] { "Emails", "Letters", "Reports" }, service.GetDirectories(XmlPath).Order());
        Assert.Equal(new[] { "CustomerCard.html", "CustomerData.json", "CustomerSummary.xslt" }, service.GetAllFilesName(XmlPath, "Reports").Order());
        // Asking for the files of a folder that does not exist returns an empty list and creates
        // that folder under Templates.
        Assert.Empty(service.GetAllFilesName(XmlPath, "Invoices"));
        Assert.True(Directory.Exists(Path.Combine(XmlPath, "Templates", "Invoices")));
    }

    /// <summary>Picks an item by its text in the n-th dropdown, as a user would.</summary>
    private static void Pick(IRenderedComponent<ExportActionEditComponent> editor, int dropdown, string text)
    {
        // The option is found by its visible text, and the select is changed to that option's
        // value attribute, which is what the editor binds.
        var select = editor.FindAll("select")[dropdown];
        var option = select.QuerySelectorAll("option").Single(o => o.TextContent == text);
        select.Change(option.GetAttribute("value"));
    }
}

/// <summary>
/// The collection that TemplateServiceTests joins by name, with parallel runs turned off. The class
/// itself needs no members.
/// </summary>
[CollectionDefinition(nameof(TemplateServiceTests), DisableParallelization = true)]
public class TemplateServiceTestsCollection
{
}
