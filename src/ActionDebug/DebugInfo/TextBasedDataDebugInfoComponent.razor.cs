/*
 * Shows an action variable's text as code: each time parameters are set, the text is captured and
 * a highlighting language is picked from the variable type, and private helpers test whether text
 * parses as JSON or XML and shorten it for display.
 */
using Syncfusion.Blazor.Popups;
using System.Xml;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Brism;
using Pelvevan.Models.Actions;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo;

public partial class TextBasedDataDebugInfoComponent :PelvevanSolutionComponentBase
{
    private bool showDialog;
    private string codeValue;
    private CodeLanguage codeLang;

    [Parameter]
    public ActionVariable ActionVariable { get; set; } = default!;

    protected override void OnParametersSet()
    {
        codeValue = ActionVariable.Variable.ToString();
        // Lists and objects map to JSON, XML and HTML map to XML, and SQL maps to SQL; any other
        // type also falls back to JSON.
        switch (ActionVariable.Type)
        {
            case ActionVariableTypes.List:
            case ActionVariableTypes.Object:
                codeLang = CodeLanguage.Json;
                break;
            case ActionVariableTypes.Xml:
            case ActionVariableTypes.Html:
                codeLang = CodeLanguage.XML;
                break;
            case ActionVariableTypes.Sql:
                codeLang = CodeLanguage.SQL;
                break;
            default:
                codeLang = CodeLanguage.Json;
                break;
        }
    }

    private bool IsValidStringSource(string source)
    {
        // Null or blank input returns false before any parser runs; otherwise JSON is tried before
        // XML, and the first success returns true.
        if (string.IsNullOrWhiteSpace(source))
        {
            return false;
        }

        if (IsValidJson(source))
        {
            return true;
        }
        
        if (IsValidXml(source))
        {
            return true;
        }

        if (IsValidHtml(source))
        {
            return true;
        }

        return false;
    }

    private bool IsValidJson(string source)
    {
        try
        {
            var token = JToken.Parse(source);
            // Both parses must succeed, so a JSON array such as [1,2] passes JToken.Parse but
            // fails JObject.Parse and yields false.
            var obj = JObject.Parse(source);
            return true;
        }
        catch (Exception e)
        {
            return false;
        }
    }

    private bool IsValidXml(string source)
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(source);
            return true;
        }
        catch (Exception e)
        {
            return false;
        }
    }

    private bool IsValidHtml(string source)
    {
        return false;
    }

    private string ShowEllipsisText(string source)
    {
        // Keeps at most the first 50 characters and always appends "...", so a 120-character
        // string becomes 53 characters and a 10-character one becomes 13.
        var sub = new string(source.Take(50).ToArray()) + "...";
        return sub;
    }
}
