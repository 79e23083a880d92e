namespace Pelvevan.Services.EditorServices;

/// <summary>
/// Nothing of it is called yet; it exists so the components that inject it can be created.
/// </summary>
public class PelvevanBusinessEntityEditService : IPelvevanBusinessEntityEditService
{
}
