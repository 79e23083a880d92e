using System;
using System.Collections.Generic;
using System.Linq;
using Pelvevan.BusinessEntities;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Core.BusinessControllers.Actions;

/// <summary>
/// Decides conditions while an action runs: a group holds when all its conditions hold, an OR
/// list when any group holds. The rendered sides and results are written onto the conditions for
/// the debugger to show (with a property name: PropertyValue the property's value and ParamValue
/// the compared value; without: ParamValue the left and PropertyValue the right side).
/// </summary>
internal static class ConstraintEvaluator
{
    /// <summary>
    /// True when any group holds; false for no groups.
    /// </summary>
    public static bool EvaluateOr(IEnumerable<ConstraintsEditModel> groups, IAction action, IBusinessEntity record = null, object item = null, bool hasItem = false)
    {
        bool result = false;
        foreach (var group in groups ?? Enumerable.Empty<ConstraintsEditModel>())
        {
            // Every group is worked out, so the debugger shows each group's result.
            if (group != null && EvaluateGroup(group, action, record, item, hasItem))
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// True when every condition of the group holds; true for an empty group.
    /// </summary>
    public static bool EvaluateGroup(ConstraintsEditModel group, IAction action, IBusinessEntity record = null, object item = null, bool hasItem = false)
    {
        if (group == null)
        {
            return true;
        }
        bool result = true;
        foreach (var constraint in group.Constraint ?? new System.Collections.ObjectModel.ObservableCollection<ConstraintEditModel>())
        {
            if (constraint != null && !Evaluate(constraint, action, record, item, hasItem))
            {
                result = false;
            }
        }
        group.Result = result;
        return result;
    }

    /// <summary>
    /// One condition. The left side is the record's property (with a property name and a record),
    /// the list item (with an item and no left parameter), the left parameter, or else the
    /// variable the property name names. The right side is the right parameter; of type Parameter
    /// it names a property of the record.
    /// </summary>
    public static bool Evaluate(ConstraintEditModel constraint, IAction action, IBusinessEntity record = null, object item = null, bool hasItem = false)
    {
        object left;
        bool hasPropertyName = !string.IsNullOrWhiteSpace(constraint.PropertyName);
        if (hasPropertyName && record != null)
        {
            left = ActionVariableResolver.GetField(record, constraint.PropertyName)?.Value;
        }
        else if (hasItem && IsEmpty(constraint.PropertyParameter))
        {
            left = hasPropertyName ? ActionVariableResolver.GetMember(item, constraint.PropertyName) ?? item : item;
        }
        else if (!IsEmpty(constraint.PropertyParameter))
        {
            left = Side(constraint.PropertyParameter, action, record);
        }
        else
        {
            left = ActionVariableResolver.GetReferencedValue(action, constraint.PropertyName, out var found);
            if (!found)
            {
                left = ActionVariableResolver.Resolve(constraint.PropertyName, action);
            }
        }

        object right = Side(constraint.PropertyValueParameter, action, record);

        bool result = Compare(left, right, constraint.Operator, constraint.DataType);

        if (hasPropertyName)
        {
            constraint.PropertyValue = ActionVariableResolver.ToText(left);
            constraint.ParamValue = ActionVariableResolver.ToText(right);
        }
        else
        {
            constraint.ParamValue = ActionVariableResolver.ToText(left);
            constraint.PropertyValue = ActionVariableResolver.ToText(right);
        }
        constraint.Result = result;
        return result;
    }

    private static object Side(PelvevanParameter parameter, IAction action, IBusinessEntity record)
    {
        if (parameter == null)
        {
            return null;
        }
        if (parameter.ParameterType == PelvevanParameterType.Parameter && record != null)
        {
            return ActionVariableResolver.GetField(record, parameter.Value)?.Value;
        }
        return ActionVariableResolver.Evaluate(parameter, action);
    }

    private static bool IsEmpty(PelvevanParameter parameter) => parameter == null || string.IsNullOrEmpty(parameter.Value);

    /// <summary>
    /// Compares by the data type when it names one (number, date, boolean), else as numbers when
    /// both sides are numbers, as dates when both are dates, else as text ignoring case.
    /// </summary>
    public static bool Compare(object left, object right, string op, string dataType)
    {
        var leftText = ActionVariableResolver.ToText(left);
        var rightText = ActionVariableResolver.ToText(right);
        switch (op)
        {
            case "IsNull":
                return left == null || leftText.Length == 0;
            case "IsNotNull":
                return left != null && leftText.Length > 0;
            case "Contains":
                return ContainsValue(left, leftText, rightText);
            case "NotContains":
                return !ContainsValue(left, leftText, rightText);
            case "StartsWith":
                return leftText.StartsWith(rightText, StringComparison.OrdinalIgnoreCase);
            case "In":
                var options = right is string || right == null
                    ? rightText.Split(',').Select(t => t.Trim())
                    : ActionVariableResolver.Items(right).Select(ActionVariableResolver.ToText);
                return options.Any(o => CompareValues(left, o, dataType) == 0);
        }

        int? order = CompareValues(left, right, dataType);
        return op switch
        {
            "NE" => order != 0,
            "GT" => order > 0,
            "GE" => order >= 0,
            "LT" => order < 0,
            "LE" => order <= 0,
            _ => order == 0
        };
    }

    private static bool ContainsValue(object left, string leftText, string rightText)
    {
        if (left is not string && left is not IBusinessEntity && left is System.Collections.IEnumerable)
        {
            return ActionVariableResolver.Items(left).Any(i => string.Equals(ActionVariableResolver.ToText(i), rightText, StringComparison.OrdinalIgnoreCase));
        }
        return leftText.Contains(rightText, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The order of two values; null when they cannot be ordered (not equal).
    /// </summary>
    private static int? CompareValues(object left, object right, string dataType)
    {
        var type = (dataType ?? "").ToLowerInvariant();
        bool numberType = type is "int" or "integer" or "long" or "decimal" or "double" or "float" or "number" or "numeric" or "money" or "short" or "byte";
        bool dateType = type is "date" or "datetime" or "time";
        bool boolType = type is "bool" or "boolean" or "bit";

        if ((numberType || !dateType && !boolType)
            && ActionVariableResolver.TryNumber(left, out var leftNumber) && ActionVariableResolver.TryNumber(right, out var rightNumber))
        {
            return leftNumber.CompareTo(rightNumber);
        }
        if ((boolType || left is bool || right is bool)
            && ActionVariableResolver.TryBoolean(left, out var leftFlag) && ActionVariableResolver.TryBoolean(right, out var rightFlag))
        {
            return leftFlag.CompareTo(rightFlag);
        }
        if ((dateType || left is DateTime || right is DateTime)
            && ActionVariableResolver.TryDate(left, out var leftDate) && ActionVariableResolver.TryDate(right, out var rightDate))
        {
            return leftDate.CompareTo(rightDate);
        }
        var leftText = ActionVariableResolver.ToText(left);
        var rightText = ActionVariableResolver.ToText(right);
        if (numberType || dateType || boolType)
        {
            return string.Equals(leftText, rightText, StringComparison.OrdinalIgnoreCase) ? 0 : null;
        }
        return string.Compare(leftText, rightText, StringComparison.OrdinalIgnoreCase);
    }
}
