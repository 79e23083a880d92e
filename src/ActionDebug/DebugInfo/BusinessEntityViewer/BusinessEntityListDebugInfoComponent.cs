using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Models;
using Pelvevan.BusinessEntities;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.BusinessEntityViewer
{
    /// <summary>
    /// BusinessEntityListDebugInfoComponent is a Blazor component responsible for displaying a list of BusinessEntities.
    /// It provides a visual representation of the list of BusinessEntities and allows the user to interact with the entities in a debug context.
    /// </summary>
    /// <code>
    /// <BusinessEntityListDebugInfoComponent ActionVariable="actionVariable" />
    /// </code>
    public class BusinessEntityListDebugInfoComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// ActionVariable represents a prameter value passed into a debug action. This represents the Widget.BindingValue passed in, and the Value on the debug action.
        /// </summary>
        [Parameter] public ActionVariable ActionVariable { get; set; }

        bool showDialog;

        /// <summary>
        /// BusinessEntityList is the object that contains the collection of BusinessEntities that the user wants to debug.
        /// </summary>
        PelvevanBusinessEntityList businessEntityList;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "hand");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showDialog = true));
            if (businessEntityList != null)
            {
                // For example, a list configured for "Customer" that holds 3 items reads "Customer
                // (3)".
                builder.AddContent(3, $"{businessEntityList.Configuration.PelvevanBusinessEntityName} ({businessEntityList.Count})");
            }
            else
            {
                // Shown when the variable was not a PelvevanBusinessEntityList, or no parameters
                // have been set yet.
                builder.AddMarkupContent(4, "<i>Sbe not found!</i>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(5, "\n");

            builder.OpenComponent<SfDialog>(6);
            builder.AddComponentParameter(7, "IsModal", true);
            builder.AddComponentParameter(8, "Height", "80vh");
            builder.AddComponentParameter(9, "Width", "80vw");
            builder.AddComponentParameter(10, "ShowCloseIcon", true);
            // Visible and VisibleChanged keep showDialog matched to the dialog's own open state.
            builder.AddComponentParameter(11, "Visible", showDialog);
            builder.AddComponentParameter(12, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showDialog = value));
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(14);
                dialogBuilder.AddAttribute(15, "Content", (RenderFragment)(contentBuilder =>
                {
                    // Each list item becomes its own root viewer, which builds its own tree model
                    // from item.Data.
                    if (businessEntityList == null)
                    {
                        return;
                    }
                    foreach (PelvevanBusinessEntity item in businessEntityList)
                    {
                        contentBuilder.OpenComponent<DebugBusinessEntityDataViewer>(16);
                        // item.Data may be null; the child viewer then gets a null entity and a
                        // null display text.
                        contentBuilder.AddComponentParameter(17, "BusinessEntity", item.Data);
                        contentBuilder.AddComponentParameter(18, "DisplayText",
                            string.IsNullOrEmpty(item.Data?.DisplayText) ? item.Data?.Configuration.Name : item.Data?.DisplayText);
                        contentBuilder.CloseComponent();
                    }
                }));
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(19, "\n    ");
                dialogBuilder.OpenComponent<DialogEvents>(20);
                dialogBuilder.AddComponentParameter(21, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, () => showDialog = false));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// OnParametersSet is a Blazor lifecycle method that is called when the component's parameters are set.
        /// It determines if the ActionVariable's Variable is a BusinessEntityList and sets it if it is.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Only a PelvevanBusinessEntityList replaces the field; any other variable keeps the
            // previous list.
            if (ActionVariable.Variable is PelvevanBusinessEntityList list)
            {
                businessEntityList = list;
            }
        }
    }
}
