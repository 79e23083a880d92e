/*
 * Evaluates an expression by calling Compute on an empty DataTable and wraps the outcome in a
 * PelvevanActionResult. Empty or blank input, and any exception thrown by the engine, become a
 * Failed result carrying a single error message.
 */
using System;
using System.Data;
using Pelvevan.Core;

namespace Pelvevan.Services;

/// <summary>
/// Evaluates with System.Data's expression engine (DataTable.Compute): numbers, + - * / %,
/// parentheses, comparisons and its functions (e.g. IIF, LEN, SUBSTRING).
/// </summary>
public class MathService : IMathService
{
    public PelvevanActionResult CalculateExpression(string expression)
    {
        var result = new PelvevanActionResult();
        if (string.IsNullOrWhiteSpace(expression))
        {
            result.Result = PelvevanActionResult.PelvevanActionsResults.Failed;
            result.Errors.Add(new Error { ErrorType = ErrorType.Error, Message = "The expression is empty." });
            return result;
        }

        try
        {
            using var table = new DataTable();
            var value = table.Compute(expression, null);
            // A DBNull from Compute is passed on as null, so callers only have to test for null.
            result.ResultObject = value is DBNull ? null : value;
        }
        catch (Exception e)
        {
            result.Result = PelvevanActionResult.PelvevanActionsResults.Failed;
            result.Errors.Add(new Error { ErrorType = ErrorType.Error, Message = e.Message });
        }
        return result;
    }
}
