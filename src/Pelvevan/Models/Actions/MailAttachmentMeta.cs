using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An attachment of a SendMailAction: FileData is the ID of the variable holding the file.
/// </summary>
public class MailAttachmentMeta
{
    public PelvevanParameter FileName { get; set; } = new();
    public string FileId { get; set; }
    public string FileData { get; set; }
}
