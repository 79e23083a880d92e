using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Services;

/// <summary>
/// Works out the value of an action's parameter against the variables the action holds while it
/// runs.
/// </summary>
public interface IValueEvaluatorService
{
    /// <summary>
    /// The parameter's value as text: a constant with its $$Parameter:x$$, $$Cascaded:x$$ and
    /// $$Index:x$$ references replaced by the variables' values, or the value of the variable a
    /// Variable parameter names. References to variables the action does not hold stay as written.
    /// </summary>
    string GetParameterValue(PelvevanParameter parameter, IAction action);
}
