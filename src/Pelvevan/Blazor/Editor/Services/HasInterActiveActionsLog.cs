/*
 * Pairs a found interactive action with the method containing it.
 */
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Services
{
    public class HasInterActiveActionsLog
    {
        public IAction Action { get; set; }
        public MethodAction ParentAction { get; set; }
    }
}
