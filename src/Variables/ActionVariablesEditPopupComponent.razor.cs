/*
 * Razor code-behind for a popup that edits an action's variables; the action arrives as a
 * parameter, the debug handler and graph edit state cascade from ancestors, and closing hides the
 * dialog and refreshes pass-on variables.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.Variables;

public partial class ActionVariablesEditPopupComponent
{
    private bool showDialog;

    [CascadingParameter(Name = "ActionDebugHandler")]
    public ActionDebugHandler ActionDebugHandler { get; set; }

    [Parameter] public IAction Action { get; set; }

    [CascadingParameter(Name = "NodeGraphEditorState")]
    public NodeGraphEditState? NodeGraphEditorState { get; set; }

    /// <summary>
    /// Uses the same cascade name as NodeGraphEditorState, so both properties receive the same
    /// value.
    /// </summary>
    [CascadingParameter(Name = "NodeGraphEditorState")]
    public NodeGraphEditState? EditState { get; set; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
    }

    private void OnClose()
    {
        showDialog = false;

        NodeGraphEditorState.RefreshPassOnVariables();
    }
}
