/*
 * Renders the edit card for an action that depends on a loop, so the user can choose which
 * enclosing loop it targets. OnParametersSet collects the loops in the action's chain into
 * LoopActions. BuildRenderTree binds those loops to a dropdown, and the choice is written straight
 * into the action's LoopTarget.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.DropDowns;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.BreakAndContinueActions
{
    public class LoopBreakEditComponent: PelvevanSolutionComponentBase
    {
        [Parameter]
        public ILoopDependable LoopDependableAction
        {
            get;
            set;
        }
        /// <summary>
        /// The list is rebuilt on every parameter update, so the dropdown follows the current
        /// chain. The parameter must also be an IAction, because GetLoopsInChain is called on the
        /// cast result and fills the list passed by ref.
        /// </summary>
        protected override void OnParametersSet()
        {
            var loopAction = LoopDependableAction as IAction;
            var loopActions = new List<LoopAction>();
            loopAction.GetLoopsInChain(ref loopActions);
            LoopActions = loopActions;
        }
        /// <summary>
        /// This is the dropdown's data source, and OnParametersSet replaces it as a whole each
        /// time.
        /// </summary>
        private List<LoopAction> LoopActions { get; set; } = new List<LoopAction>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.AddMarkupContent(2, "<div class=\"card-header\"><div><label>Target loop</label></div></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-element");
            builder.OpenElement(5, "div");
            builder.OpenComponent<SfDropDownList<string, LoopAction>>(6);
            builder.AddComponentParameter(7, "DataSource", (IEnumerable<LoopAction>)LoopActions);
            builder.AddComponentParameter(8, "Value", LoopDependableAction.LoopTarget);
            builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => LoopDependableAction.LoopTarget = value));
            builder.AddComponentParameter(10, "ValueExpression", (Expression<Func<string>>)(() => LoopDependableAction.LoopTarget));
            // The field settings show each LoopAction's Name as text and use its ActionId as the
            // value, so LoopTarget ends up holding the chosen loop's ActionId string.
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(inner =>
            {
                inner.OpenComponent<DropDownListFieldSettings>(12);
                inner.AddComponentParameter(13, "Text", "Name");
                inner.AddComponentParameter(14, "Value", "ActionId");
                inner.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

    }
}
