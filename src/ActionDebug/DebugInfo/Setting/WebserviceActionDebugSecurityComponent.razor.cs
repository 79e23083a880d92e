/*
 * Renders the debug view of a web service action as a column of flex rows. These show the method
 * and request content type, the navigation, a block of header parameters and, for methods other
 * than GET and DELETE, body parameters, then the response content type, and finally the timeout
 * and retry count. AddItem draws each name/value cell inside its own render region.
 * ConvertTimeSpan turns the timeout in seconds into a minutes:seconds string for display.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class WebserviceActionDebugSecurityComponent : PelvevanSolutionComponentBase
{
    #region Methods

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row-flex");
        AddItem(builder, 2, "Method", WebServiceAction.Method);
        AddItem(builder, 3, "Request Type", WebServiceAction.RequestContentType);
        builder.CloseElement();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row-flex");
        AddItem(builder, 6, "Navigation", WebServiceAction.Navigation);
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "variable mt-3");
        builder.AddMarkupContent(9, "<div class=\"variable-name\">Header</div>");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "variable-content");
        // Each header parameter gets its own viewer. The Header caption is written even when the
        // list is empty.
        foreach (var header in WebServiceAction.HeaderParameters.Parameters)
        {
            builder.OpenComponent<DebugPelvevanParameterViewerComponent>(12);
            builder.AddComponentParameter(13, "Parameter", header);
            builder.CloseComponent();
        }
        builder.CloseElement();

        // The body block is left out for GET and DELETE, so for those methods the variable div
        // holds only the headers.
        if (WebServiceAction.Method != WebServiceMethods.GET && WebServiceAction.Method != WebServiceMethods.DELETE)
        {
            builder.AddMarkupContent(14, "<div class=\"variable-name\">Body</div>");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "variable-content");
            foreach (var body in WebServiceAction.Body.Parameters)
            {
                builder.OpenComponent<DebugPelvevanParameterViewerComponent>(17);
                builder.AddComponentParameter(18, "Parameter", body);
                // Each body viewer receives the fixed ParameterName Body rather than a
                // per-parameter label.
                builder.AddComponentParameter(19, "ParameterName", "Body");
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "row-flex");
        AddItem(builder, 22, "Response Content Type", WebServiceAction.ResponseContentType);
        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "row-flex");
        AddItem(builder, 25, "Timeout Delay", ConvertTimeSpan());
        AddItem(builder, 26, "Number Of Tries", WebServiceAction.NumberOfRetryOnFail);
        builder.CloseElement();
    }

    /// <summary>
    /// Takes value as object, so the method, content types, formatted timeout and retry count can
    /// all share one helper. AddContent renders the value as text. The region lets the inner
    /// sequence numbers 0 to 7 be reused on every call.
    /// </summary>
    private static void AddItem(RenderTreeBuilder builder, int sequence, string name, object value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "item");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "name");
        builder.AddContent(4, name);
        builder.CloseElement();
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "value");
        builder.AddContent(7, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private string ConvertTimeSpan()
    {
        // TimeoutDelay is read as a count of seconds, so 90 becomes a span of 1 minute 30 seconds
        // and is shown as 01:30.
        TimeSpan time = TimeSpan.FromSeconds(WebServiceAction.TimeoutDelay);

        // The mm specifier shows only the minutes component, so a delay of 3700 seconds displays
        // as 01:40.
        return time.ToString(@"mm\:ss");
    }

    #endregion

    #region Properties

    [Microsoft.AspNetCore.Components.Parameter]
    public Pelvevan.Models.Actions.WebServiceAction WebServiceAction { get; set; }

    #endregion
}
