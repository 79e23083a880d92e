/*
 * Shows how many places use one method action and opens a modal dialog that lists them.
 * OnParametersSet loads the controllers and business entities from the injected edit services and
 * the dynamic menus and actions from the cascaded SolutionConfigurations. It hands them to the
 * action edit service, which returns five usage collections, and then sums their sizes.
 * BuildRenderTree uses that total to choose between a clickable count and a plain "No references"
 * label. It always renders an SfDialog whose visibility lives in showPopup, and it passes the five
 * collections to MethodUsedByList as the dialog content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Dashboard.Grid;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.Controller;
using Pelvevan.Models.PelvevanMenus;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.MethodActions
{
    public class MethodActionUsedByPopup : PelvevanSolutionComponentBase
    {
        [Inject]
        private IBusinessEntityEditService businessEES { get; set; }

        [Inject]
        private IPelvevanControllerEditService controllerEs { get; set; }

        [Inject]
        private IActionEditService actionEditService { get; set; }

        [Parameter]
        public MethodAction MethodAction { get; set; }

        [CascadingParameter(Name = "SolutionConfigurations")]
        public SolutionConfigurations SolutionConfigurations { get; set; }


        /// <summary>
        /// Whether the dialog is open. The count click sets it to true, and the dialog's
        /// VisibleChanged callback writes the dialog's own state back, for example false after the
        /// close icon or Escape, so the next render passes the right Visible value.
        /// </summary>
        private bool showPopup;
        /// <summary>
        /// Sum of the sizes of the five usage collections. The dictionaries count keys, not the
        /// items in their lists, so one controller key holding three subcontrollers adds 1.
        /// </summary>
        private int usedInTotal;

        private List<IAction> methodInActions = new();
        /// <summary>
        /// Keyed by controller name, with a list of subcontroller ids per key, as MethodUsedByList
        /// reads it.
        /// </summary>
        private Dictionary<string, List<string>> methodInSubcontrollers = new();
        /// <summary>
        /// Keyed by business entity, with values of the form "kind/name" that MethodUsedByList
        /// splits on '/'.
        /// </summary>
        private Dictionary<string, List<string>> methodInBSE = new();
        private List<string> methodIndDynamicMenus = new();
        private List<GridLayoutModel> methodInDashboards = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The count is clickable only when it is above zero, so with no references nothing
            // here can open the dialog.
            if (usedInTotal > 0)
            {
                builder.OpenElement(0, "small");
                builder.AddAttribute(1, "class", "pointer");
                builder.AddAttribute(2, "style", "color: gray; padding-left: 5px; ");
                // EventCallback.Factory with this as receiver re-renders the component after the
                // click, which passes Visible = true to the dialog.
                builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showPopup = true));
                builder.AddContent(4, usedInTotal);
                builder.AddContent(5, " References");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(6, "<small style=\"color: gray; padding-left: 5px; \">No references</small>");
            }

            // The dialog is rendered whatever the count; only showPopup decides whether it is
            // visible.
            builder.OpenComponent<SfDialog>(7);
            builder.AddComponentParameter(8, "ShowCloseIcon", true);
            builder.AddComponentParameter(9, "CloseOnEscape", true);
            builder.AddComponentParameter(10, "IsModal", true);
            builder.AddComponentParameter(11, "Width", "700px");
            builder.AddComponentParameter(12, "Visible", showPopup);
            builder.AddComponentParameter(13, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showPopup = value));
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(15);
                dialogBuilder.AddAttribute(16, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<MethodUsedByList>(17);
                    contentBuilder.AddComponentParameter(18, "MethodInActions", methodInActions);
                    contentBuilder.AddComponentParameter(19, "MethodInBSE", methodInBSE);
                    contentBuilder.AddComponentParameter(20, "MethodInDashboards", methodInDashboards);
                    contentBuilder.AddComponentParameter(21, "MethodIndDynamicMenus", methodIndDynamicMenus);
                    contentBuilder.AddComponentParameter(22, "MethodInSubcontrollers", methodInSubcontrollers);
                    contentBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnParametersSet()
        {
            // These lists are fetched again on every parameter update, so the counts follow the
            // solution's current state rather than a cached one.
            List<BusinessControllerEditModel> controllerList = controllerEs.GetControllersList(Solution);
            List<BusinessEntityEditModel> bseList = businessEES.GetList(Solution);
            // SolutionConfigurations comes from a cascading value and is read without a null
            // check, so an ancestor must supply it under the name "SolutionConfigurations".
            PelvevanDynamicMenus pelvevanDynamicMenus = SolutionConfigurations.Building.DynamicMenus;

            // [Actions]
            methodInActions = actionEditService.MethodActionUsedInActions(MethodAction, SolutionConfigurations.Actions.ToList());

            // [Subcontrollers]
            methodInSubcontrollers = actionEditService.MethodActionUsedInSubcontrollers(MethodAction, controllerList);

            // [DynamicMenus]
            methodIndDynamicMenus = actionEditService.MethodActionUsedInDynamicMenu(MethodAction, pelvevanDynamicMenus);

            // [BusinessEntities]
            methodInBSE = actionEditService.MethodActionUsedInBusinessProperty(MethodAction, bseList);

            // [Dashboards]
            methodInDashboards = actionEditService.MethodActionUsedInDashboards(Solution, MethodAction);

            // Example: 2 actions, 1 controller key, 0 menus, 1 business entity key and 0
            // dashboards give 2 + 1 + 0 + 1 + 0 = 4, shown as "4 References".
            usedInTotal = methodInActions.Count + methodInSubcontrollers.Count + methodIndDynamicMenus.Count + methodInBSE.Count + methodInDashboards.Count;
        }
    }
}
