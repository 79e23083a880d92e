/*
 * Turns one Set Variable item into a value plus the type a new variable gets. Evaluate picks a
 * branch by the item's class. The text, number, date and list branches take a starting value from
 * Start: the variable's current value for an update with no input of its own, else the item's
 * input. They then apply the item's operators in list order, reading each operand through Operand.
 * Numbers go through Number, which also hands text that is not a plain number to the math service.
 * A start or operand that is not a number or date throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services;

namespace Pelvevan.Core.BusinessControllers.Actions;

/// <summary>
/// Works out the value one item of a Set Variable step gives its variable. An item that updates
/// a variable with no input of its own starts from the variable's current value.
/// </summary>
internal static class SetVariableItemRunner
{
    /// <summary>
    /// The new value and the type a new variable gets when its definition names none.
    /// </summary>
    public static object Evaluate(ISetVariableItem item, IAction action, IMathService mathService, ActionVariable current, out ActionVariableTypes type)
    {
        switch (item)
        {
            case SetTextVariableItem text:
                type = ActionVariableTypes.Text;
                return RunText(text, action, current);
            case SetNumberVaribaleItem number:
                type = ActionVariableTypes.Decimal;
                return RunNumber(number, action, mathService, current);
            case SetDateTimeVariableItem date:
                type = ActionVariableTypes.DateTime;
                return RunDate(date, action, current);
            case SetBooleanVariableItem boolean:
                type = ActionVariableTypes.Boolean;
                // A constant item gives its stored value, with no condition read; otherwise the
                // item's OR-conditions are evaluated against the action.
                return boolean.InputType == BooleanInputType.Constant
                    ? boolean.ConstValue
                    : ConstraintEvaluator.EvaluateOr(boolean.OrConstraint, action);
            case SetArrayVariableOperator array:
                type = array.SetListVariableType == SetListVariableTypes.Strings ? ActionVariableTypes.StringList : ActionVariableTypes.List;
                return RunArray(array, action, current);
            default:
                type = ActionVariableTypes.Object;
                // An item class not listed above gives its input's value, typed as Object; an item
                // or input that is null gives null.
                return item?.Input == null ? null : ActionVariableResolver.GetValue(item.Input, action);
        }
    }

    /// <summary>
    /// An input counts only when one of its four slots is filled. A parameter whose Value is empty
    /// and that has no typed value counts as no input, so an update then starts from the current
    /// value.
    /// </summary>
    private static bool HasInput(PelvevanParameter input) => input != null && (!string.IsNullOrEmpty(input.Value) || input.IntValue.HasValue || input.DoubleValue.HasValue || input.DateTimeValue.HasValue);

    private static object Start(ISetVariableItem item, IAction action, ActionVariable current)
    {
        if (item.IsUpdate && !HasInput(item.Input))
        {
            // With no current variable this gives null, which later reads as empty text or, in
            // Number, as 0.
            return current?.Variable;
        }
        return ActionVariableResolver.GetValue(item.Input, action);
    }

    private static string Operand(List<PelvevanParameter> inputs, int index, IAction action)
    {
        // A missing operand reads as empty text. For example, a Replace with only one input
        // replaces its matches with nothing.
        return inputs != null && inputs.Count > index ? ActionVariableResolver.GetText(inputs[index], action) : "";
    }

    private static string RunText(SetTextVariableItem item, IAction action, ActionVariable current)
    {
        var value = ActionVariableResolver.ToText(Start(item, action, current));
        foreach (var op in item.Operators ?? new List<SetTextVariableOperator>())
        {
            var first = Operand(op.AdditionalInputs, 0, action);
            var second = Operand(op.AdditionalInputs, 1, action);
            switch (op.OperatorType)
            {
                case SetTextVariableOperationsTypes.Replace:
                    // string.Replace rejects an empty search text, so an empty first operand
                    // leaves the value unchanged instead of throwing.
                    if (first.Length > 0)
                    {
                        value = value.Replace(first, second);
                    }
                    break;
                case SetTextVariableOperationsTypes.Trim:
                    value = value.Trim();
                    break;
                case SetTextVariableOperationsTypes.ToUpper:
                    // The invariant culture keeps the result the same whatever the machine's
                    // culture is.
                    value = value.ToUpperInvariant();
                    break;
                case SetTextVariableOperationsTypes.ToLower:
                    value = value.ToLowerInvariant();
                    break;
            }
        }
        return value;
    }

    private static decimal Number(object value, IMathService mathService)
    {
        if (ActionVariableResolver.TryNumber(value, out var number))
        {
            return number;
        }
        // Null and blank text give 0 rather than an error.
        var text = ActionVariableResolver.ToText(value);
        if (string.IsNullOrWhiteSpace(text))
        {
            return 0;
        }
        // Text that does not parse, such as an expression, is handed to the math service. The
        // result is used only when that call succeeds and gives something numeric.
        var calculated = mathService.CalculateExpression(text);
        if (calculated.Result == PelvevanActionResult.PelvevanActionsResults.Success
            && ActionVariableResolver.TryNumber(calculated.ResultObject, out number))
        {
            return number;
        }
        throw new InvalidOperationException($"'{text}' is not a number.");
    }

    private static decimal RunNumber(SetNumberVaribaleItem item, IAction action, IMathService mathService, ActionVariable current)
    {
        var value = Number(Start(item, action, current), mathService);
        foreach (var op in item.Operators ?? new List<SetNumberVariableOperator>())
        {
            var operandText = Operand(op.AdditionalInputs, 0, action);
            // The operand is read through a local function, so Floor, Ceiling and Abs never parse
            // it. A blank operand reads as 0: Add then adds nothing, while Divide and Modulo throw
            // DivideByZeroException.
            decimal Operand0() => Number(operandText, mathService);
            switch (op.OperatorType)
            {
                case SetNumberVariableOperationsTypes.Add:
                    value += Operand0();
                    break;
                case SetNumberVariableOperationsTypes.Subtract:
                    value -= Operand0();
                    break;
                case SetNumberVariableOperationsTypes.Multiply:
                    value *= Operand0();
                    break;
                case SetNumberVariableOperationsTypes.Divide:
                    value /= Operand0();
                    break;
                case SetNumberVariableOperationsTypes.Modulo:
                    value %= Operand0();
                    break;
                case SetNumberVariableOperationsTypes.Power:
                    // The power is computed in double, so digits beyond double precision are lost.
                    // A result outside decimal's range throws OverflowException on the cast back.
                    value = (decimal)Math.Pow((double)value, (double)Operand0());
                    break;
                case SetNumberVariableOperationsTypes.Round:
                    // A blank operand rounds to whole numbers. Otherwise the digits are clamped to
                    // decimal's limit of 0..28 and cut to an integer: with 2.345 and operand "2",
                    // the result is 2.35, since midpoints round away from zero.
                    int digits = string.IsNullOrWhiteSpace(operandText) ? 0 : (int)Math.Clamp(Operand0(), 0, 28);
                    value = Math.Round(value, digits, MidpointRounding.AwayFromZero);
                    break;
                case SetNumberVariableOperationsTypes.Floor:
                    value = Math.Floor(value);
                    break;
                case SetNumberVariableOperationsTypes.Ceiling:
                    value = Math.Ceiling(value);
                    break;
                case SetNumberVariableOperationsTypes.Abs:
                    value = Math.Abs(value);
                    break;
            }
        }
        return value;
    }

    private static DateTime RunDate(SetDateTimeVariableItem item, IAction action, ActionVariable current)
    {
        // Now uses local time. Manual uses the typed date only when one is set; otherwise, like
        // the other input types, it falls back to Start.
        object start = item.InputType switch
        {
            SetDateTimeInputType.Now => DateTime.Now,
            SetDateTimeInputType.Manual when item.Input?.DateTimeValue != null => item.Input.DateTimeValue.Value,
            _ => Start(item, action, current)
        };
        if (!ActionVariableResolver.TryDate(start, out var value))
        {
            throw new InvalidOperationException($"'{ActionVariableResolver.ToText(start)}' is not a date.");
        }
        foreach (var op in item.Operators ?? new List<SetDateTimeVariableOperator>())
        {
            var operandText = Operand(op.AdditionalInputs, 0, action);
            // An operand that is not a number becomes 0, so that operator leaves the date
            // unchanged.
            double amount = ActionVariableResolver.TryNumber(operandText, out var n) ? (double)n : 0;
            // AddMonth and AddYear cut the amount to an integer, so 1.9 adds one month. AddWeek
            // with 2 adds 14 days, and Date keeps the day but drops the time.
            value = op.OperatorType switch
            {
                SetDateTimeVariableOperationType.AddSecond => value.AddSeconds(amount),
                SetDateTimeVariableOperationType.AddMinute => value.AddMinutes(amount),
                SetDateTimeVariableOperationType.AddHour => value.AddHours(amount),
                SetDateTimeVariableOperationType.AddDay => value.AddDays(amount),
                SetDateTimeVariableOperationType.AddWeek => value.AddDays(amount * 7),
                SetDateTimeVariableOperationType.AddMonth => value.AddMonths((int)amount),
                SetDateTimeVariableOperationType.AddYear => value.AddYears((int)amount),
                SetDateTimeVariableOperationType.Date => value.Date,
                _ => value
            };
        }
        return value;
    }

    /// <summary>
    /// A new list holds the element values; an update inserts the element values, replaces the
    /// elements that meet the conditions with the input (or the first element value), or deletes
    /// the elements that meet the conditions.
    /// </summary>
    private static object RunArray(SetArrayVariableOperator item, IAction action, ActionVariable current)
    {
        bool strings = item.SetListVariableType == SetListVariableTypes.Strings;
        // Element values are read once, before any operator runs, as text when the list holds
        // strings.
        var elements = (item.InputFields ?? new List<PelvevanParameter>())
            .Select(field => strings ? ActionVariableResolver.GetText(field, action) : ActionVariableResolver.GetValue(field, action))
            .ToList();

        // An update starts from the current variable's items; with no current variable it starts
        // from an empty list.
        var list = item.IsUpdate ? ActionVariableResolver.Items(current?.Variable).ToList() : new List<object>();
        // A new list ignores the operator type and simply holds the element values.
        if (!item.IsUpdate || item.ArrayOperatorType == SetListVariableOperator.Insert)
        {
            list.AddRange(elements);
        }
        else if (item.ArrayOperatorType == SetListVariableOperator.Update)
        {
            // The replacement is the item's own input when it has one, else the first element
            // value, or null when there are no elements.
            var replacement = HasInput(item.Input)
                ? (strings ? ActionVariableResolver.GetText(item.Input, action) : ActionVariableResolver.GetValue(item.Input, action))
                : elements.FirstOrDefault();
            for (int i = 0; i < list.Count; i++)
            {
                // Each element is tested on its own, passed as the item the conditions compare
                // against.
                if (ConstraintEvaluator.EvaluateOr(item.OrConstraint, action, item: list[i], hasItem: true))
                {
                    list[i] = replacement;
                }
            }
        }
        else
        {
            // Any operator other than Insert or Update removes every element that meets the
            // conditions.
            list.RemoveAll(element => ConstraintEvaluator.EvaluateOr(item.OrConstraint, action, item: element, hasItem: true));
        }

        // For a string list every element is turned into text, including those carried over from
        // the current value.
        return strings ? list.Select(ActionVariableResolver.ToText).ToList() : list;
    }
}
