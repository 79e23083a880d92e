using Pelvevan.Core;

namespace Pelvevan.Services;

/// <summary>
/// Evaluates arithmetic written as text.
/// </summary>
public interface IMathService
{
    /// <summary>
    /// Success with the value in ResultObject, or Failed with the reason in Errors.
    /// </summary>
    PelvevanActionResult CalculateExpression(string expression);
}
