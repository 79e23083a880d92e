/*
 * Shows the debug settings of a toast action as name/value rows followed by parameter viewers.
 * BuildRenderTree writes the toast style, then the navigation only when it is set, then viewers
 * for the title and message parameters. Both private helpers wrap their output in a render region,
 * so their inner sequence numbers can restart at zero on every call.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

/// <summary>
/// Defines the <see cref="ToastActionDebugSettingComponent" />
/// </summary>
public class ToastActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    #region Methods

    /// <summary>
    /// Renders the toast style, the optional navigation, the title and the message
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        AddRowItem(builder, 0, "Toast style", ToastAction.ToastType.ToString());

        // A null or empty navigation produces no row, while sequence 1 stays reserved for it so
        // the later title and message viewers keep the same sequence numbers either way.
        if (!string.IsNullOrEmpty(ToastAction.Navigation))
        {
            AddRowItem(builder, 1, "Navigation", ToastAction.Navigation);
        }

        AddParameterViewer(builder, 2, ToastAction.Title, "Title");
        AddParameterViewer(builder, 3, ToastAction.Message, "Message");
    }

    /// <summary>
    /// Writes one row-item div with a name cell and a value cell. Each caller passes a different
    /// outer sequence so several rows can sit side by side without clashing.
    /// </summary>
    private static void AddRowItem(RenderTreeBuilder builder, int sequence, string name, string value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row-item");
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

    /// <summary>
    /// Embeds a parameter viewer captioned with parameterName, so the same viewer can show any
    /// single parameter under a label chosen by the caller.
    /// </summary>
    private static void AddParameterViewer(RenderTreeBuilder builder, int sequence, Pelvevan.Models.PelvevanModels.PelvevanParameter parameter, string parameterName)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<DebugPelvevanParameterViewerComponent>(0);
        builder.AddComponentParameter(1, "Parameter", parameter);
        builder.AddComponentParameter(2, "ParameterName", parameterName);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the ToastAction
    /// </summary>
    [Microsoft.AspNetCore.Components.Parameter]
    public Pelvevan.Models.Actions.ToastAction ToastAction { get; set; }

    #endregion
}
