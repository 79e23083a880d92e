/*
 * Holds the options of a PDF conversion: four margins as Sizing values, a password and HTML header
 * and footer as parameters, and page and rendering settings. The page size starts as A4, the
 * orientation as Portrait and the flags as false.
 */
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Models.Template;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Settings of a conversion to PDF.
/// </summary>
public class ConvertorPdfSettings
{
    public Sizing MarginTop { get; set; } = new();
    public Sizing MarginLeft { get; set; } = new();
    public Sizing MarginRight { get; set; } = new();
    public Sizing MarginBotton { get; set; } = new();
    public PelvevanParameter Password { get; set; } = new();
    public PelvevanParameter HtmlHeader { get; set; } = new();
    public PelvevanParameter HtmlFooter { get; set; } = new();
    public string PageSize { get; set; } = "A4";
    public ConvertorOrientation Oriantation { get; set; }
    public bool EnableJavascript { get; set; }
    public bool RenderOffline { get; set; }
    public bool EnableHyperLink { get; set; }
}
