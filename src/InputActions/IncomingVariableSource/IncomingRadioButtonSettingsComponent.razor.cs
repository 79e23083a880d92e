
namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions.IncomingVariableSource
{
    /// <summary>
    /// Represents an IncomingRadioButtonSettingsComponent in the Pelvevan.Blazor.Editor.Components.Actions.IncomingVariableSource namespace.
    /// </summary>
    public partial class IncomingRadioButtonSettingsComponent : PelvevanSolutionComponentBase
    {
    }
}
