/*
 * Contract for listing template folders and files and for reading a template's parameter names.
 */
namespace Pelvevan.Blazor.Editor.Components.Actions.ActionServices;

public interface IActionTemplateService
{
    List<string> GetAllFilesName(string appPath, string templateType);
    List<string> GetTemplateParameters(string appPath, string templateType, string selectedFile);
    List<string> GetDirectories(string path);
}
