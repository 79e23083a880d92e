using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Models;
using Pelvevan.BusinessEntities;
using Syncfusion.Blazor.Popups;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.BusinessEntityViewer
{
    /// <summary>
    /// BusinessEntityDebugInfoComponent is a Blazor component responsible for displaying debug information about a BusinessEntity.
    /// It provides a visual representation of the BusinessEntity's data and allows the user to interact with the entity in a debug context.
    /// </summary>
    public class BusinessEntityDebugInfoComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// ActionVariable represents a prameter value passed into a debug action. This represents the Widget.BindingValue passed in, and the Value on the debug action.
        /// </summary>
        [Parameter] public ActionVariable ActionVariable { get; set; }

        bool showDialog;

        /// <summary>
        /// BusinessEntity is the object that contains the data and properties that the user wants to debug.
        /// </summary>
        IBusinessEntity businessEntity;

        /// <summary>
        /// The clickable label and the dialog are siblings at the top level, so the dialog exists
        /// in the tree from the first render and only its Visible parameter changes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "hand");
            // Setting the flag from an EventCallback makes Blazor re-render this component, which
            // passes Visible = true to the dialog.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showDialog = true));
            if (businessEntity != null)
            {
                // An entity with no display text falls back to its configuration name, so the
                // label is never blank while an entity is present.
                if (string.IsNullOrEmpty(businessEntity.DisplayText))
                    builder.AddContent(3, businessEntity.Configuration.Name);
                else
                    builder.AddContent(4, businessEntity.DisplayText);
            }
            else
            {
                // Shown when the variable was not an IBusinessEntity, or no parameters have been
                // set yet.
                builder.AddMarkupContent(5, "<i>Sbe not found!</i>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(6, "\n");

            builder.OpenComponent<SfDialog>(7);
            builder.AddComponentParameter(8, "IsModal", true);
            builder.AddComponentParameter(9, "Height", "80vh");
            builder.AddComponentParameter(10, "Width", "80vw");
            builder.AddComponentParameter(11, "ShowCloseIcon", true);
            // Two-way binding by hand: Visible feeds the dialog and VisibleChanged writes the
            // dialog's own changes back, so closing from inside the dialog keeps showDialog in
            // step.
            builder.AddComponentParameter(12, "Visible", showDialog);
            builder.AddComponentParameter(13, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showDialog = value));
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(15);
                dialogBuilder.AddAttribute(16, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<DebugBusinessEntityDataViewer>(17);
                    contentBuilder.AddComponentParameter(18, "BusinessEntity", businessEntity);
                    // The null-conditional operators matter here because the dialog content can
                    // still be built while businessEntity is null.
                    contentBuilder.AddComponentParameter(19, "DisplayText",
                        string.IsNullOrEmpty(businessEntity?.DisplayText) ? businessEntity?.Configuration.Name : businessEntity?.DisplayText);
                    contentBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(20, "\n    ");
                dialogBuilder.OpenComponent<DialogEvents>(21);
                // Closed also clears the flag, so the next re-render does not reopen a dialog the
                // user has just dismissed.
                dialogBuilder.AddComponentParameter(22, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, () => showDialog = false));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// OnParametersSet is a Blazor lifecycle method that is called when the component's parameters are set.
        /// It determines if the ActionVariable's Variable is a BusinessEntity and sets it if it is.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Only an IBusinessEntity replaces the field; any other variable keeps the entity from
            // an earlier parameter set.
            if (ActionVariable.Variable is IBusinessEntity entity)
            {
                businessEntity = entity;
            }
        }
    }
}
