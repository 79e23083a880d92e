namespace Pelvevan.Models.EditModel;

/// <summary>
/// How a <see cref="Property"/> is edited on a form: its control (e.g. "Thumbnail"), the file
/// types it accepts (".png,.jpg"), and whether it shows on add-new and is editable on update.
/// </summary>
public class PropertyInput
{
    public string ControlType { get; set; }
    public string AllowedFileExtensions { get; set; }
    public bool ShowOnAddNew { get; set; } = true;
    public bool EditableOnUpdate { get; set; } = true;
}
