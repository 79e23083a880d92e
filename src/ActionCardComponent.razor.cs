/*
 * Renders the outer container of one action card in the node graph editor. It stacks the action
 * header, the card body and, only in debug mode, the debug panel, passing the same Action to each.
 * The container stops click and drag events from propagating, so interacting with the card does
 * not reach the elements around it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class ActionCardComponent : PelvevanSolutionComponentBase
    {
        #region Parameters
        [Parameter] public IAction Action { get; set; }
        [CascadingParameter(Name = "NodeGraphEditorState")] public Data.NodeGraphEditState NodeGraphEditorState { get; set; }
        /// <summary>
        /// Must be cascaded by an ancestor; BuildRenderTree reads DebugMode from it without a null
        /// check.
        /// </summary>
        [CascadingParameter(Name = "ActionDebugHandler")] public Services.ActionDebugHandler ActionDebugHandler { get; set; }
        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-graph-container");
            // Stops drag propagation twice: once with an inline browser handler attribute and once
            // with Blazor's stopPropagation flag for the same event.
            builder.AddAttribute(2, "ondrag", "event.stopPropagation()");
            builder.AddEventStopPropagationAttribute(3, "ondrag", true);
            builder.AddEventStopPropagationAttribute(4, "onclick", true);

            builder.OpenComponent<ActionHeader>(5);
            builder.AddComponentParameter(6, "Action", Action);
            builder.CloseComponent();
            builder.AddMarkupContent(7, "\n    ");

            builder.OpenComponent<ActionCardBodyComponent>(8);
            builder.AddComponentParameter(9, "Action", Action);
            builder.CloseComponent();

            // In debug mode the body hides its icon list, and this panel is appended below the
            // body instead.
            if (ActionDebugHandler.DebugMode)
            {
                builder.OpenComponent<ActionCardDebugComponent>(10);
                builder.AddComponentParameter(11, "Action", Action);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }
    }
}
