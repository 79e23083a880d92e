using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Pelvevan.BusinessEntities;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Core.BusinessControllers.Actions;

/// <summary>
/// Finds the variables an action holds while it runs and works out parameter values from them.
/// A variable is named by its ID or by its reference name: "Parameter:x", "Cascaded:x",
/// "Index:x" or plain "x", optionally followed by ".member" (a field of an entity record, a key
/// of a dictionary, a column of a data row or a property of an object).
/// </summary>
internal static class ActionVariableResolver
{
    private static readonly Regex VariableToken = new(@"\$\$(.*?)\$\$", RegexOptions.Compiled);
    private static readonly string[] Prefixes = { "Parameter:", "Cascaded:", "Index:" };

    /// <summary>
    /// The action's variables, latest first: what it made, what it passes on, what it received.
    /// </summary>
    public static IEnumerable<ActionVariable> Variables(IAction action)
    {
        if (action == null)
        {
            return Enumerable.Empty<ActionVariable>();
        }
        return (action.LocalVariables ?? new List<ActionVariable>())
            .Concat(action.OutgoingIndexVariables ?? new List<ActionVariable>())
            .Concat(action.OutgoingCascadedVariables ?? new List<ActionVariable>())
            .Concat(action.IncomingIndexVariables ?? new List<ActionVariable>())
            .Concat(action.IncomingCascadedVariables ?? new List<ActionVariable>())
            .Where(v => v != null);
    }

    public static ActionVariable FindById(IAction action, string id)
    {
        return string.IsNullOrEmpty(id) ? null : Variables(action).FirstOrDefault(v => v.ID == id);
    }

    /// <summary>
    /// The variable a reference names and the member path after it ("" for none); false when the
    /// action holds no such variable.
    /// </summary>
    public static bool TryFind(IAction action, string reference, out ActionVariable variable, out string member)
    {
        variable = null;
        member = "";
        if (string.IsNullOrWhiteSpace(reference))
        {
            return false;
        }
        reference = reference.Trim();
        var variables = Variables(action).ToList();

        variable = variables.FirstOrDefault(v => v.ID == reference);
        if (variable != null)
        {
            return true;
        }

        var prefix = Prefixes.FirstOrDefault(p => reference.StartsWith(p, StringComparison.OrdinalIgnoreCase));
        var name = prefix == null ? reference : reference.Substring(prefix.Length);
        if (prefix == "Index:")
        {
            variables = (action.OutgoingIndexVariables ?? new List<ActionVariable>())
                .Concat(action.IncomingIndexVariables ?? new List<ActionVariable>())
                .Concat(variables).Where(v => v != null).ToList();
        }

        // The longest variable name that the reference starts with wins, so "a.b" finds a
        // variable named "a.b" before the member b of a variable named "a".
        foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
        {
            var match = variables
                .Where(v => !string.IsNullOrEmpty(v.Name)
                    && (string.Equals(name, v.Name, comparison) || name.StartsWith(v.Name + ".", comparison)))
                .OrderByDescending(v => v.Name.Length)
                .FirstOrDefault();
            if (match != null)
            {
                variable = match;
                member = name.Length > match.Name.Length ? name.Substring(match.Name.Length + 1) : "";
                return true;
            }
        }

        variable = variables.FirstOrDefault(v => name.StartsWith(v.ID + ".", StringComparison.Ordinal));
        if (variable != null)
        {
            member = name.Substring(variable.ID.Length + 1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The value a reference names; found is false when the action holds no such variable.
    /// </summary>
    public static object GetReferencedValue(IAction action, string reference, out bool found)
    {
        found = TryFind(action, reference, out var variable, out var member);
        return found ? GetMember(variable.Variable, member) : null;
    }

    /// <summary>
    /// The parameter's value as an object: a Variable parameter gives the variable's value as it
    /// is (an entity record, a list, a number ...); a text that is exactly one reference or a
    /// variable's ID gives the referenced value; any other text gives the text with its references
    /// replaced.
    /// </summary>
    public static object GetValue(PelvevanParameter parameter, IAction action)
    {
        if (parameter == null)
        {
            return null;
        }
        switch (parameter.ParameterType)
        {
            case PelvevanParameterType.Variable:
                {
                    var value = GetReferencedValue(action, parameter.Value, out var found);
                    if (found)
                    {
                        return value;
                    }
                    return parameter.Value != null && VariableToken.IsMatch(parameter.Value) ? Resolve(parameter.Value, action) : null;
                }
            case PelvevanParameterType.Integer:
                if (parameter.IntValue.HasValue && string.IsNullOrWhiteSpace(parameter.Value))
                {
                    return parameter.IntValue.Value;
                }
                var integerText = ReplaceTokens(parameter.Value, action);
                return long.TryParse(integerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : integerText;
            case PelvevanParameterType.Parameter:
                // A property of the entity a condition runs against; the caller reads it.
                return parameter.Value;
            default:
                // The editors' variable lists write the picked variable's ID as the value.
                var picked = FindById(action, parameter.Value);
                return picked != null ? picked.Variable : Resolve(parameter.Value, action);
        }
    }

    /// <summary>
    /// The parameter's value (in the given type), also kept as the parameter's Result for the
    /// debugger.
    /// </summary>
    public static object Evaluate(PelvevanParameter parameter, IAction action, ActionVariableTypes? type = null)
    {
        var value = Convert(GetValue(parameter, action), type);
        if (parameter != null)
        {
            parameter.Result = value;
        }
        return value;
    }

    /// <summary>
    /// The parameter's value as text.
    /// </summary>
    public static string GetText(PelvevanParameter parameter, IAction action)
    {
        return ToText(GetValue(parameter, action));
    }

    /// <summary>
    /// A text that is exactly one reference gives the referenced value, any other text the text
    /// with its references replaced.
    /// </summary>
    public static object Resolve(string text, IAction action)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        var single = VariableToken.Match(text);
        if (single.Success && single.Index == 0 && single.Length == text.Length)
        {
            var value = GetReferencedValue(action, single.Groups[1].Value, out var found);
            if (found)
            {
                return value;
            }
        }
        return ReplaceTokens(text, action);
    }

    /// <summary>
    /// The text with every reference to a variable of the action replaced by the value's text.
    /// </summary>
    public static string ReplaceTokens(string text, IAction action)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return VariableToken.Replace(text, token =>
        {
            var value = GetReferencedValue(action, token.Groups[1].Value, out var found);
            return found ? ToText(value) : token.Value;
        });
    }

    /// <summary>
    /// A member of a value, by a path of names separated by dots.
    /// </summary>
    public static object GetMember(object value, string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return value;
        }
        foreach (var name in path.Split('.'))
        {
            if (value == null)
            {
                return null;
            }
            value = value switch
            {
                PelvevanBusinessEntity entity => GetMember(entity.Data, name),
                IBusinessEntity record => GetField(record, name)?.Value,
                IDictionary dictionary => dictionary.Contains(name) ? dictionary[name] : null,
                DataRow row => row.Table.Columns.Contains(name) ? row[name] : null,
                _ => value.GetType().GetProperty(name)?.GetValue(value)
            };
        }
        return value;
    }

    /// <summary>
    /// The field of a record with this name (or the base-entity field it maps to).
    /// </summary>
    public static BusinessEntityProperty GetField(IBusinessEntity record, string name)
    {
        if (record?.Properties == null || string.IsNullOrEmpty(name))
        {
            return null;
        }
        return record.Properties.FirstOrDefault(p => p != null && string.Equals(p.Name, name, StringComparison.Ordinal))
            ?? record.Properties.FirstOrDefault(p => p != null && string.Equals(p.MappingPropertyName, name, StringComparison.Ordinal))
            ?? record.Properties.FirstOrDefault(p => p != null && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// A value as text: numbers and dates in the invariant culture, a record as its key, a list
    /// as its items separated by commas.
    /// </summary>
    public static string ToText(object value)
    {
        switch (value)
        {
            case null:
                return "";
            case string text:
                return text;
            case bool flag:
                return flag ? "true" : "false";
            case DateTime date:
                return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            case IFormattable formattable:
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            case PelvevanBusinessEntity entity:
                return ToText(entity.Data);
            case IBusinessEntity record:
                return record.KeyProperty?.ValueToString ?? record.DisplayText ?? "";
            case IDictionary dictionary:
                return string.Join(", ", dictionary.Keys.Cast<object>().Select(k => ToText(k) + "=" + ToText(dictionary[k])));
            case IEnumerable items:
                return string.Join(", ", items.Cast<object>().Select(ToText));
            default:
                return value.ToString();
        }
    }

    /// <summary>
    /// The value in the shape a variable of the type holds: text for text types, long for whole
    /// numbers, decimal for numbers, bool, DateTime, List&lt;string&gt; / List&lt;decimal&gt; for
    /// lists; other types and values that do not convert stay as they are.
    /// </summary>
    public static object Convert(object value, ActionVariableTypes? type)
    {
        if (value == null || type == null)
        {
            return value;
        }
        switch (type.Value)
        {
            case ActionVariableTypes.String:
            case ActionVariableTypes.Text:
            case ActionVariableTypes.Char:
            case ActionVariableTypes.Guid:
            case ActionVariableTypes.Json:
            case ActionVariableTypes.Xml:
            case ActionVariableTypes.Html:
            case ActionVariableTypes.Csv:
            case ActionVariableTypes.Sql:
            case ActionVariableTypes.Base64String:
                return value is string ? value : ToText(value);
            case ActionVariableTypes.Integer:
            case ActionVariableTypes.Int:
            case ActionVariableTypes.Long:
            case ActionVariableTypes.Byte:
                return TryNumber(value, out var whole) ? (object)(long)Math.Round(whole) : value;
            case ActionVariableTypes.Decimal:
            case ActionVariableTypes.Double:
            case ActionVariableTypes.Float:
            case ActionVariableTypes.Number:
                return TryNumber(value, out var number) ? number : value;
            case ActionVariableTypes.Boolean:
                return TryBoolean(value, out var flag) ? flag : value;
            case ActionVariableTypes.Date:
            case ActionVariableTypes.DateTime:
                return TryDate(value, out var date) ? date : value;
            case ActionVariableTypes.StringList:
            case ActionVariableTypes.StringArray:
            case ActionVariableTypes.TextArray:
                return value is List<string> ? value : Items(value).Select(ToText).ToList();
            case ActionVariableTypes.IntegerList:
            case ActionVariableTypes.FloatList:
            case ActionVariableTypes.NumberArray:
                if (value is List<decimal>)
                {
                    return value;
                }
                var numbers = new List<decimal>();
                foreach (var item in Items(value))
                {
                    if (!TryNumber(item, out var n))
                    {
                        return value;
                    }
                    numbers.Add(n);
                }
                return numbers;
            case ActionVariableTypes.BusinessEntity:
            case ActionVariableTypes.ShortBusinessEntity:
                return value is PelvevanBusinessEntity entity ? entity.Data : value;
            default:
                return value;
        }
    }

    /// <summary>
    /// The items of a collection value; a text is split at commas; a record list gives its records.
    /// </summary>
    public static IEnumerable<object> Items(object value)
    {
        switch (value)
        {
            case null:
                return Enumerable.Empty<object>();
            case string text:
                return text.Length == 0
                    ? Enumerable.Empty<object>()
                    : text.Split(',').Select(t => (object)t.Trim());
            case PelvevanBusinessEntityList list:
                return list.Where(e => e != null).Select(e => (object)e.Data).ToList();
            case IDictionary dictionary:
                return dictionary.Values.Cast<object>().ToList();
            case IEnumerable items:
                return items.Cast<object>().Select(i => i is PelvevanBusinessEntity e ? e.Data : i).ToList();
            default:
                return new[] { value };
        }
    }

    public static bool TryNumber(object value, out decimal number)
    {
        number = 0;
        switch (value)
        {
            case null:
            case bool:
                return false;
            case decimal d:
                number = d;
                return true;
            case IConvertible convertible when value is not string && value is not DateTime && value is not char:
                try
                {
                    number = convertible.ToDecimal(CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
                {
                    return false;
                }
            default:
                var text = ToText(value).Trim();
                return decimal.TryParse(text, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out number)
                    || decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out number);
        }
    }

    public static bool TryBoolean(object value, out bool flag)
    {
        flag = false;
        switch (value)
        {
            case bool b:
                flag = b;
                return true;
            case null:
                return false;
            default:
                var text = ToText(value).Trim();
                if (bool.TryParse(text, out flag))
                {
                    return true;
                }
                if (text == "1" || text == "0")
                {
                    flag = text == "1";
                    return true;
                }
                return false;
        }
    }

    public static bool TryDate(object value, out DateTime date)
    {
        date = default;
        switch (value)
        {
            case DateTime d:
                date = d;
                return true;
            case DateTimeOffset offset:
                date = offset.LocalDateTime;
                return true;
            case null:
                return false;
            default:
                var text = ToText(value).Trim();
                return text.Length > 0
                    && (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out date)
                        || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out date));
        }
    }
}
