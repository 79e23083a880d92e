/*
 * Lists template files and subfolders under an application's Templates directory and reads
 * parameter names from a chosen template. Every path goes through GetApplicationPath, which
 * creates that folder if it is missing. The file extension decides the parser: XSLT discovery, the
 * Office renderer, or regexes over the file text.
 */
using System.Text.RegularExpressions;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionServices;

public class ActionTemplateService : IActionTemplateService
{
    public List<string> GetAllFilesName(string appPath, string templateType)
    {
        var templateTypePath = Path.Combine(GetApplicationPath(appPath), templateType);
        // Creating the folder first means a new template type yields an empty list instead of a
        // missing-directory exception.
        Directory.CreateDirectory(templateTypePath);

        var dir = new DirectoryInfo(templateTypePath);

        return dir.GetFiles().Select(file => file.Name).ToList();
    }

    // selectedFile to Pure ActionParameters
    public List<string> GetTemplateParameters(string appPath, string templateType, string selectedFile)
    {
        // The extension check ignores case, so .XSLT and .Xsl also take this path.
        if (Path.GetExtension(selectedFile).ToLowerInvariant() is ".xslt" or ".xsl")
        {
            // XSLT discovery gets the parent of the full appPath rather than the Templates folder,
            // and only the parameter names are kept.
            return XsltTemplateService.DiscoverFile(Directory.GetParent(Path.GetFullPath(appPath))!.FullName, templateType, selectedFile)
                .Select(parameter => parameter.Name)
                .ToList();
        }

        var fullTemplatePath = Path.Combine(GetApplicationPath(appPath), templateType, selectedFile);
        if (OfficeTemplateRenderer.Supports(Path.GetExtension(selectedFile)))
        {
            return OfficeTemplateRenderer.GetParameterNames(fullTemplatePath);
        }

        // Unknown extensions still read the file before yielding an empty list.
        var fileContent = System.IO.File.ReadAllText(fullTemplatePath);
        return Path.GetExtension(selectedFile).ToLowerInvariant() switch
        {
            ".cshtml" => GetCshtmlFileParameters(fileContent),
            ".json" or ".html" or ".xml" => GetPlaceholderParameters(fileContent),
            _ => new List<string>()
        };
    }

    private static List<string> GetCshtmlFileParameters(string fileContent)
    {
        var matches = Regex.Matches(fileContent, @"(ViewBag\[""[^""]*""\])|(ViewData\[""[^""]*""\])");

        var innerRegex = new Regex("(?<=\\[\")(.*?)(?=\"\\])");

        // For example, ViewBag["Title"] matches, and the lookarounds yield Title; Distinct drops
        // repeats and keeps first-seen order.
        return matches.Select(match => innerRegex.Match(match.Value).Value).Distinct().ToList();
    }

    private static List<string> GetPlaceholderParameters(string fileContent)
    {
        var matches = Regex.Matches(fileContent, @"\$\$(.*?)\$\$");
        // For example, $$Customer$$ becomes Customer; every $ is removed, including any inside the
        // name.
        return matches.Select(match => match.Value.Replace("$", "")).Distinct().ToList();
    }

    public List<string> GetDirectories(string path)
    {
        var applicationPath = GetApplicationPath(path);
        var directories = Directory.GetDirectories(applicationPath);

        return directories.Select(directory => new DirectoryInfo(directory).Name).ToList();
    }

    private static string GetApplicationPath(string appPath)
    {
        if (!Directory.Exists(appPath))
            appPath = appPath.Replace("\\bin\\Debug\\net8.0\\xml\\", "\\xml");

        var applicationPath = Path.Combine(appPath, "Templates");
        Directory.CreateDirectory(applicationPath);

        return applicationPath;
    }
}
