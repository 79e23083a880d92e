/*
 * Renders, with a hand-written RenderTreeBuilder instead of Razor markup, the editor for a
 * convertor action's PDF settings. OnParametersSet first creates any missing settings objects so
 * that every input below has an instance to bind to. BuildRenderTree then draws one card with a
 * margin diagram, page size and orientation drop-downs and option switches, followed by three
 * parameter cards for password, header and footer. Every input writes straight into
 * ConvertorAction.PdfSettings through its change callback, so edits land on the object the parent
 * passed in. The private helpers each wrap their output in a region so they can be called with a
 * single outer sequence number.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Newtonsoft.Json;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Blazor.Editor.Components.General.UiEditor;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Models.Template;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Pelvevan.Blazor.Editor.Components.Actions.ConvertorActions;

public class ConvertorActionPdfSettingsComponent : PelvevanSolutionComponentBase
{
    /// <summary>
    /// Gets or sets the convertor action, which includes the PDF settings
    /// </summary>
    [Parameter]
    public ConvertorAction ConvertorAction { get; set; }

    /// <summary>
    /// Used only to fetch the suggestion variables that RenderParameterCard cascades to each
    /// parameter row.
    /// </summary>
    [Inject]
    private IActionEditService actionEditService { get; set; }

    /// <summary>
    /// Refilled from the ConvertorOrientation member names on every parameter set and used as the
    /// orientation drop-down's data source.
    /// </summary>
    List<string> oriantationType;

    // Page size
    private List<string> pageSize = new List<string>() { "A1", "A2", "A3", "A4", "A5", "Legal", "Ledger", "Tabloid", "Executive" };


    //Initialize Sizings
    Sizing Top = new Sizing();
    Sizing Bottom = new Sizing();
    Sizing Right = new Sizing();
    Sizing Left = new Sizing();

    /// <summary>
    /// Executes after any parameters are reset on the component
    /// </summary>
    protected override void OnParametersSet()
    {
        // Must run before the lines below, which dereference PdfSettings; an existing settings
        // object is kept as is.
        ConvertorAction.PdfSettings ??= new();
        oriantationType = Enum.GetNames(typeof(ConvertorOrientation)).ToList();
        // Each margin and parameter object is created only when null, so saved values survive and
        // the child inputs never receive null.
        ConvertorAction.PdfSettings.MarginTop ??= new();
        ConvertorAction.PdfSettings.MarginLeft ??= new();
        ConvertorAction.PdfSettings.MarginRight ??= new();
        ConvertorAction.PdfSettings.MarginBotton ??= new();
        ConvertorAction.PdfSettings.Password ??= new();
        ConvertorAction.PdfSettings.HtmlFooter ??= new();
        ConvertorAction.PdfSettings.HtmlHeader ??= new();
    }

    /// <summary>
    /// Renders the PDF settings card, followed by the password, header and footer cards
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returns without rendering anything when there are no settings to show.
        if (ConvertorAction.PdfSettings == null)
        {
            return;
        }

        // Sequence numbers are fixed literals because Blazor's diffing matches output by them;
        // keep them constant and increasing when inserting elements rather than computing them.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "edit-card");
        builder.AddMarkupContent(2, "<div class=\"card-header\"><label>Pdf Settings</label></div>");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-element");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex w-100");

        // Margins
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "w-50 m-2");
        builder.AddMarkupContent(9, "<div><strong>Margins</strong></div>");
        builder.OpenElement(10, "div");
        // Fixed 300 by 230 pixel box laid out as a page: Top above, a middle row with Left, page
        // and Right, then Bottom.
        builder.AddAttribute(11, "class", "pdf-margins d-flex flex-column justify-content-center align-items-center mt-2");
        builder.AddAttribute(12, "style", "width:300px;height:230px;");
        // Each helper call consumes one outer sequence number and numbers its own content inside a
        // region.
        RenderMarginBox(builder, 13, "top d-flex justify-content-center flex-column", "Top", ConvertorAction.PdfSettings.MarginTop);
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "middle d-flex align-items-center w-100 h-100");
        RenderMarginBox(builder, 16, "d-flex flex-column", "Left", ConvertorAction.PdfSettings.MarginLeft);
        // Beige block standing for the page body between the Left and Right margin inputs.
        builder.AddMarkupContent(17, "<div class=\"d-flex justify-content-center align-items-center\" style=\"width:100%;height:100%;background-color:beige\"></div>");
        RenderMarginBox(builder, 18, "d-flex flex-column", "Right", ConvertorAction.PdfSettings.MarginRight);
        builder.CloseElement();
        RenderMarginBox(builder, 19, "bottom d-flex flex-column justify-content-center", "Bottom", ConvertorAction.PdfSettings.MarginBotton);
        builder.CloseElement();
        builder.CloseElement();

        // Page options
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "w-50 m-2");
        builder.AddAttribute(22, "style", "margin-top: 2rem !important");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "id", "convertor");
        builder.OpenElement(25, "table");
        builder.AddAttribute(26, "class", "table table-sm w-100");

        builder.OpenElement(27, "tr");
        builder.AddMarkupContent(28, "<td width=\"30%\" style=\"vertical-align:middle\">Page Size</td>");
        builder.OpenElement(29, "td");
        builder.AddAttribute(30, "width", "70%");
        builder.AddAttribute(31, "style", "vertical-align:middle");
        // Value, ValueChanged and ValueExpression together give the same two-way binding that
        // @bind-Value would generate; the selected string is stored as PageSize.
        builder.OpenComponent<SfDropDownList<string, string>>(32);
        builder.AddComponentParameter(33, "DataSource", (IEnumerable<string>)pageSize);
        builder.AddComponentParameter(34, "Value", ConvertorAction.PdfSettings.PageSize);
        // Creating the callback with this as receiver makes this component re-render after the
        // value is written.
        builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ConvertorAction.PdfSettings.PageSize = value));
        builder.AddComponentParameter(36, "ValueExpression", (Expression<Func<string>>)(() => ConvertorAction.PdfSettings.PageSize));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(37, "tr");
        builder.AddMarkupContent(38, "<td width=\"30%\" style=\"vertical-align:middle\">Pdf Oriantation</td>");
        builder.OpenElement(39, "td");
        builder.AddAttribute(40, "width", "70%");
        builder.AddAttribute(41, "style", "vertical-align:middle");
        // Items come from the enum names in oriantationType, while Value and ValueChanged use the
        // ConvertorOrientation type itself.
        builder.OpenComponent<SfDropDownList<ConvertorOrientation, string>>(42);
        builder.AddComponentParameter(43, "Width", "100%");
        builder.AddComponentParameter(44, "DataSource", (IEnumerable<string>)oriantationType);
        builder.AddComponentParameter(45, "Value", ConvertorAction.PdfSettings.Oriantation);
        builder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<ConvertorOrientation>(this, value => ConvertorAction.PdfSettings.Oriantation = value));
        builder.AddComponentParameter(47, "ValueExpression", (Expression<Func<ConvertorOrientation>>)(() => ConvertorAction.PdfSettings.Oriantation));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(48, "tr");
        // Two switches share this row; each helper call emits its own half-width cell.
        RenderSwitchCell(builder, 49, "Enable Javascript", ConvertorAction.PdfSettings.EnableJavascript,
            value => ConvertorAction.PdfSettings.EnableJavascript = value,
            () => ConvertorAction.PdfSettings.EnableJavascript);
        RenderSwitchCell(builder, 50, "Render Offline", ConvertorAction.PdfSettings.RenderOffline,
            value => ConvertorAction.PdfSettings.RenderOffline = value,
            () => ConvertorAction.PdfSettings.RenderOffline);
        builder.CloseElement();

        builder.OpenElement(51, "tr");
        RenderSwitchCell(builder, 52, "Enable Hyperlink", ConvertorAction.PdfSettings.EnableHyperLink,
            value => ConvertorAction.PdfSettings.EnableHyperLink = value,
            () => ConvertorAction.PdfSettings.EnableHyperLink);
        // Empty half-width cell keeps the two-column layout in a row holding a single switch.
        builder.AddMarkupContent(53, "<td width=\"50%\" style=\"vertical-align:middle\"></td>");
        builder.CloseElement();
        builder.AddMarkupContent(54, "<tr></tr>");

        // These six closes end, in order, the table, the convertor div, the page-options column,
        // the flex row, the card body and the outer card; their count must match the elements
        // still open from above.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Rendered after the main card is fully closed, so the three cards are its siblings; each
        // takes one sequence number.
        RenderParameterCard(builder, 55, "Password", ConvertorAction.PdfSettings.Password);
        RenderParameterCard(builder, 56, "Html Header", ConvertorAction.PdfSettings.HtmlHeader);
        RenderParameterCard(builder, 57, "Html Footer", ConvertorAction.PdfSettings.HtmlFooter);
    }

    /// <summary>
    /// Renders a labelled sizing input for one of the page margins
    /// </summary>
    private void RenderMarginBox(RenderTreeBuilder builder, int sequence, string cssClass, string label, Sizing sizing)
    {
        // The region lets the content below restart its sequence numbers at 0 without clashing
        // with the caller's numbers, whatever sequence it is called with.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddAttribute(2, "style", "width:90px;");
        // The label goes into raw markup without encoding; callers pass fixed text.
        builder.AddMarkupContent(3, $"<div class=\"d-flex justify-content-center \">{label}</div>");
        builder.OpenElement(4, "div");
        builder.OpenComponent<SizingInput>(5);
        // The margin's Sizing object is handed over directly and no change callback is wired here.
        builder.AddComponentParameter(6, "Sizing", sizing);
        builder.AddComponentParameter(7, "SizeTypeFieldWidth", "60px");
        builder.AddComponentParameter(8, "SizeValueFieldWidth", "60px");
        builder.AddComponentParameter(9, "IsSizingRestricted", true);
        builder.AddComponentParameter(10, "JustifyContent", "justify-content-left");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders a table cell holding a labelled switch bound to a PDF option
    /// </summary>
    private void RenderSwitchCell(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression)
    {
        // Same region pattern as RenderMarginBox, so the two switch cells in one row can reuse
        // inner numbers 0 to 12.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "td");
        builder.AddAttribute(1, "width", "50%");
        builder.AddAttribute(2, "style", "vertical-align:middle");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "d-flex");
        builder.AddAttribute(5, "style", "padding:.5rem 0 0 0");
        builder.AddMarkupContent(6, $"<div>{label}</div>");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "ms-3");
        builder.OpenComponent<SfSwitch<bool>>(9);
        builder.AddComponentParameter(10, "Checked", value);
        // setValue is wrapped with this as receiver, so toggling writes the option and re-renders
        // this component.
        builder.AddComponentParameter(11, "CheckedChanged", EventCallback.Factory.Create<bool>(this, setValue));
        // The expression identifies the bound property for the switch, matching the getter passed
        // by the caller.
        builder.AddComponentParameter(12, "CheckedExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders a card with a value-only parameter row and the suggestion variables cascaded to it
    /// </summary>
    private void RenderParameterCard(RenderTreeBuilder builder, int sequence, string title, PelvevanParameter parameter)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "edit-card");
        builder.AddMarkupContent(2, $"<div class=\"card-header\"><label>{title}</label></div>");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-element");
        // Children read this list through a cascading parameter named SuggestionVariables rather
        // than by type alone.
        builder.OpenComponent<CascadingValue<List<MonacoSuggestionModel>>>(5);
        builder.AddComponentParameter(6, "Name", "SuggestionVariables");
        // Called during every render for each card, so three lookups per render, all with the same
        // Solution, ConvertorAction and name list.
        builder.AddComponentParameter(7, "Value", actionEditService.GetSuggestions(Solution, ConvertorAction, new List<string>() { "PdfPassword" }));
        // The child fragment builds with its own builder, so its sequence numbers start again at 0
        // independently of the outer ones.
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(childBuilder =>
        {
            childBuilder.OpenElement(0, "table");
            childBuilder.AddAttribute(1, "class", "table table-sm parameter-table");
            childBuilder.OpenElement(2, "tbody");
            // The row shows only the value editor of the given parameter, without a label and not
            // as a constraint.
            childBuilder.OpenComponent<ParameterRowComponent>(3);
            childBuilder.AddComponentParameter(4, "ValueOnly", true);
            childBuilder.AddComponentParameter(5, "Parameter", parameter);
            childBuilder.AddComponentParameter(6, "ShowLabel", false);
            childBuilder.AddComponentParameter(7, "IsConstraint", false);
            childBuilder.CloseComponent();
            childBuilder.CloseElement();
            childBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
