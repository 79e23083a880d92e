namespace Pelvevan.Models.ViewModels;

/// <summary>
/// An item of a combo box or dropdown: StringValue is the value, Text what the user sees.
/// </summary>
public class PelvevanComboBoxModel
{
    public string StringValue { get; set; }
    public string Text { get; set; }
}
