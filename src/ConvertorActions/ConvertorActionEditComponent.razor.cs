/*
 * Backs the editor of a convertor action and keeps the action's input, output type and file type
 * in step with the dropdowns. On each parameter set it works out the input name and output label
 * to show from the action, then narrows the output choices to what the input allows. Picking a
 * different input or output first asks before outgoing action variables other than ActionName and
 * ActionDescription are removed, then rewrites the action's fields. A new output also replaces the
 * PDF, image and zip settings. CheckOutputDropdown separately reports whether any of those
 * variables is used by a child action.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelvevan.Blazor.Editor.Components.Actions.ConvertorActions
{
    public partial class ConvertorActionEditComponent : PelvevanSolutionComponentBase
    {
        [Parameter]
        public ConvertorAction ConvertorAction { get; set; }

        private List<string> inputSource = new List<string> { "File", "Variable" };

        /// <summary>
        /// Starts as the full list and is replaced by FilteredOutput whenever the input changes.
        /// </summary>
        private List<string> outputSource = new List<string> { "Pdf", "Image", "Xls", "Xlsx", "Compress" };

        private string inputName = "";

        private string outputType = "";

        /// <summary>
        /// Filled by CheckOutputDropdown when a variable blocks an output change, and cleared at
        /// the start of each check.
        /// </summary>
        private string inUseVariableMessage = "";

        [Inject]
        private SfDialogService dialogService { get; set; }

        [Inject]
        private IActionEditService actionEditService { get; set; }

        protected override void OnParametersSet()
        {
            // FileName takes priority over VariableName. If both are empty, inputName keeps its
            // previous value, which is initially empty.
            if (!string.IsNullOrEmpty(ConvertorAction.FileName))
            {
                inputName = ConvertorAction.FileName;
            }
            else if(!string.IsNullOrEmpty(ConvertorAction.VariableName))
            {
                inputName = ConvertorAction.VariableName;
            }

            // The labels match the entries in outputSource. An enum value without a case here,
            // such as Decompress, leaves outputType as it was.
            switch (ConvertorAction.OutputType)
            {
                case ConvertorOutputType.Pdf:
                    outputType = "Pdf";
                    break;

                case ConvertorOutputType.Image:
                    outputType = "Image";
                    break;

                case ConvertorOutputType.Xlsx:
                    outputType = "Xlsx";
                    break;

                case ConvertorOutputType.Xls:
                    outputType = "Xls";
                    break;

                case ConvertorOutputType.Compress:
                    outputType = "Compress";
                    break;
            }

            // Runs last so the choices reflect the action's current InputType and FileType.
            FilteredOutput();
        }

        /// <summary>
        /// File inputs, and json, xml or html variables, can only become Pdf, Image or Compress.
        /// Other inputs get the full output list again.
        /// </summary>
        private void FilteredOutput()
        {
            // The FileType comparison is case-sensitive, so a FileType of "JSON" falls through to
            // the full list.
            if (ConvertorAction.InputType == ConvertorInputType.File)
            {
                outputSource = new List<string> { "Pdf", "Image", "Compress" };
            }
            else if((ConvertorAction.FileType == "json" || ConvertorAction.FileType == "xml") || ConvertorAction.FileType == "html")
            {
                outputSource = new List<string> { "Pdf", "Image", "Compress" };
            }
            else
            {
                outputSource = new List<string> { "Pdf", "Image", "Xls", "Xlsx", "Compress" };
            }
        }

        private void CompressFilesSelect(MultiSelectChangeEventArgs<string[]> args)
        {

        }

        private async Task InputSelect(ActionVariableMeta meta)
        {
            // Selecting the variable that is already chosen does nothing and shows no dialog.
            if (ConvertorAction.VariableName != meta.ID)
            {
                // If the user declines, the action is left unchanged.
                bool check = await CheckForOutgoingParameters();
                if (!check)
                {
                    return;
                }

                // VariableName and VariableId both store the ID, while the editor shows the name.
                ConvertorAction.VariableName = meta.ID;
                inputName = meta.Name;
                ConvertorAction.FileType = meta.FileType;
                ConvertorAction.VariableId = meta.ID;

                // Virtual files, Base64 strings and file paths count as file inputs and keep the
                // name in FileName. Any other type clears FileName, so OnParametersSet then shows
                // VariableName instead.
                if (meta.Type == ActionVariableTypes.PelvevanModels_VirtualFile
                    || meta.Type == ActionVariableTypes.Base64String
                    || meta.Type == ActionVariableTypes.FilePath)
                {
                    ConvertorAction.InputType = ConvertorInputType.File;
                    ConvertorAction.FileName = meta.Name;
                }
                else
                {
                    ConvertorAction.InputType = ConvertorInputType.Variable;
                    ConvertorAction.FileName = "";
                }

                FilteredOutput();
            }
        }

        private async Task<bool> CheckForOutgoingParameters()
        {
            // ActionName and ActionDescription are left out here, so they survive any change of
            // input or output.
            var variableMetaList = ConvertorAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription");
            if (variableMetaList != null && variableMetaList.Count() > 0)
            {
                // Cancelling the dialog returns false, which stops the calling selection handler.
                var result = await dialogService.ConfirmAsync("This output contains one or more action variables." +
                    "Changing the output will remove these variables." +
                    "Do you want to continue?");
                if (!result)
                {
                    return false;
                }

                // Removes from the action's list in place, using the same condition as the filter
                // above, so only the variables counted there are dropped.
                ConvertorAction.OutgoingCascadedVariablesMeta.RemoveAll(v => v.LocalName != "ActionName" && v.LocalName != "ActionDescription");
            }

            return true;
        }

        private async Task OutputSelect(SelectEventArgs<string> args)
        {
            // Re-selecting the current label does nothing, which keeps the existing settings.
            if (outputType != args.ItemData)
            {
                bool check = await CheckForOutgoingParameters();
                if (!check)
                {
                    return;
                }

                outputType = args.ItemData;

                // All three settings objects are replaced, so a change of output discards every
                // earlier output configuration.
                ConvertorAction.PdfSettings = new ConvertorPdfSettings();
                ConvertorAction.ImageSettings = new ConvertorImageSettings();
                ConvertorAction.ZipSettings = new ConvertorZipSettings();


                switch (outputType)
                {
                    case "Pdf":
                        ConvertorAction.OutputType = ConvertorOutputType.Pdf;
                        break;

                    case "Image":
                        ConvertorAction.OutputType = ConvertorOutputType.Image;
                        break;

                    case "Xls":
                        ConvertorAction.OutputType = ConvertorOutputType.Xls;
                        break;

                    case "Xlsx":
                        ConvertorAction.OutputType = ConvertorOutputType.Xlsx;
                        break;

                    case "Compress":
                        ConvertorAction.OutputType = ConvertorOutputType.Compress;
                        break;

                    case "Decompress":
                        ConvertorAction.OutputType = ConvertorOutputType.Decompress;
                        break;
                }

                // For non-image outputs FileType becomes the enum name, for example "Pdf" or
                // "Compress". Image outputs take the FileType from the input again.
                if(ConvertorAction.OutputType != ConvertorOutputType.Image)
                {
                    ConvertorAction.FileType = ConvertorAction.OutputType.ToString();
                }
                else
                {
                    // For example, if the incoming variable whose ID equals VariableId has
                    // FileType "png", the image output gets "png". If no incoming variable
                    // matches, FileType becomes null.
                    ConvertorAction.FileType = ConvertorAction.GetAllIncomingVariables().FirstOrDefault(x => x.ID == ConvertorAction.VariableId)?.FileType;
                }

                // Asks for a re-render, because the fields changed after the awaited dialog.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Returns false, and sets the message, at the first outgoing variable with a non-empty
        /// in-use log. It returns true when no variable is in use, and a null log counts as not in
        /// use.
        /// </summary>
        private bool CheckOutputDropdown()
        {
            inUseVariableMessage = "";
            var variableMetaList = ConvertorAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription");
            if (variableMetaList != null)
            {
                foreach (var v in variableMetaList)
                {
                    List<VariableInUseLog>  usedVariables = ConvertorAction.VariableIsInUse(v);
                    if (usedVariables != null && usedVariables.Count > 0)
                    {
                        inUseVariableMessage = "Output cannot be changed because one or more action variables are used in a child action";
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
