namespace Pelvevan.Models.Actions;

/// <summary>
/// The settings of an input control; one subclass per kind of control.
/// </summary>
public abstract class InputParameterSettings
{
}
