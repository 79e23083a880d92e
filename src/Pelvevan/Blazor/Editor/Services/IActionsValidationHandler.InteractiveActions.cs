/*
 * Declares a validation of a method in a solution that appends to a shared result log and a list
 * of scanned method ids.
 */
using Pelvevan.Application;
using Pelvevan.BusinessEntities;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Services;

public partial interface IActionsValidationHandler
{
    void ValidateMethodHasInteractiveActions(PelvevanSolution solution, MethodAction method, ref List<HasInterActiveActionsLog> resultLog, ref List<string> scannedMethodIds);
}
