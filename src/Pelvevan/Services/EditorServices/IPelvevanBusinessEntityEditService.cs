namespace Pelvevan.Services.EditorServices;

/// <summary>
/// Editing of business entity records. The editor's components inject it but call nothing of it.
/// </summary>
public interface IPelvevanBusinessEntityEditService
{
}
