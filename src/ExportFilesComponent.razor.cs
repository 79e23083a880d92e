/*
 * Lets the user pick solution actions and export them as a downloadable .sab file. OnParametersSet
 * builds one unselected model per action in SolutionConfigurations, PreSave also selects the
 * method that a chosen action calls and moves the dialog to page two, and SaveExport serializes
 * every selected action through IActionService and passes the bytes to a JavaScript download
 * function. allActionModels is the state all three steps share, so called methods are only added
 * to the export when PreSave runs before SaveExport.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Editor.Models;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Services;
using System.Collections.Generic;
using System.Dynamic;
using Blazored.Toast.Services;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public partial class ExportFilesComponent : PelvevanSolutionComponentBase
    {

        /// <summary>
        /// OnParametersSet reads this and builds the selectable list once it is non-null.
        /// </summary>
        [Parameter]
        [CascadingParameter(Name = "SolutionConfigurations")]
        public SolutionConfigurations SolutionConfigurations { get; set; }

        [Parameter]
        public List<string> MainActionTypeList { get; set; }

        bool expPopup = false;
        /// <summary>
        /// Starts at 1; PreSave sets it to 2.
        /// </summary>
        int dialogPage = 1;
        /// <summary>
        /// Cleared only after a successful download.
        /// </summary>
        string expFileName = "";

        List<SelectableActionModel> allActionModels = new List<SelectableActionModel>();
        List<IAction> exportList = new List<IAction>();
        [Inject]
        IToastService toastService { get; set; }

        [Inject]
        private IJSRuntime jsRuntime { get; set; }
        [Inject]
        private IActionService actionService { get; set; }

        protected override void OnParametersSet()
        {
            if (SolutionConfigurations != null)
            {
                // Building only when the list is empty keeps the user's ticks when parameters are
                // set again.
                if (allActionModels == null || allActionModels.Count == 0)
                {
                    FillAllActionModel();
                }
            }
        }

        private void FillAllActionModel()
        {
            allActionModels = new List<SelectableActionModel>();
            foreach (var a in SolutionConfigurations.Actions)
            {
                allActionModels.Add(new SelectableActionModel
                {
                    Action = a,
                    IsSelected = false
                });
            }
        }

        /// <summary>
        /// Only the first MethodCallerAction among a selected action's children is followed. A
        /// method model that this loop selects is itself scanned later in the same loop only if it
        /// sits after the current model in the list.
        /// </summary>
        private void PreSave()
        {
            List<Pelvevan.Models.Actions.IAction> mainActions = new List<Pelvevan.Models.Actions.IAction>();
            List<Pelvevan.Models.Actions.IAction> allActions = new List<Pelvevan.Models.Actions.IAction>();
            foreach (var a in allActionModels)
            {

                if (a.IsSelected)
                {
                    // This returns the selected action's children, which are searched for a call
                    // into another method.
                    allActions = a.Action.GetAllChildActions();
                    var methodCaller = allActions.FirstOrDefault(a => a is MethodCallerAction);
                    if (methodCaller is MethodCallerAction methodCallerAction)
                    {
                        // FirstOrDefault returns null when no action has that MethodId, and
                        // then nothing more is selected.
                        var methodActionModel = allActionModels.FirstOrDefault(am => am.Action.ActionId == methodCallerAction.MethodId);
                        if (methodActionModel != null)
                        {
                            methodActionModel.IsSelected = true;
                        }
                    }
                }
            }
            dialogPage = 2;
        }

        /*SaveAction to json and file */
        private async Task SaveExport()
        {
            List<IAction> exportList = new List<IAction>();
            foreach (SelectableActionModel actionModel in allActionModels)
            {
                if (actionModel.IsSelected)
                {
                    exportList.Add(actionModel.Action);
                }
            }
            byte[] fileBytes = await actionService.ConvertToJsonListData(exportList);
            // A name such as "flows" becomes "flows.sab", while "flows.sab" is kept as it is.
            string fileName = expFileName.EndsWith(".sab") ? expFileName : expFileName + ".sab";

            bool isSaved = await jsRuntime.InvokeAsync<bool>(
                "downloadFromByteArray",
                new
                {
                    ByteArray = fileBytes,
                    FileName = fileName
                }
            );
            // When the JavaScript call returns false, the name and the popup are left as they are,
            // so the user can try again.
            if (isSaved)
            {
                expFileName = "";
                toastService.ShowSuccess($"Actions Exported successfuly");
                CancelExport();
            }
        }

        /// <summary>
        /// dialogPage and the selections are left unchanged here.
        /// </summary>
        private void CancelExport()
        {
            StateHasChanged();
            expPopup = false;
        }
    }

}
