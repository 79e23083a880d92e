/*
 * Renders a row of small status icons for one action card, each a fixed HTML snippet shown only
 * when the matching setting of the bound action is on. The render method tests the action against
 * several action types and interfaces in turn and adds the icons in a fixed order. Two private
 * helpers hide the per-type lookup of the suppress-error and suppress-notification flags and
 * return false for types that lack them. Nothing is cached, so the icons follow the action's
 * current values on each render.
 */
using Pelvevan.Models.Actions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Pelvevan.Blazor.Editor.Components.Actions;

public class ActionCardIconListComponent : PelvevanSolutionComponentBase
{
    /// <summary>
    /// The action whose settings are turned into icons; it is read afresh on every render.
    /// </summary>
    [Parameter]
    public IAction? Action { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // All icons go inside one div with the body-icons class; the CloseElement at the end of
        // the method pairs with this open.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "body-icons");

        // Only null and empty are excluded, so a description made only of spaces still shows the
        // comment icon.
        if (!string.IsNullOrEmpty(Action.Description))
        {
            // Sequence numbers 2 to 12 are each tied to one source location so Blazor can diff
            // renders; a new icon needs its own unused number rather than a reused one.
            builder.AddMarkupContent(2, "<div class=\"d-flex\" style=\"margin:0 5px 0 5px;cursor:pointer;\" title=\"Description\"><i class=\"fas fa-comment-dots\" style=\"color:#87c687\"></i></div>");
        }

        if (Action is IStartingAction startingAction)
        {
            // Both branches use the same icon and title and differ only in colour, yellowgreen
            // versus gray, so every starting action shows this icon whether or not it is
            // published.
            if (startingAction.Published)
            {
                builder.AddMarkupContent(3, "<div class=\"d-flex\" style=\"margin:0 5px 0 5px;cursor:pointer;\" title=\"Published\"><i class=\"far fa-dot-circle\" style=\"color:yellowgreen\"></i></div>");
            }
            else
            {
                builder.AddMarkupContent(4, "<div class=\"d-flex\" style=\"margin:0 5px 0 5px;cursor:pointer;\" title=\"Published\"><i class=\"far fa-dot-circle\" style=\"color:gray\"></i></div>");
            }

            if (startingAction.CancelOnError)
            {
                builder.AddMarkupContent(5, "<div class=\"d-flex\" style=\"margin:0 5px 0 5px;cursor:pointer;\" title=\"Cancel On Errors\"><i class=\"fas fa-power-off\" style=\"color:#c63535\"></i></div>");
            }
        }

        // This is a separate test rather than an else, so an action that matches both the starting
        // and the user type shows both groups of icons.
        if (Action is UserAction userAction)
        {
            // A null list and an empty list both hide the eye icon; at least one entry is needed
            // to show it.
            if (userAction.VisibleConstraints.Constraint != null && userAction.VisibleConstraints.Constraint.Count > 0)
            {
                builder.AddMarkupContent(6, "<div class=\"d-flex\" style=\"margin:0 5px 0 5px;cursor:pointer;\" title=\"Visibility Constraints\"><i class=\"far fa-eye\" style=\"color:yellowgreen\"></i></div>");
            }

            if (userAction.EnableConstraints.Constraint != null && userAction.EnableConstraints.Constraint.Count > 0)
            {
                builder.AddMarkupContent(7, "<div class=\"d-flex\" style=\"margin:0 5px 0 5px;cursor:pointer;\" title=\"Enable Constraints\"><i class=\"fas fa-check-square\" style=\"color:royalblue\"></i></div>");
            }

            if (userAction.AllowCancel)
            {
                builder.AddMarkupContent(8, "<div class=\"d-flex\" style=\"margin:0 5px 0 5px;cursor:pointer;\" title=\"Allow cancel\"><i class=\"fas fa-ban\" style=\"color:#b1551b\"></i></div>");
            }

            if (userAction.AllowBulk)
            {
                builder.AddMarkupContent(9, "<div class=\"d-flex\" style=\"margin:0 5px 0 5px;cursor:pointer;\" title=\"Allow bulk\"><i class=\"fas fa-list-alt\" style=\"color:seagreen\"></i></div>");
            }
        }

        // Comes after the type-specific blocks, so for the entity action types the suppress icons
        // always sit after any earlier icons.
        if (IsEntityActionSuppressError())
        {
            builder.AddMarkupContent(10, "<div class=\"d-flex\" style=\"margin:0 5px 0 5px;cursor:pointer;\" title=\"Suppress Error\"><i class=\"fas fa-bell-slash\" style=\"color:#ee3737\"></i></div>");
        }

        if (IsEntitySuppressNotification())
        {
            builder.AddMarkupContent(11, "<div class=\"d-flex\" style=\"margin:0 5px 0 5px;cursor:pointer;\" title=\"Suppress Notification\"><i class=\"fas fa-comment-slash\" style=\"color:coral\"></i></div>");
        }

        // The yellow check icon here and the blue one for enable constraints share a glyph and
        // differ only in colour and title.
        if (Action is IActionOrConstraints orConstraintsAction)
        {
            if (orConstraintsAction.OrConstraint != null && orConstraintsAction.OrConstraint.Count > 0)
            {
                builder.AddMarkupContent(12, "<div class=\"d-flex\" style=\"margin:0 5px 0 5px;cursor:pointer;\" title=\"Has Constraints\"><i class=\"fas fa-check-square\" style=\"color:#d4d420\"></i></div>");
            }
        }

        builder.CloseElement();
    }

    #region private methods

    /// <summary>
    /// Tests the action against eight entity and lookup action types in order and returns the
    /// SuppressError flag of the first match; a null action or any other type falls through to
    /// false. For example, a CreateEntityAction with SuppressError set passes every earlier test
    /// and returns true from the last one.
    /// </summary>
    private bool IsEntityActionSuppressError()
    {
        if (Action is GetEntityAction getEntityAction)
        {
            return getEntityAction.SuppressError;
        }

        if (Action is GetEntityListAction getEntityListAction)
        {
            return getEntityListAction.SuppressError;
        }

        if (Action is UpdateEntityAction updateEntityAction)
        {
            return updateEntityAction.SuppressError;
        }

        if (Action is UpdateEntityListAction updateEntityListAction)
        {
            return updateEntityListAction.SuppressError;
        }

        if (Action is DeleteEntityAction deleteEntityAction)
        {
            return deleteEntityAction.SuppressError;
        }

        if (Action is DeleteEntityListAction deleteEntityListAction)
        {
            return deleteEntityListAction.SuppressError;
        }

        if (Action is GetLookupAction getLookupAction)
        {
            return getLookupAction.SuppressError;
        }

        if (Action is CreateEntityAction createEntityAction)
        {
            return createEntityAction.SuppressError;
        }

        else return false;
    }

    /// <summary>
    /// Same type chain as IsEntityActionSuppressError but reads SuppressNotification; a new action
    /// type with these flags must be added to both helpers for both icons to appear.
    /// </summary>
    private bool IsEntitySuppressNotification()
    {
        if (Action is GetEntityAction getEntityAction)
        {
            return getEntityAction.SuppressNotification;
        }

        if (Action is GetEntityListAction getEntityListAction)
        {
            return getEntityListAction.SuppressNotification;
        }

        if (Action is UpdateEntityAction updateEntityAction)
        {
            return updateEntityAction.SuppressNotification;
        }

        if (Action is UpdateEntityListAction updateEntityListAction)
        {
            return updateEntityListAction.SuppressNotification;
        }

        if (Action is DeleteEntityAction deleteEntityAction)
        {
            return deleteEntityAction.SuppressNotification;
        }

        if (Action is DeleteEntityListAction deleteEntityListAction)
        {
            return deleteEntityListAction.SuppressNotification;
        }

        if (Action is GetLookupAction getLookupAction)
        {
            return getLookupAction.SuppressNotification;
        }

        if (Action is CreateEntityAction createEntityAction)
        {
            return createEntityAction.SuppressNotification;
        }

        else return false;
    }
    #endregion

}
