/*
 * Renders a draggable palette entry for the action type TAction in the node graph editor, or
 * nothing when the entry should be hidden. On every render IsVisible checks a throwaway TAction
 * against the cascaded search text and the editor's main action. Starting a drag asks the cascaded
 * NodeGraphEditState to begin a new-item drag. Ending the drag reports cancellation to that same
 * state. The entry shows ChildContent when given, otherwise the plain Content text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Blazor.Editor.Models;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Blazored.Toast.Services;
using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Popups;
using Pelvevan.Blazor.Editor.Components.Actions.NodeGraph;

namespace Pelvevan.Blazor.Editor.Components.Actions.NodeGraph
{
    public class NewActionButton<TAction> : PelvevanSolutionComponentBase where TAction : IAction
    {
        [Parameter]
        public string CssClass { get; set; }

        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState NodeGraphEditState { get; set; }

        [CascadingParameter(Name = "SearchItem")]
        public string SearchItem { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Content { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning before OpenElement leaves the render tree empty, so a hidden entry
            // produces no markup.
            if (!IsVisible())
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "new-action-item " + CssClass);
            // Cancelling dragover in the browser lets the element accept drops; the drop event
            // itself is then default-prevented and stopped from bubbling.
            builder.AddAttribute(2, "ondragover", "event.preventDefault()");
            builder.AddEventPreventDefaultAttribute(3, "ondrop", true);
            builder.AddAttribute(4, "ondragend", EventCallback.Factory.Create<DragEventArgs>(this, () => NodeGraphEditState.DragCanceled()));
            builder.AddEventStopPropagationAttribute(5, "ondrop", true);
            builder.AddEventStopPropagationAttribute(6, "ondrag", true);
            // Only the action type is passed, and the editor state decides what to create from it.
            builder.AddAttribute(7, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => NodeGraphEditState.DragNewItem<TAction>()));
            builder.AddAttribute(8, "draggable", "true");
            // Each branch has its own sequence number so Blazor's diffing treats the two kinds of
            // content as distinct.
            if (ChildContent != null)
                builder.AddContent(9, ChildContent);
            else
                builder.AddContent(10, Content);
            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
        }

        /// <summary>
        /// Uses the main action parameters as well as the search parameter to check if the component should be visible
        /// </summary>
        private bool IsVisible()
        {
            // A fresh instance is built each render only to test its runtime type and interfaces,
            // so TAction needs a public parameterless constructor.
            var action = Activator.CreateInstance<TAction>();
            // A non-empty search overrides every other rule. The match is a case-insensitive
            // substring test on the type name, and only the search text is trimmed, so " loop "
            // matches LoopAction.
            if(!string.IsNullOrEmpty(SearchItem))
            {
                var typeName = action.GetType().Name;
                return typeName.ToLower().Contains(SearchItem.ToLower().Trim());
            }
            else if(action is ILoopDependable)
            {
                var a = NodeGraphEditState.MainAction as IAction;
                if (a.IsTypeInChain<LoopAction>())
                    return true;
                else
                    return false;
            }
            else if (action is ReturnAction)
            {
                var a = NodeGraphEditState.MainAction as IAction;
                if (a.IsTypeInChain<MethodAction>())
                    return true;
                else
                    return false;
            }
            else if (NodeGraphEditState.MainAction is BackgroundAction)
            {
                if (action is IUserInteractive)
                    return false;
                else
                    return true;
            }
            else
            {
                // A method that is not user-interactive hides interactive actions, while any other
                // main action shows everything.
                if (NodeGraphEditState.MainAction is MethodAction methodAction && !methodAction.IsUserInteractive)
                {
                    if (action is IUserInteractive)
                        return false;
                    else
                        return true;
                }
                else
                    return true;
            }
        }

    }
}
