using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelvevan.Models.Actions;

namespace Pelvevan.Core.BusinessControllers.Actions;

/// <summary>
/// Works out the value one output of a Data Parser step takes from the step's input, by the input
/// type: Json reads a JSON path (a value that is not text is read as its JSON), Xml an XPath,
/// Regex a pattern, DataTable the rows of the table that meet the output's conditions, and Caster
/// and File cast the value (a file's content read as UTF-8 text) to the output's type.
/// </summary>
internal static class DataParserRunner
{
    /// <summary>
    /// The output's value and the type a new variable gets when no definition names one.
    /// </summary>
    public static object Parse(DataParserAction action, ParserParameter parameter, object input, out ActionVariableTypes type)
    {
        var path = parameter.Value ?? "";
        switch (action.InputType)
        {
            case DataParserInputTypes.Json:
                return Json(JToken.Parse(input as string ?? JsonConvert.SerializeObject(input)).SelectTokens(path).ToList(), parameter.JsonResultTypes, out type);
            case DataParserInputTypes.Xml:
                var nodes = new XPathDocument(new StringReader(ActionVariableResolver.ToText(input))).CreateNavigator().Select(path);
                if (parameter.XmlResultTypes == ParserXmlResultTypes.Count)
                {
                    type = ActionVariableTypes.Number;
                    return nodes.Count;
                }
                var node = nodes.MoveNext() ? nodes.Current : null;
                type = parameter.XmlResultTypes == ParserXmlResultTypes.Value ? ActionVariableTypes.Text : ActionVariableTypes.Xml;
                return parameter.XmlResultTypes switch
                {
                    ParserXmlResultTypes.Value => node?.Value,
                    ParserXmlResultTypes.InnerXml => node?.InnerXml,
                    _ => node?.OuterXml
                };
            case DataParserInputTypes.Regex:
                var text = ActionVariableResolver.ToText(input);
                var regex = new Regex(path);
                switch (parameter.RegexResultTypes)
                {
                    case ParserRegexResultTypes.IsMatch:
                        type = ActionVariableTypes.Boolean;
                        return regex.IsMatch(text);
                    case ParserRegexResultTypes.Match:
                        type = ActionVariableTypes.Text;
                        var match = regex.Match(text);
                        return match.Success ? match.Value : null;
                    case ParserRegexResultTypes.Matches:
                        type = ActionVariableTypes.TextArray;
                        return regex.Matches(text).Select(m => m.Value).ToList();
                    default:
                        type = ActionVariableTypes.Number;
                        return regex.Matches(text).Count;
                }
            case DataParserInputTypes.DataTable:
                var table = input as DataTable ?? throw new InvalidOperationException("The input is not a data table.");
                var rows = table.Rows.Cast<DataRow>()
                    .Where(r => parameter.OrConstraint == null || parameter.OrConstraint.Count == 0 || ConstraintEvaluator.EvaluateOr(parameter.OrConstraint, action, null, r, true))
                    .ToList();
                return TableResult(parameter, rows, out type);
            default:
                var content = input is KeyValuePair<string, byte[]> file ? file.Value : input;
                if (content is byte[] bytes && parameter.FileCastType != ActionDataTypes.ByteArray)
                {
                    content = Encoding.UTF8.GetString(bytes);
                }
                type = Enum.Parse<ActionVariableTypes>(parameter.FileCastType.ToString());
                return parameter.FileCastType switch
                {
                    ActionDataTypes.Json => content as string ?? JsonConvert.SerializeObject(content),
                    ActionDataTypes.DataTable => content as DataTable ?? JsonConvert.DeserializeObject<DataTable>(ActionVariableResolver.ToText(content)),
                    ActionDataTypes.ByteArray => content as byte[] ?? Encoding.UTF8.GetBytes(ActionVariableResolver.ToText(content)),
                    _ => ActionVariableResolver.Convert(content, type)
                };
        }
    }

    /// <summary>
    /// What the tokens the path found give: the first one's value or JSON, the items (of the one
    /// array found, else the tokens) as texts, or their count.
    /// </summary>
    private static object Json(List<JToken> tokens, ParserJsonResultType resultType, out ActionVariableTypes type)
    {
        var first = tokens.FirstOrDefault();
        var items = tokens.Count == 1 && first is JArray array ? array.ToList() : tokens;
        switch (resultType)
        {
            case ParserJsonResultType.Value:
                type = first?.Type switch
                {
                    JTokenType.Integer or JTokenType.Float => ActionVariableTypes.Number,
                    JTokenType.Boolean => ActionVariableTypes.Boolean,
                    _ => ActionVariableTypes.Text
                };
                return first is JValue value ? value.Value : first?.ToString(Formatting.None);
            case ParserJsonResultType.Object:
                type = ActionVariableTypes.Json;
                return first?.ToString(Formatting.None);
            case ParserJsonResultType.Array:
                type = ActionVariableTypes.TextArray;
                return items.Select(i => i is JValue item ? ActionVariableResolver.ToText(item.Value) : i.ToString(Formatting.None)).ToList();
            default:
                type = ActionVariableTypes.Number;
                return items.Count;
        }
    }

    /// <summary>
    /// The row the output names (by its index, the first or the last), or the count, sum, average,
    /// minimum or maximum of its calculation column over the rows; null where there is no row or
    /// number.
    /// </summary>
    private static object TableResult(ParserParameter parameter, List<DataRow> rows, out ActionVariableTypes type)
    {
        if (parameter.DataTableResultTypes == ParserDataTableResultTypes.DataRow)
        {
            type = ActionVariableTypes.DataRow;
            return parameter.DataTableDataRowResults switch
            {
                ParserDataTableDataRowResults.First => rows.FirstOrDefault(),
                ParserDataTableDataRowResults.Last => rows.LastOrDefault(),
                _ => rows.ElementAtOrDefault(parameter.IndexOf)
            };
        }
        type = ActionVariableTypes.Number;
        var operation = parameter.DataTableOperationResults;
        if (operation == ParserDataTableOperationResults.Count)
        {
            return rows.Count;
        }
        var numbers = new List<decimal>();
        foreach (var row in rows)
        {
            if (ActionVariableResolver.TryNumber(row[parameter.CalculationColumn], out var number))
            {
                numbers.Add(number);
            }
        }
        if (operation == ParserDataTableOperationResults.Sum)
        {
            return numbers.Sum();
        }
        return numbers.Count == 0 ? null : operation switch
        {
            ParserDataTableOperationResults.Average => numbers.Average(),
            ParserDataTableOperationResults.Min => numbers.Min(),
            _ => numbers.Max()
        };
    }
}
