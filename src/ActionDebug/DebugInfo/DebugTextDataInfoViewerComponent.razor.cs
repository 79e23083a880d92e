/*
 * Code-behind with a text parameter and a private boolean flag, neither of which any method
 * declared here reads or changes.
 */
using Microsoft.AspNetCore.Components;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo;

public partial class DebugTextDataInfoViewerComponent : PelvevanSolutionComponentBase
{
    private bool showDialog;

    [Parameter]
    public string TextData { get; set; }
}
