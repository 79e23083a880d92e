/*
 * Renders the editor's page of solution actions, either grouped into four categories or as one
 * flat list filtered by a search box. Each time parameters are set, it reloads the solution's
 * configurations from the solution service, and nothing renders until those are non-null. The
 * configurations are cascaded by name to the child components. When BSE is set, lists narrow to
 * user and event actions whose TargetController equals the entity's Name. Imports save each action
 * through the action service and then reload; deletes remove the action from the loaded
 * configurations, save them, and raise OnDeleteAction.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Blazored.Toast.Services;
using Pelvevan.Services;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using Newtonsoft.Json;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Pelvevan.BusinessEntities;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Navigations;
using System.Xml.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class MainActionPage : PelvevanSolutionComponentBase
    {
        [Parameter]
        public BusinessEntityEditModel BSE { get; set; }
        [Parameter]
        public EventCallback OnDeleteAction { get; set; }

        #region HELPER PROPERTIES AND VARIABLES
        /// <summary>
        /// GetActions matches these headers by lower-case substring ("user", "event", "background",
        /// "method"), so a header without one of those words gets an empty group; the same list
        /// also goes to the export and import components.
        /// </summary>
        private List<string> MainActionTypeList = new List<string>()
        {
            "User Action",
            "Event Action",
            "Background Action",
            "Method Action"
        };
        /// <summary>
        /// Empty shows the grouped view; any non-empty text switches BuildMainContainer to the flat
        /// filtered list.
        /// </summary>
        private string filterAction = "";
        /// <summary>
        /// Null until OnParametersSet loads it; while null, BuildRenderTree emits nothing.
        /// </summary>
        private SolutionConfigurations SolutionConfigurations;
        [Inject]
        private ISolutionService solutionService { get; set; }
        [Inject]
        private IToastService toastService { get; set; }
        [Inject]
        private IJSRuntime jsRuntime { get; set; }
        [Inject]
        private IActionTemplateService actionTemplateService { get; set; }
        [Inject] SfDialogService dialogService { get; set; }
        [Inject] IActionService actionService { get; set; }
        private ActionDetailsComponent actionDetailsComponent;

        #endregion

        #region RENDERING
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This guard is needed because BuildMainContainer, GetActions and GetFilteredActions
            // all read SolutionConfigurations.Actions without null checks.
            if (SolutionConfigurations != null)
            {
                builder.OpenComponent<CascadingValue<SolutionConfigurations>>(0);
                builder.AddComponentParameter(1, "Value", SolutionConfigurations);
                builder.AddComponentParameter(2, "Name", "SolutionConfigurations");
                builder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildMainContainer);
                builder.CloseComponent();
            }
        }

        private void BuildMainContainer(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "action-main-container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "action-toolbar");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "new-action-btn");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "action-button d-flex justify-content-between");
            builder.OpenElement(8, "a");
            builder.AddAttribute(9, "class", "btn btn-primary m-1");
            // This is a plain link to the graph editor route, keyed by the solution's
            // configuration ID, rather than a click handler.
            builder.AddAttribute(10, "href", "/grapheditor/" + Solution.Configuration.ID);
            builder.AddMarkupContent(11, "\n                            New Action\n                            <i class=\"fas fa-plus\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "action-searchbar");
            builder.OpenComponent<SfTextBox>(14);
            builder.AddComponentParameter(15, "Value", filterAction);
            // The callback is created with this component as receiver, so after filterAction is
            // updated the component re-renders and can swap between grouped and filtered views on
            // each keystroke.
            builder.AddComponentParameter(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, x => { filterAction = x.Value.ToString(); }));
            builder.AddComponentParameter(17, "Placeholder", "Search Action");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            // A second cascading value with the same name wraps the file buttons, giving the
            // export and import components the configurations too.
            builder.OpenComponent<CascadingValue<SolutionConfigurations>>(19);
            builder.AddComponentParameter(20, "Name", "SolutionConfigurations");
            builder.AddComponentParameter(21, "Value", SolutionConfigurations);
            builder.AddComponentParameter(22, "ChildContent", (RenderFragment)BuildFileButtons);
            builder.CloseComponent();
            builder.CloseElement();

            // Search mode replaces the category sections entirely, so matches from every group
            // appear together as cards.
            if (!string.IsNullOrEmpty(filterAction))
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "filtered-action-container");
                foreach (var action in GetFilteredActions())
                {
                    builder.OpenComponent<MainActionsCardComponent>(25);
                    builder.AddComponentParameter(26, "Action", action);
                    builder.AddComponentParameter(27, "OnActionDelete", EventCallback.Factory.Create<IAction>(this, ActionDeleteHandler));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            else
            {
                foreach (var actionType in MainActionTypeList)
                {
                    builder.OpenComponent<ActionDetailsComponent>(28);
                    builder.AddComponentParameter(29, "MainActionHeader", actionType);
                    builder.AddComponentParameter(30, "Actions", GetActions(actionType));
                    builder.AddComponentParameter(31, "OnActionDelete", EventCallback.Factory.Create<IAction>(this, ActionDeleteHandler));
                    // With BSE set, the background and method groups are always empty, because
                    // GetActions only fills them when BSE is null; this flag lets the child hide
                    // them.
                    builder.AddComponentParameter(32, "HideEmptyActions", BSE != null);
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
        }

        private void BuildFileButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ExportFilesComponent>(0);
            builder.AddComponentParameter(1, "MainActionTypeList", MainActionTypeList);
            builder.CloseComponent();
            builder.OpenComponent<ImportFileComponent>(2);
            builder.AddComponentParameter(3, "MainActionTypeList", MainActionTypeList);
            // After an import, ImportActions saves the parsed actions and reloads the
            // configurations so they appear in the groups.
            builder.AddComponentParameter(4, "OnImport", EventCallback.Factory.Create<List<IAction>>(this, ImportActions));
            builder.CloseComponent();
        }
        #endregion

        #region HELPER METHODS

        #region BLAZOR LIFE CYCLE
        protected override void OnParametersSet()
        {
            // Runs on every parameter change, so a new BSE or Solution always triggers a fresh
            // configurations load before the next render.
            GetAllActions();
        }
        #endregion

        /// <summary>
        /// Get all actions from SolutionConfigurations
        /// </summary>
        private void GetAllActions()
        {
            SolutionConfigurations = solutionService.GetSolutionConfigurations(Solution);
        }

        /// <summary>
        /// Get actions by actionType
        /// </summary>
        /// <param name="actionType">to filter the actions</param>
        /// <returns>actions of the given type</returns>
        private List<IAction> GetActions(string actionType)
        {
            List<IAction> res = new List<IAction>();
            // The first matching substring wins; for example, "User Action" lowers to "user
            // action" and takes this branch even before the event check.
            if (actionType.ToLower().Contains("user"))
            {
                if (BSE == null)
                {
                    res = SolutionConfigurations.Actions.Where(a => a is UserAction).ToList();
                }
                else
                {
                    foreach (var action in SolutionConfigurations.Actions)
                    {
                        // Entity scoping compares TargetController with BSE.Name using string
                        // equality, which is exact and case-sensitive.
                        if (action is UserAction ua && ua.TargetController == BSE.Name)
                            res.Add(action);
                    }
                }
            }
            else if (actionType.ToLower().Contains("event"))
            {
                if (BSE == null)
                {
                    res = SolutionConfigurations.Actions.Where(a => a is EventAction).ToList();
                }
                else
                {
                    foreach (var action in SolutionConfigurations.Actions)
                    {
                        if (action is EventAction ea && ea.TargetController == BSE.Name)
                            res.Add(action);
                    }
                }

            }
            else if (BSE == null && actionType.ToLower().Contains("background"))
            {
                res = SolutionConfigurations.Actions.Where(a => a is BackgroundAction).ToList();
            }
            else if (BSE == null && actionType.ToLower().Contains("method"))
            {
                res = SolutionConfigurations.Actions.Where(a => a is MethodAction).ToList();
            }
            // A header that matches no branch returns a new empty list rather than null.
            return res;
        }

        /// <summary>
        /// Get actions by filteringText
        /// </summary>
        private List<IAction> GetFilteredActions()
        {
            var listFiltered = new List<IAction>();

            // When scoped to an entity, only user and event actions whose controller matches are
            // searched; every other action type is skipped.
            if (BSE != null)
            {
                foreach (var action in SolutionConfigurations.Actions)
                {
                    if (action is UserAction ua)
                    {
                        // Both sides drop spaces, lower-case and trim before the substring test.
                        // For example, the name "Create Order" becomes "createorder" and the
                        // filter " Create O" becomes "createo", which matches.
                        if (ua.TargetController == BSE.Name && action.Name.Replace(" ","").ToLower().Trim().Contains(filterAction.ToLower().Replace(" ","").Trim()))
                            listFiltered.Add(action);
                    }
                    else if (action is EventAction ea)
                    {
                        if (ea.TargetController == BSE.Name && action.Name.Replace(" ","").ToLower().Trim().Contains(filterAction.ToLower().Replace(" ","").Trim()))
                            listFiltered.Add(action);
                    }
                }
            }
            else
            {
                // Without an entity, every action type is searched with the same
                // space-insensitive, case-insensitive match.
                listFiltered = SolutionConfigurations.Actions.Where(ac => ac.Name.Replace(" ", "").ToLower().Trim().Contains(filterAction.ToLower().Replace(" ", "").Trim())).ToList();
            }
            return listFiltered;
        }

        /// <summary>
        /// Import actions
        /// </summary>
        private async Task ImportActions(List<IAction> actionList)
        {
            // A null or empty list skips saving and the toast, but the reload below still runs.
            if (actionList != null && actionList.Count > 0)
            {
                foreach (var action in actionList)
                {
                    // Saves run one after another, each awaited; if one throws, later actions are
                    // not saved and the reload is skipped.
                    await actionService.SaveAction(Solution, action);
                }
                toastService.ShowSuccess("Actions imported successfuly");
            }
            // Replacing SolutionConfigurations with a fresh load makes the saved actions visible
            // on the next render.
            GetAllActions();
        }

        /// <summary>
        /// when action is delete
        /// </summary>
        private async void ActionDeleteHandler(IAction action)
        {
            // The in-memory list is changed first, and then the whole configurations object is
            // persisted with that removal.
            SolutionConfigurations.Actions.Remove(action);
            solutionService.SaveSolutionConfigurations(Solution, SolutionConfigurations);
            // Re-rendering here refreshes the groups before the parent is notified.
            StateHasChanged();
            toastService.ShowSuccess($"Action {action.Name} is deleted successfuly");
            // The parent's callback is awaited last, after the save and the toast.
            await OnDeleteAction.InvokeAsync();
        }
        #endregion
    }
}
