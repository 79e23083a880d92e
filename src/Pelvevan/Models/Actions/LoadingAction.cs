using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Shows or hides the loading indicator with a text.
/// </summary>
public class LoadingAction : BaseAction, IUserInteractive
{
    public LoadingAction()
    {
        DisplayName = "Loading";
    }

    public bool IsLoading { get; set; } = true;
    public PelvevanParameter LoadingText { get; set; } = new();
}
