/*
 * Wraps a ConstraintsListComponent in an EditForm that uses a private EditContext and
 * ValidationMessageStore. Both are cascaded to descendants under the names "EditContext" and
 * "MessageStore". The EditContext model is Action, or SBE, or a per-instance placeholder IfAction,
 * and the context is rebuilt only when that model reference changes. A non-empty DataSource
 * selects the data-source variant of the list; otherwise the list gets the source and target
 * business entities. Validation combines data annotations on the model with a custom rule: each
 * constraint with a blank PropertyName gets "Field cannot be empty!" in the message store. Dispose
 * detaches that rule from the context.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.ViewModels;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    /// <summary>
    /// OrConstraint class is used to handle all constraints on the Copy Action node.
    /// </summary>
    public class OrConstraintComponent : PelvevanSolutionComponentBase, IDisposable
    {
        /// <summary>
        /// Boolean value if component has a property dropdown.
        /// </summary>
        [Parameter]
        public bool HasProperty { get; set; } = true;

        /// <summary>
        /// Act as an interface for the copy action connected to the constraint.
        /// </summary>
        [Parameter]
        public IAction Action { get; set; }

        /// <summary>
        /// Constraint model for the logic of single constraint.
        /// </summary>
        [Parameter]
        public ConstraintsEditModel Constraints { get; set; }

        /// <summary>
        /// Constraint title.
        /// </summary>
        [Parameter]
        public string Title { get; set; }

        /// <summary>
        /// Event that triggers if delete button is clicked.
        /// </summary>
        [Parameter]
        public EventCallback OnConstraintDelete { get; set; }

        /// <summary>
        /// The source business entity.
        /// </summary>
        [Parameter]
        public BusinessEntityEditModel SBE { get; set; }

        /// <summary>
        /// The target business entity.
        /// </summary>
        [Parameter]
        public BusinessEntityEditModel TargetSbe { get; set; }

        /// <summary>
        /// Flag that determines if the user can choose if the action should be performed if true or false.
        /// </summary>
        [Parameter]
        public bool DoubleSideCompare { get; set; }

        /// <summary>
        /// Data source can either be a target or source BSE.
        /// </summary>
        [Parameter]
        public List<string> DataSource { get; set; }

        /// <summary>
        /// Type map of the elements in the <see cref="DataSource"/> parameter.
        /// </summary>
        [Parameter]
        public IReadOnlyDictionary<string, string> DataSourceTypes { get; set; }

        /// <summary>
        /// List of the available data types that the combo boxes can display.
        /// </summary>
        [Parameter]
        public List<PelvevanComboBoxModel> DataTypeList { get; set; }

        /// <summary>
        /// Fixed table layout with a single cell spanning two columns, so the width of the nested
        /// list cannot widen the table.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "table table-sm p-2 w-100 table-valign-center");
            builder.AddAttribute(2, "style", "table-layout:fixed;");
            builder.OpenElement(3, "tbody");
            builder.OpenElement(4, "tr");
            builder.OpenElement(5, "td");
            builder.AddAttribute(6, "colspan", "2");

            builder.OpenComponent<EditForm>(7);
            // Passing EditContext instead of Model lets this component keep the same context and
            // message store across renders and attach its own validation handler.
            builder.AddComponentParameter(8, "EditContext", editContext);
            // With OnSubmit set, EditForm does not validate by itself, so Submit must call
            // Validate explicitly.
            builder.AddComponentParameter(9, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, Submit));
            // The context argument is ignored. The content uses the editContext field, which is
            // the same instance handed to the EditForm.
            builder.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderFormContent(RenderTreeBuilder builder)
        {
            // Adds attribute-based validation of the context model on top of the custom rule in
            // HandleValidationRequested.
            builder.OpenComponent<DataAnnotationsValidator>(11);
            builder.CloseComponent();

            // The cascades nest in this order: EditContext, then MessageStore, then the constraint
            // list. Descendants can then look up either value by name.
            builder.OpenComponent<CascadingValue<EditContext>>(13);
            builder.AddComponentParameter(14, "Name", "EditContext");
            builder.AddComponentParameter(15, "Value", editContext);
            builder.AddComponentParameter(16, "ChildContent", (RenderFragment)RenderMessageStoreCascade);
            builder.CloseComponent();
        }

        private void RenderMessageStoreCascade(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<ValidationMessageStore>>(17);
            builder.AddComponentParameter(18, "Name", "MessageStore");
            builder.AddComponentParameter(19, "Value", messageStore);
            builder.AddComponentParameter(20, "ChildContent", (RenderFragment)RenderConstraints);
            builder.CloseComponent();
        }

        private void RenderConstraints(RenderTreeBuilder builder)
        {
            // With no constraints, the form and validator still render, but the list does not.
            if (Constraints == null)
            {
                return;
            }

            // A non-empty DataSource selects the data-source variant. A null or empty list falls
            // through to the source/target entity variant.
            if (DataSource != null && DataSource.Count > 0)
            {
                builder.OpenComponent<ConstraintsListComponent>(21);
                builder.AddComponentParameter(22, "DoubleSideCompare", DoubleSideCompare);
                builder.AddComponentParameter(23, "HasProperty", HasProperty);
                builder.AddComponentParameter(24, "DataSource", DataSource);
                builder.AddComponentParameter(25, "DataSourceTypes", DataSourceTypes);
                builder.AddComponentParameter(26, "DataTypeList", DataTypeList);
                builder.AddComponentParameter(27, "Title", Title);
                // Parameter names are matched at runtime against the child's declared parameters,
                // so these string keys must stay spelled exactly as they are here.
                builder.AddComponentParameter(28, "Constratins", Constraints);
                builder.AddComponentParameter(29, "IsDeletable", true);
                // Deletion is not handled here. The click is relayed to the parent, which owns the
                // list the constraint belongs to.
                builder.AddComponentParameter(30, "OnConstraintDelete", EventCallback.Factory.Create(this, () => OnConstraintDelete.InvokeAsync()));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ConstraintsListComponent>(31);
                builder.AddComponentParameter(32, "DoubleSideCompare", DoubleSideCompare);
                builder.AddComponentParameter(33, "HasProperty", HasProperty);
                // In this branch the entity pair replaces DataSource: TargetSbe is passed as
                // TargetBse and SBE as SourceBSE.
                builder.AddComponentParameter(34, "TargetBse", TargetSbe);
                builder.AddComponentParameter(35, "DataTypeList", DataTypeList);
                builder.AddComponentParameter(36, "SourceBSE", SBE);
                builder.AddComponentParameter(37, "Title", Title);
                builder.AddComponentParameter(38, "Constratins", Constraints);
                builder.AddComponentParameter(39, "IsDeletable", true);
                builder.AddComponentParameter(40, "OnConstraintDelete", EventCallback.Factory.Create(this, () => OnConstraintDelete.InvokeAsync()));
                builder.CloseComponent();
            }
        }
        
        protected override void OnParametersSet()
        {
            // Picks the first non-null model. For example, with Action null and SBE set, the
            // context is built over SBE. With both null, it uses the same fallbackModel instance
            // each time.
            var target = (object)Action ?? (object)SBE ?? fallbackModel;
            // Reference equality (object ==) decides reuse. Re-rendering with the same model keeps
            // the existing context and its messages instead of discarding them.
            if (editContext != null && editContext.Model == target)
            {
                return;
            }

            if (editContext != null)
            {
                // Detaches from the old context before replacing it, so the old context no longer
                // calls into this component.
                editContext.OnValidationRequested -= HandleValidationRequested;
            }

            editContext = new EditContext(target);
            editContext.OnValidationRequested += HandleValidationRequested;
            // The message store is bound to the new context. Messages held in the old store go
            // with the old context.
            messageStore = new ValidationMessageStore(editContext);
        }

        /// <summary>
        /// Because this instance is fixed per component, a component with neither Action nor SBE
        /// keeps one stable model, and its context is not rebuilt on every parameter set.
        /// </summary>
        private readonly IfAction fallbackModel = new IfAction();

        public void Submit(EditContext context)
        {
            // Clears stale messages. Validate then raises OnValidationRequested, which runs
            // HandleValidationRequested and refills the store before the annotation results are
            // combined.
            messageStore?.Clear();

            bool formIsValid = context.Validate();
            if (!formIsValid)
                return;
        }

        // This method is attached to the OnValidationRequested event of the
        // private EditContext instance. It's triggered when context.Validate()
        // is called.
        private void HandleValidationRequested(
            object sender, ValidationRequestedEventArgs args)
        {
            // Each validation run starts empty, so the store reflects only the constraints that
            // currently fail.
            messageStore?.Clear();

            // A null model or null constraint list adds no custom messages, so only data
            // annotations can fail.
            if (Constraints?.Constraint == null) return;

            foreach (var con in Constraints.Constraint)
            {
                // Whitespace counts as empty. A PropertyName of "  " is reported exactly like null
                // or "".
                if (string.IsNullOrWhiteSpace(con.PropertyName))
                {
                    // The lambda identifies the field as PropertyName on that specific constraint
                    // object. Each message therefore attaches to the matching row's input, not to
                    // the context model.
                    messageStore?.Add(() => con.PropertyName, "Field cannot be empty!");
                }
            }
        }
        EditContext editContext;
        ValidationMessageStore messageStore;

        void IDisposable.Dispose()
        {
            // Unsubscribing here lets the context, which may be cascaded elsewhere, stop
            // referencing a disposed component.
            if (editContext != null) { editContext.OnValidationRequested -= HandleValidationRequested; }
        }
    }
}
