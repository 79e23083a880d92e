
namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions.IncomingVariableSource
{
    /// <summary>
    /// Represents an IncomingSwitchSettingsComponent in the Pelvevan.Blazor.Editor.Components.Actions.IncomingVariableSource namespace.
    /// </summary>
    public partial class IncomingSwitchSettingsComponent : PelvevanSolutionComponentBase
    {
    }
}
