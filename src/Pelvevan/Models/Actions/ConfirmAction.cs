using Newtonsoft.Json;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Asks the user to confirm: Action on confirm, SecondAction on discard.
/// </summary>
public class ConfirmAction : AlertAction, IDoubleExitAction
{
    public ConfirmAction()
    {
        DisplayName = "Confirm";
    }

    public PelvevanButtonStyle DiscardButtonStyle { get; set; } = new();

    private IAction secondAction;

    public IAction SecondAction
    {
        get => secondAction;
        set => SetExit(ref secondAction, value);
    }

    [JsonIgnore]
    public string FirstActionLabel => "Confirm";
    [JsonIgnore]
    public string SecondActionLabel => "Discard";
}
