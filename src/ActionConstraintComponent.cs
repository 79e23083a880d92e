/*
 * Shows a validation-backed editor for one action's constraint lists. On each parameter update,
 * OnParametersSet builds an EditContext for the action, hooks HandleValidationRequested to it and
 * creates a message store on that context. The render wraps an EditForm around
 * ConstraintsListComponent and cascades the context and store to it by name. A user action shows
 * either its visibility or its enable constraints, chosen by IsVisibleConstraint, and other
 * actions with where constraints show those. On submit the store is cleared and validation runs,
 * which calls the handler to flag constraints whose property name is blank.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions;

public class ActionConstraintComponent : PelvevanSolutionComponentBase
{
    /// <summary>
    /// Created in OnParametersSet, then given to the form and cascaded to children; it stays null
    /// while Action is null.
    /// </summary>
    private EditContext? editContext;
    /// <summary>
    /// Bound to editContext; it holds the blank-field messages that HandleValidationRequested adds
    /// and Submit clears.
    /// </summary>
    private ValidationMessageStore? messageStore;

    /// <summary>
    /// True selects a user action's visibility constraints and false its enable constraints; other
    /// action types ignore it.
    /// </summary>
    [Parameter]
    public bool IsVisibleConstraint { get; set; }

    [Parameter]
    public IAction? Action { get; set; }

    /// <summary>
    /// Given to the constraints list as the source entity, and for user actions also as the target
    /// entity.
    /// </summary>
    [Parameter]
    public Pelvevan.Models.EditModel.BusinessEntity.BusinessEntityEditModel? SelectedBSE { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The layout is a fixed-layout table with one row and one two-column cell holding the
        // whole form.
        builder.OpenElement(0, "table");
        builder.AddAttribute(1, "class", "table table-sm p-2 w-100 table-valign-center");
        builder.AddAttribute(2, "style", "table-layout:fixed;");
        builder.OpenElement(3, "tbody");
        builder.OpenElement(4, "tr");
        builder.OpenElement(5, "td");
        builder.AddAttribute(6, "colspan", "2");

        // OnSubmit is used rather than OnValidSubmit, so Submit runs on every submit and calls
        // Validate itself.
        builder.OpenComponent<EditForm>(7);
        builder.AddComponentParameter(8, "EditContext", editContext);
        builder.AddComponentParameter(9, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, Submit));
        builder.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            // Adds attribute-based validation to the same context that the custom blank-field
            // messages use.
            formBuilder.OpenComponent<DataAnnotationsValidator>(11);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(12, "\n                    ");

            // The value is cascaded by name, so a descendant receives it only through a cascading
            // parameter named EditContext; the store below likewise needs the name MessageStore.
            formBuilder.OpenComponent<CascadingValue<EditContext>>(13);
            formBuilder.AddComponentParameter(14, "Name", "EditContext");
            formBuilder.AddComponentParameter(15, "Value", editContext);
            formBuilder.AddComponentParameter(16, "ChildContent", (RenderFragment)(contextBuilder =>
            {
                contextBuilder.OpenComponent<CascadingValue<ValidationMessageStore>>(17);
                contextBuilder.AddComponentParameter(18, "Name", "MessageStore");
                contextBuilder.AddComponentParameter(19, "Value", messageStore);
                contextBuilder.AddComponentParameter(20, "ChildContent", (RenderFragment)(storeBuilder =>
                {
                    // A user action always takes this branch, because the where-constraint branch
                    // is only reached through the else.
                    if (Action is UserAction actionUser)
                    {
                        // Exactly one of the two lists is shown per instance, depending on
                        // IsVisibleConstraint.
                        if (IsVisibleConstraint && actionUser.VisibleConstraints != null)
                        {
                            storeBuilder.OpenComponent<ConstraintsListComponent>(21);
                            storeBuilder.AddComponentParameter(22, "Title", "Visibility Conditions");
                            storeBuilder.AddComponentParameter(23, "DoubleSideCompare", true);
                            // The strings Constratins and TargetBse must match the child's
                            // parameter names as spelled, because Blazor sets component parameters
                            // by name.
                            storeBuilder.AddComponentParameter(24, "Constratins", actionUser.VisibleConstraints);
                            storeBuilder.AddComponentParameter(25, "SourceBSE", SelectedBSE);
                            storeBuilder.AddComponentParameter(26, "TargetBse", SelectedBSE);
                            storeBuilder.CloseComponent();
                        }

                        if (!IsVisibleConstraint && actionUser.EnableConstraints != null)
                        {
                            storeBuilder.OpenComponent<ConstraintsListComponent>(27);
                            storeBuilder.AddComponentParameter(28, "Title", "Enable Conditions");
                            storeBuilder.AddComponentParameter(29, "DoubleSideCompare", true);
                            storeBuilder.AddComponentParameter(30, "Constratins", actionUser.EnableConstraints);
                            storeBuilder.AddComponentParameter(31, "SourceBSE", SelectedBSE);
                            storeBuilder.AddComponentParameter(32, "TargetBse", SelectedBSE);
                            storeBuilder.CloseComponent();
                        }
                    }
                    else if (Action is IActionWhereConstraints whereAction)
                    {
                        if (whereAction.WhereConstraints != null)
                        {
                            // No DoubleSideCompare or TargetBse is passed here, so the child keeps
                            // its own defaults for those.
                            storeBuilder.OpenComponent<ConstraintsListComponent>(33);
                            storeBuilder.AddComponentParameter(34, "Title", "Where Constraint");
                            storeBuilder.AddComponentParameter(35, "Constratins", whereAction.WhereConstraints);
                            storeBuilder.AddComponentParameter(36, "SourceBSE", SelectedBSE);
                            storeBuilder.CloseComponent();
                        }
                    }
                }));
                contextBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // These close td, tr, tbody and table, in reverse order of opening.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Runs on every parameter update, so each update replaces the context and store with new ones
    /// bound to the current action and attaches the handler to the new context.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Action != null)
        {
            if (Action is UserAction actionUser)
            {
                // These five types are listed by name; any other non-null action gets a context
                // built on the action itself.
                this.editContext = new EditContext(actionUser);
            }
            else
            {
                if (Action is GetEntityAction getEntityAction)
                {
                    this.editContext = new EditContext(getEntityAction);
                }
                else
                {
                    if (Action is GetEntityListAction getEntityListAction)
                    {
                        this.editContext = new EditContext(getEntityListAction);
                    }
                    else
                    {
                        if (Action is UpdateEntityListAction updateListAction)
                        {
                            this.editContext = new EditContext(updateListAction);
                        }
                        else
                        {
                            if (Action is DeleteEntityListAction deleteListAction)
                            {
                                this.editContext = new EditContext(deleteListAction);
                            }
                            else
                            {
                                this.editContext = new EditContext(Action);
                            }
                        }
                    }
                }
            }
            // The store is created on this same context, so messages the handler adds count in its
            // validation results and in what the form shows.
            this.editContext.OnValidationRequested += HandleValidationRequested;
            this.messageStore = new ValidationMessageStore(this.editContext);
        }
    }

    public void Submit(EditContext context)
    {
        // Old messages are cleared first so that fixed constraints lose their errors; Validate
        // then raises OnValidationRequested, which refills the store, and returns true only when
        // the context holds no messages at all.
        this.messageStore?.Clear();
        if (context.Validate())
        {

        }
    }

    /// <summary>
    /// Runs from EditContext.Validate. For a user action it checks both the visibility and the
    /// enable lists regardless of IsVisibleConstraint; for the four entity action types named below
    /// it checks WhereConstraints; any other type adds nothing.
    /// </summary>
    private void HandleValidationRequested(object? sender, ValidationRequestedEventArgs args)
    {
        if (Action is UserAction actionUser)
        {
            foreach (var con in actionUser.VisibleConstraints.Constraint)
            {
                if (string.IsNullOrWhiteSpace(con.PropertyName))
                {
                    // The message is keyed to the PropertyName field of this constraint object, so
                    // a validation message bound to that field shows it; for example, a name of "
                    // " counts as blank and yields "Field cannot be empty!".
                    messageStore?.Add(() => con.PropertyName, "Field cannot be empty!");
                }
            }
            foreach (var con in actionUser.EnableConstraints.Constraint)
            {
                if (string.IsNullOrWhiteSpace(con.PropertyName))
                {
                    messageStore?.Add(() => con.PropertyName, "Field cannot be empty!");
                }
            }
        }
        else
        {
            // The checks below mirror the type chain in OnParametersSet, one WhereConstraints loop
            // per listed type.
            if (Action is GetEntityAction getEntityAction)
            {
                foreach (var con in getEntityAction.WhereConstraints.Constraint)
                {
                    if (string.IsNullOrWhiteSpace(con.PropertyName))
                    {
                        messageStore?.Add(() => con.PropertyName, "Field cannot be empty!");
                    }
                }
            }
            else
            {
                if (Action is GetEntityListAction getEntitieListAction)
                {
                    foreach (var con in getEntitieListAction.WhereConstraints.Constraint)
                    {
                        if (string.IsNullOrWhiteSpace(con.PropertyName))
                        {
                            messageStore?.Add(() => con.PropertyName, "Field cannot be empty!");
                        }
                    }
                }
                else
                {
                    if (Action is UpdateEntityListAction updateEntitieAction)
                    {
                        foreach (var con in updateEntitieAction.WhereConstraints.Constraint)
                        {
                            if (string.IsNullOrWhiteSpace(con.PropertyName))
                            {
                                messageStore?.Add(() => con.PropertyName, "Field cannot be empty!");
                            }
                        }
                    }
                    else
                    {
                        if (Action is DeleteEntityListAction deleteEntitieAction)
                        {
                            foreach (var con in deleteEntitieAction.WhereConstraints.Constraint)
                            {
                                if (string.IsNullOrWhiteSpace(con.PropertyName))
                                {
                                    messageStore?.Add(() => con.PropertyName, "Field cannot be empty!");
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
