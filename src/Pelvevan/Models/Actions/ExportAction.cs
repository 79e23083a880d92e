using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Fills a template (Office or XSLT) of a template folder with the template parameters.
/// </summary>
public class ExportAction : BaseAction
{
    public ExportAction()
    {
        DisplayName = "Export";
    }

    public string FolderName { get; set; }
    public string TemplateName { get; set; }
    public XsltOutputFormat XsltOutputFormat { get; set; }
    public PelvevanParameters TemplateParameters { get; set; } = new();

    /// <summary>
    /// True when the template is an XSLT file.
    /// </summary>
    [JsonIgnore]
    public bool IsXslt => TemplateName != null
        && (TemplateName.EndsWith(".xsl", StringComparison.OrdinalIgnoreCase) || TemplateName.EndsWith(".xslt", StringComparison.OrdinalIgnoreCase));

    protected override void ValidateAction(List<Error> errors)
    {
        if (string.IsNullOrWhiteSpace(FolderName) || string.IsNullOrWhiteSpace(TemplateName))
        {
            AddError(errors, ErrorType.Error, "No template is selected.");
        }
    }
}
