namespace Pelvevan.Services.EditorServices;

/// <summary>
/// The editor's general service. The editor's components inject it but call nothing of it.
/// </summary>
public interface IEditorService
{
}
