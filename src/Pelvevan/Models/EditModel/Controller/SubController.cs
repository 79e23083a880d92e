namespace Pelvevan.Models.EditModel.Controller;

/// <summary>
/// A sub-controller of a business controller (a related list shown with the main entity).
/// </summary>
public class SubController
{
    public string Id { get; set; }
    public string UiName { get; set; }
}
