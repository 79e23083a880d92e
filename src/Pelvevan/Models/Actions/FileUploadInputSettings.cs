namespace Pelvevan.Models.Actions;

/// <summary>
/// Settings of a file upload input; FileSize in KB, FileExtensions e.g. ".png,.jpg".
/// </summary>
public class FileUploadInputSettings : InputParameterSettings
{
    public int FileSize { get; set; }
    public bool AllowMultipleFiles { get; set; }
    public string FileExtensions { get; set; }
}
