/*
 * Collects the user-interactive actions of a method and, by following its method-caller actions,
 * of each method it reaches, adding one log entry per find to a list the caller supplies.
 * scannedMethodIds limits the recursion: each method id is recorded on entry, and a method already
 * in the list returns at once. Calls that form a cycle therefore end, and each method is scanned
 * at most once.
 */
using Pelvevan.Application;
using Pelvevan.Core;
using Pelvevan.Models.Actions;
using Pelvevan.Services;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Services
{
    public class ActionsValidationHandler : IActionsValidationHandler
    {
        private readonly IActionService actionService;

        public ActionsValidationHandler(IActionService actionService)
        {
            this.actionService = actionService;
        }

        /// <summary>
        /// Both lists are shared by all recursive calls. Example: if A calls B and B calls A, A is
        /// recorded and scanned, B is recorded and scanned, and the call back to A returns at once.
        /// </summary>
        public void ValidateMethodHasInteractiveActions(PelvevanSolution solution, MethodAction method, ref List<HasInterActiveActionsLog> resultLog, ref List<string> scannedMethodIds)
        {
            var result = new PelvevanActionResult();

            if (scannedMethodIds.Contains(method.ActionId))
            {
                return;
            }

            scannedMethodIds.Add(method.ActionId);

            var userInteractiveActions = method.GetChildrenOfType<Pelvevan.Models.Actions.IUserInteractive>();

            if (userInteractiveActions != null && userInteractiveActions.Count() > 0)
            {
                foreach (var action in userInteractiveActions)
                {
                    resultLog.Add(new HasInterActiveActionsLog()
                    {
                        Action = action as IAction,
                        ParentAction = method
                    });

                }
            }

            var methodCallerActions = method.GetChildrenOfType<Pelvevan.Models.Actions.MethodCallerAction>();

            if (methodCallerActions != null && methodCallerActions.Count() > 0)
            {
                foreach (var methodCallerAction in methodCallerActions)
                {
                    // Caller actions without a MethodId are skipped.
                    if (string.IsNullOrEmpty(methodCallerAction.MethodId)) continue;

                    var foundMethod = actionService.GetMethodAction(solution, methodCallerAction.MethodId, true);

                    // A caller whose method the solution no longer has is skipped as well.
                    if (foundMethod == null) continue;

                    // An interactive called method is logged under its caller and is then still
                    // scanned, so its own interactive children are logged with that method as
                    // their parent.
                    if (foundMethod.IsUserInteractive)
                    {
                        resultLog.Add(new HasInterActiveActionsLog()
                        {
                            Action = foundMethod,
                            ParentAction = method
                        });
                    }

                    ValidateMethodHasInteractiveActions(solution, foundMethod, ref resultLog, ref scannedMethodIds);
                }
            }
        }
    }
}
