namespace Pelvevan.Models.Actions;

/// <summary>
/// An action with a setup step the debugger can stop after.
/// </summary>
public interface ISetupDepandantAction
{
    bool PostSetupBreakpoint { get; set; }
}
