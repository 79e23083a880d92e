
namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions.IncomingVariableSource
{
    /// <summary>
    /// Represents an IncomingCheckBoxSettingsComponent in the Pelvevan.Blazor.Editor.Components.Actions.IncomingVariableSource namespace.
    /// </summary>
    public partial class IncomingCheckBoxSettingsComponent : PelvevanSolutionComponentBase
    {
    }
}
