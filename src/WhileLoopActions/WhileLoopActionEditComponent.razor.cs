/*
 * Edits the OrConstraint list of a WhileLoopAction inside a card. An "Add Constraint" button
 * appends an empty ConstraintsEditModel. Each entry is rendered as an OrConstraintComponent, with
 * an "Or" label between consecutive entries. OnParametersSet ensures a non-null action has at
 * least one entry before rendering. Deleting an entry removes it from the list and re-renders.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.ViewModels;

namespace Pelvevan.Blazor.Editor.Components.Actions.WhileLoopActions
{
    /// <summary>
    /// A joined edit component for the Or-constraint components.
    /// </summary>
    public class WhileLoopActionEditComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// The while-loop action whose conditions are edited.
        /// </summary>
        [Parameter] public WhileLoopAction WhileLoopAction { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.AddMarkupContent(2, "<div class=\"card-header\"><div><label>Conditions :</label></div></div>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-element");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class");
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "class", "btn btn-sm btn-success");
            // Appends directly to the action's list. The re-render Blazor performs after the event
            // shows the new OrConstraintComponent.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => WhileLoopAction.OrConstraint.Add(new ConstraintsEditModel())));
            builder.AddContent(10, "Add Constraint");
            builder.CloseElement();
            builder.CloseElement();

            foreach (var cons in WhileLoopAction.OrConstraint)
            {
                // Adds a separator before every entry except the first, so three constraints
                // produce two "Or" labels. The test uses reference identity, not equality.
                if (!ReferenceEquals(WhileLoopAction.OrConstraint.First(), cons))
                {
                    builder.AddMarkupContent(11, "<div class=\"d-flex justify-content-center align-items-center m-2\"><div style=\"font-size:17px;\"><strong>Or</strong></div></div>");
                }

                builder.OpenComponent<OrConstraintComponent>(12);
                // Passes no DataSource, so OrConstraintComponent takes its entity branch with null
                // SBE and TargetSbe. Its EditContext model is this while-loop action.
                builder.AddComponentParameter(13, "Action", (IAction)WhileLoopAction);
                builder.AddComponentParameter(14, "DoubleSideCompare", true);
                builder.AddComponentParameter(15, "Constraints", cons);
                // Each iteration captures its own cons, so every delete callback removes the entry
                // it was rendered with.
                builder.AddComponentParameter(16, "OnConstraintDelete", EventCallback.Factory.Create(this, () => HandleDelete(cons)));
                builder.AddComponentParameter(17, "Title", "Where condition");
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            if (WhileLoopAction != null)
            {
                // Seeds one empty constraint only when the list is null or empty. Deleting the
                // last entry leaves an empty list until parameters are set again.
                if (WhileLoopAction.OrConstraint == null || WhileLoopAction.OrConstraint.Count == 0)
                {
                    WhileLoopAction.OrConstraint ??= new();
                    WhileLoopAction.OrConstraint.Add(new ConstraintsEditModel());
                }
            }
        }

        private void HandleDelete(ConstraintsEditModel constraint)
        {
            // Removes the first entry that List.Remove considers equal. The explicit
            // StateHasChanged re-renders this component, since the delete arrives through a
            // child's callback.
            WhileLoopAction.OrConstraint.Remove(constraint);
            StateHasChanged();
        }
    }
}
