/*
 * Lets the user pick .sab files from the Downloads folder under the user profile, choose actions
 * from them and pass those actions to the parent through OnImport. ImportClicked lists the files
 * and opens the popup. PreImport extracts and converts the selected files into actions and builds
 * a list without duplicates for page two. Import then raises OnImport with the chosen actions, and
 * CancelImport closes the dialog and returns it to page one. downloadPath is set in
 * OnParametersSet and is used by both the listing and the extraction.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Editor.Models;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public partial class ImportFileComponent : PelvevanSolutionComponentBase
    {
        [CascadingParameter(Name = "SolutionConfigurations")]
        public SolutionConfigurations SolutionConfigurations { get; set; }

        [Parameter]
        public EventCallback<List<IAction>> OnImport { get; set; }
        [Parameter] public List<string> MainActionTypeList { get; set; }

        bool impPopup = false;
        [Inject]
        private IActionService actionService { get; set; }
        string downloadPath = "";
        List<FileModel> downloadFiles = new List<FileModel>();
        /// <summary>
        /// Holds the JSON extracted from every file selected so far in the current PreImport run.
        /// </summary>
        List<string> JsonFiles = new List<string>();
        int dialogPage = 1;

        List<SelectableActionModel> allActionModels = new List<SelectableActionModel>();

        private void ImportClicked()
        {
            GetAllZipFiles();
            impPopup = true;
        }

        protected override void OnParametersSet()
        {
            // The folder is the profile path plus "Downloads".
            downloadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        }

        private List<IAction> importedActionList;

        /// <summary>
        /// The list is rebuilt from scratch on each call, and only the first action met for a given
        /// ActionId is kept. For example, actions with ids 1, 1, 2 give two models.
        /// </summary>
        private void FillAllActionModel()
        {
            allActionModels = new List<SelectableActionModel>();
            foreach (var action in importedActionList)
            {
                bool alreadyExists = allActionModels.Any(x => x.Action.ActionId == action.ActionId);
                if (!alreadyExists)
                {
                    allActionModels.Add(new SelectableActionModel
                    {
                        Action = action,
                        IsSelected = false
                    });
                }
            }
        }

        /// <summary>
        /// Only file names are stored; PreImport joins them back onto downloadPath.
        /// </summary>
        private void GetAllZipFiles()
        {
            downloadFiles = new List<FileModel>();
            // Get all .sab file paths and convert them to just their names
            List<string> fileNames = Directory.GetFiles(downloadPath, "*.sab")
                                                .Select(Path.GetFileName)
                                                .ToList();
            foreach (string file in fileNames)
            {
                downloadFiles.Add(new FileModel
                {
                    FileName = file,
                    IsSelected = false
                });
            }
        }

        private void PreImport()
        {
            JsonFiles = new List<string>();
            importedActionList = new List<IAction>();
            allActionModels = new List<SelectableActionModel>();
            foreach (var file in downloadFiles)
            {
                if (file.IsSelected)
                {
                    // JsonFiles grows across files, so the next line converts earlier files' JSON
                    // again. With files A and B, importedActionList ends up as A, A, B. The
                    // ActionId check in FillAllActionModel reduces that to one model per id.
                    JsonFiles.AddRange(actionService.ExtractJsonFiles(Path.Combine(downloadPath, file.FileName)));
                    importedActionList.AddRange(actionService.ConvertJsonFilesToAction(JsonFiles));
                    FillAllActionModel();
                }
            }
            dialogPage = 2;

        }

        private void Import()
        {
            // With nothing selected, this is an empty list, and OnImport is still raised with it.
            List<IAction> actionsToImport = allActionModels.Where(a => a.IsSelected)
                                                            .Select(x => x.Action)
                                                            .ToList();
            if (actionsToImport != null)
            {
                // The returned task is not awaited, so CancelImport runs without waiting for the
                // parent's handler.
                OnImport.InvokeAsync(actionsToImport);
            }
            CancelImport();
        }

        /// <summary>
        /// Sending the dialog back to page one means the next import starts from file selection.
        /// PreImport rebuilds the action list on its next run.
        /// </summary>
        private void CancelImport()
        {
            StateHasChanged();
            impPopup = false;
            dialogPage = 1;
        }
        private class FileModel
        {
            public string FileName { get; set; }
            public bool IsSelected { get; set; }
        }
    }
}
