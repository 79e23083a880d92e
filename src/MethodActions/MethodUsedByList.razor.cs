/*
 * Renders the list of places where a method action is used, in up to five sections: dashboards,
 * actions, controllers with their subcontrollers, dynamic menus and business entities. A section
 * appears only when its collection is non-null and non-empty. Each section starts with a header
 * from RenderSectionHeader stating that the action cannot be deleted. Each usage then gets a list
 * item with a link icon from RenderGoToLink. Clicking the icon calls a GoTo method, which builds
 * an editor route from Solution.Configuration.ID and navigates there with NavigationManager.
 * Subcontroller display names are looked up through the controller edit service each time a row
 * renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.BlazorExtensions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Dashboard.Grid;
using Pelvevan.Models.EditModel.Controller;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.Actions.MethodActions
{
    public class MethodUsedByList:PelvevanSolutionComponentBase
    {
        [Inject]
        private IPelvevanControllerEditService controllerEs { get; set; }
        [Parameter]
        public List<IAction> MethodInActions { get; set; }

        [Parameter]
        public Dictionary<string, List<string>> MethodInSubcontrollers { get; set; }

        [Parameter]
        public Dictionary<string, List<string>> MethodInBSE { get; set; }

        [Parameter]
        public List<string> MethodIndDynamicMenus { get; set; }

        [Parameter]
        public List<GridLayoutModel> MethodInDashboards { get; set; }

        [Inject]
        private NavigationManager navManager { get; set; }

        /// <summary>
        /// Every sequence number is fixed by its source position, and loop iterations reuse the
        /// same numbers. The helper calls take a base number and add offsets, and the literal
        /// numbers leave a gap after each call so no helper's range overlaps the next literal. For
        /// example, RenderGoToLink at 19 uses 19 to 25, and the next section starts at 26.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");

            if (MethodInDashboards != null && MethodInDashboards.Count > 0)
            {
                // The header phrase is chosen by count: more than one dashboard picks the plural
                // wording.
                RenderSectionHeader(builder, 2, MethodInDashboards.Count > 1 ? "these dashboards" : "this dashboards");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class");
                builder.OpenElement(10, "ul");
                foreach (GridLayoutModel dashBoard in MethodInDashboards)
                {
                    builder.OpenElement(11, "li");
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "d-flex");
                    builder.OpenElement(14, "div");
                    builder.AddContent(15, "Use in ");
                    builder.OpenElement(16, "b");
                    // The dashboard object itself is added as content, so the text shown is
                    // whatever its ToString returns.
                    builder.AddContent(17, dashBoard);
                    builder.CloseElement();
                    builder.CloseElement();
                    // Since C# 5 a foreach variable is fresh on each iteration, so each lambda
                    // captures its own dashBoard and navigates to that dashboard's Id.
                    RenderGoToLink(builder, 19, "Go to " + dashBoard.LayoutName + " Action", () => GoToDashboard(dashBoard.Id));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            if (MethodInActions != null && MethodInActions.Count > 0)
            {
                RenderSectionHeader(builder, 26, MethodInActions.Count > 1 ? "these actions" : "this action");
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class");
                builder.OpenElement(34, "ul");
                foreach (IAction action in MethodInActions)
                {
                    builder.OpenElement(35, "li");
                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "d-flex");
                    builder.OpenElement(38, "div");
                    builder.AddContent(39, "Use in ");
                    builder.OpenElement(40, "b");
                    builder.AddContent(41, action.DisplayName);
                    builder.AddContent(42, ": ");
                    builder.AddContent(43, action.Name);
                    builder.CloseElement();
                    builder.AddContent(44, " Action . ");
                    builder.CloseElement();
                    RenderGoToLink(builder, 46, "Go to " + action.Name + " Action", () => GoToAction(action.ActionId));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // Each key is a controller name and each value lists subcontroller ids. Every id gets
            // its own indented row under the controller line.
            if (MethodInSubcontrollers != null && MethodInSubcontrollers.Count > 0)
            {
                RenderSectionHeader(builder, 53, MethodInSubcontrollers.Count > 1 ? "these Controllers" : "this Controller");
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class");
                builder.OpenElement(61, "ul");
                foreach (KeyValuePair<string, List<string>> controller in MethodInSubcontrollers)
                {
                    builder.OpenElement(62, "li");
                    builder.OpenElement(63, "div");
                    builder.AddContent(64, "Use in ");
                    builder.OpenElement(65, "b");
                    builder.AddContent(66, controller.Key.ToString());
                    builder.CloseElement();
                    builder.AddContent(67, " Controller : ");
                    builder.CloseElement();
                    foreach (string sub in controller.Value)
                    {
                        builder.OpenElement(68, "div");
                        builder.AddAttribute(69, "class", "d-flex ms-3");
                        builder.OpenElement(70, "div");
                        builder.OpenElement(71, "b");
                        // GetSubControllerName is called twice per row, here and in the link
                        // title, and each call fetches the controller list again.
                        builder.AddContent(72, GetSubControllerName(controller.Key, sub));
                        builder.CloseElement();
                        builder.AddContent(73, " Sub Controller : ");
                        builder.CloseElement();
                        RenderGoToLink(builder, 75, "Go to " + GetSubControllerName(controller.Key, sub) + " Sub Controller", () => GoToSubController(controller.Key, sub));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            if (MethodIndDynamicMenus != null && MethodIndDynamicMenus.Count > 0)
            {
                RenderSectionHeader(builder, 82, MethodIndDynamicMenus.Count > 1 ? "these menus" : "this menu");
                builder.OpenElement(88, "div");
                builder.AddAttribute(89, "class");
                builder.OpenElement(90, "ul");
                foreach (string dm in MethodIndDynamicMenus)
                {
                    builder.OpenElement(91, "li");
                    builder.OpenElement(92, "div");
                    builder.AddAttribute(93, "class", "d-flex");
                    builder.OpenElement(94, "div");
                    builder.AddContent(95, "Use in ");
                    builder.OpenElement(96, "b");
                    builder.AddContent(97, dm);
                    builder.CloseElement();
                    builder.AddContent(98, " Dynamic menu ");
                    builder.CloseElement();
                    RenderGoToLink(builder, 100, "Go to " + dm + " Dynamic menu", () => GoToMenu(dm));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // Each business entity key is followed by one row per target string in its list.
            if (MethodInBSE != null && MethodInBSE.Count > 0)
            {
                RenderSectionHeader(builder, 107, MethodInBSE.Count > 1 ? "these business entities" : "this business entity");
                builder.OpenElement(113, "div");
                builder.AddAttribute(114, "class");
                builder.OpenElement(115, "ul");
                foreach (KeyValuePair<string, List<string>> bsePair in MethodInBSE)
                {
                    builder.OpenElement(116, "li");
                    builder.OpenElement(117, "div");
                    builder.AddContent(118, "Use in ");
                    builder.OpenElement(119, "b");
                    builder.AddContent(120, bsePair.Key.ToString());
                    builder.CloseElement();
                    builder.AddContent(121, " BusinessEntity : ");
                    builder.CloseElement();
                    foreach (string value in bsePair.Value)
                    {
                        // Each value is split into a kind and a name, so it must contain at least
                        // one '/' or parts[1] does not exist. For example, "Properties/Amount" is
                        // labelled "Property : Amount", and any other first segment is labelled
                        // "Source".
                        string[] parts = value.Split("/");
                        if (parts[0] == "Properties")
                        {
                            // The whole unsplit value goes to GoToBSE, so the route keeps the kind
                            // segment, for example BusinessEntities/{key}/Properties/Amount.
                            RenderBusinessEntityTarget(builder, 122, " Property  : ", parts[1], () => GoToBSE(bsePair.Key, value));
                        }
                        else
                        {
                            RenderBusinessEntityTarget(builder, 136, "Source : ", parts[1], () => GoToBSE(bsePair.Key, value));
                        }
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Writes a header line reading "This action cannot be deleted because it is used in"
        /// followed by the usage phrase, taking sequence numbers from sequence to sequence + 4.
        /// </summary>
        private static void RenderSectionHeader(RenderTreeBuilder builder, int sequence, string usage)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class");
            builder.AddContent(sequence + 2, "This action cannot be deleted because it is used in ");
            builder.AddContent(sequence + 3, usage);
            builder.AddContent(sequence + 4, " :");
            builder.CloseElement();
        }

        /// <summary>
        /// Draws an icon inside a div that carries the hover title. The onClick action is wrapped
        /// in an EventCallback with this as receiver, so the component re-renders after the click.
        /// It takes sequence numbers from sequence to sequence + 6.
        /// </summary>
        private void RenderGoToLink(RenderTreeBuilder builder, int sequence, string title, Action onClick)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "ms-3");
            builder.AddAttribute(sequence + 2, "title", title);
            builder.AddAttribute(sequence + 3, "style", "cursor:pointer;");
            builder.OpenElement(sequence + 4, "i");
            builder.AddAttribute(sequence + 5, "class", "fas fa-sign-out-alt text-warning");
            builder.AddAttribute(sequence + 6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one indented business entity row with the label and a bold name, followed by a
        /// go-to link. The row takes sequence to sequence + 5, skips + 6, and the link takes
        /// sequence + 7 to sequence + 13. That is why the two callers use bases 122 and 136, which
        /// do not overlap.
        /// </summary>
        private void RenderBusinessEntityTarget(RenderTreeBuilder builder, int sequence, string label, string name, Action onClick)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "d-flex ms-3");
            builder.OpenElement(sequence + 2, "div");
            builder.AddContent(sequence + 3, label);
            builder.OpenElement(sequence + 4, "b");
            builder.AddContent(sequence + 5, name);
            builder.CloseElement();
            builder.CloseElement();
            // The link title always ends in "Property", whatever label the row uses.
            RenderGoToLink(builder, sequence + 7, "Go to " + name + " Property", onClick);
            builder.CloseElement();
        }

        private void GoToAction(string actionId)
        {
            // The action route goes to the graph editor and appends the query string returned by
            // navManager.GetReturnParameter. The dashboard route does the same; the other three
            // routes carry no query string.
            navManager.NavigateTo($"grapheditor/{Solution.Configuration.ID}/{actionId}?{navManager.GetReturnParameter()}");
        }
        private void GoToSubController(string controller, string id)
        {
            navManager.NavigateTo($"Editor/{Solution.Configuration.ID}/BusinessControllers/{controller}/SubController/{id}");
        }
        private void GoToMenu(string dm)
        {
            // The route is built by concatenation, so dm is inserted as given with no escaping.
            navManager.NavigateTo($"Editor/" + Solution.Configuration.ID + "/Buildings/DynamicMenus/" + dm);
        }
        private void GoToBSE(string bse, string target)
        {
            navManager.NavigateTo($"Editor/{Solution.Configuration.ID}/BusinessEntities/{bse}/{target}");
        }
        private void GoToDashboard(string id)
        {
            navManager.NavigateTo($"Editor/{Solution.Configuration.ID}/UserDashboard/{id}?{navManager.GetReturnParameter()}");
        }


        /// <summary>
        /// Finds the controller by exact name match, then the subcontroller by id, and returns its
        /// UiName, or an empty string if no subcontroller has that id. A controller with that name
        /// must exist, because ctrl is dereferenced without a null check.
        /// </summary>
        private string GetSubControllerName(string controllerName, string id) {
            List<BusinessControllerEditModel> ctrList = controllerEs.GetControllersList(Solution);

            var ctrl = ctrList.FirstOrDefault(x => x.Name == controllerName);

            var sub = ctrl.SubControllers.FirstOrDefault(x=>x.Id == id);
            if(sub != null) {
                return sub.UiName;
            }
            return "";
        }
    }
}
