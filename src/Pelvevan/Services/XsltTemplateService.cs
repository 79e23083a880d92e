using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Services;

/// <summary>
/// Reads the parameters of the XSLT templates under {application path}/xml/Templates/{type}/.
/// </summary>
public static class XsltTemplateService
{
    private static readonly XNamespace Xsl = "http://www.w3.org/1999/XSL/Transform";

    /// <summary>
    /// The top-level xsl:param elements of the template, in document order, each name once.
    /// </summary>
    public static List<XsltParameterDefinition> DiscoverFile(string applicationPath, string templateType, string fileName)
    {
        if (string.IsNullOrEmpty(templateType) || string.IsNullOrEmpty(fileName))
            throw new XsltExportException("Choose a template folder and an XSLT file.");

        var path = Path.Combine(applicationPath, "xml", "Templates", templateType, fileName);
        if (!File.Exists(path))
            throw new XsltExportException($"The template {fileName} was not found in {templateType}.");

        XDocument document;
        try
        {
            document = XDocument.Load(path);
        }
        catch (XmlException exception)
        {
            throw new XsltExportException($"The template {fileName} is not valid XML: {exception.Message}", exception);
        }

        var root = document.Root;
        if (root == null || root.Name.Namespace != Xsl || (root.Name.LocalName != "stylesheet" && root.Name.LocalName != "transform"))
            throw new XsltExportException($"The template {fileName} is not an XSLT stylesheet.");

        return root.Elements(Xsl + "param")
            .Select(param => new XsltParameterDefinition
            {
                Name = (string)param.Attribute("name"),
                Select = (string)param.Attribute("select")
            })
            .Where(definition => !string.IsNullOrEmpty(definition.Name))
            .GroupBy(definition => definition.Name)
            .Select(group => group.First())
            .ToList();
    }

    /// <summary>
    /// One parameter per definition, in the definitions' order: the existing binding of that
    /// name, else a new empty one. Bindings of names the template no longer has are dropped.
    /// </summary>
    public static List<PelvevanParameter> MergeBindings(IEnumerable<XsltParameterDefinition> definitions, IEnumerable<PelvevanParameter> bindings)
    {
        var existing = (bindings ?? Enumerable.Empty<PelvevanParameter>()).Where(b => b != null && !string.IsNullOrEmpty(b.Name)).ToList();
        return definitions
            .Select(definition => existing.FirstOrDefault(b => b.Name == definition.Name)
                ?? new PelvevanParameter { Name = definition.Name, Value = "" })
            .ToList();
    }
}
