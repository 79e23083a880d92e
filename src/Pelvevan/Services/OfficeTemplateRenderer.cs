using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Pelvevan.Services;

/// <summary>
/// Reads the $$name$$ placeholders of Word (.docx) and Excel (.xlsx) templates.
/// </summary>
public static class OfficeTemplateRenderer
{
    private static readonly XNamespace Word = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
    private static readonly XNamespace Sheet = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

    public static bool Supports(string extension)
    {
        return (extension ?? "").ToLowerInvariant() is ".docx" or ".xlsx";
    }

    /// <summary>
    /// The names of the placeholders, each once, in the order they first appear. Word splits text
    /// into runs, so a paragraph's text is joined before it is searched.
    /// </summary>
    public static List<string> GetParameterNames(string fullPath)
    {
        var texts = new List<string>();
        using (var archive = ZipFile.OpenRead(fullPath))
        {
            var extension = Path.GetExtension(fullPath).ToLowerInvariant();
            foreach (var entry in archive.Entries.Where(e => IsTextPart(extension, e.FullName)).OrderBy(e => e.FullName, StringComparer.Ordinal))
            {
                using var stream = entry.Open();
                var document = XDocument.Load(stream);
                if (extension == ".docx")
                {
                    texts.AddRange(document.Descendants(Word + "p").Select(p => string.Concat(p.Descendants(Word + "t").Select(t => t.Value))));
                }
                else
                {
                    // Shared strings and inline strings: each string item joins its runs.
                    texts.AddRange(document.Descendants(Sheet + "si").Concat(document.Descendants(Sheet + "is"))
                        .Select(item => string.Concat(item.Descendants(Sheet + "t").Select(t => t.Value))));
                }
            }
        }

        var text = string.Join("\n", texts);
        return Regex.Matches(text, @"\$\$(.*?)\$\$")
            .Select(match => match.Groups[1].Value)
            .Where(name => name.Length > 0)
            .Distinct()
            .ToList();
    }

    private static bool IsTextPart(string extension, string partName)
    {
        if (extension == ".docx")
            return partName == "word/document.xml"
                || (partName.StartsWith("word/header", StringComparison.Ordinal) || partName.StartsWith("word/footer", StringComparison.Ordinal)) && partName.EndsWith(".xml", StringComparison.Ordinal);
        return partName == "xl/sharedStrings.xml"
            || partName.StartsWith("xl/worksheets/", StringComparison.Ordinal) && partName.EndsWith(".xml", StringComparison.Ordinal);
    }
}
