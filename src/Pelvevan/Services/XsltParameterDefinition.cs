namespace Pelvevan.Services;

/// <summary>
/// A top-level xsl:param of an XSLT template: its name and its select expression, if any.
/// </summary>
public class XsltParameterDefinition
{
    public string Name { get; set; }
    public string Select { get; set; }
}
