/*
 * Hands the parameter to ActionVariableResolver.GetText; a null parameter gives null without that
 * call.
 */
using Pelvevan.Core.BusinessControllers.Actions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Services;

public class ValueEvaluatorService : IValueEvaluatorService
{
    public string GetParameterValue(PelvevanParameter parameter, IAction action)
    {
        return parameter == null ? null : ActionVariableResolver.GetText(parameter, action);
    }
}
