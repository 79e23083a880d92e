/*
 * Renders the editor for a load-file action: a load-type dropdown (single file, multiple files or
 * directory), a directory filter box shown only for directory loading, a Browse button that opens
 * a file selector popup, and a table of parameter rows for the chosen path or paths.
 * OnParametersSet fills in any null Path, Files and Files.Parameters and sets the selector mode
 * from the current load type, so the render can read LoadAction without null checks. The event
 * handlers change LoadAction directly, and the next render shows the change. Changing the load
 * type asks the user to confirm, clears the outgoing variables other than ActionName and
 * ActionDescription, and resets Path and Files.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.FileManagement;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;

using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Inputs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Pelvevan.Models;

namespace Pelvevan.Blazor.Editor.Components.Actions.LoadActions;
public class LoadFileActionEditComponent : PelvevanSolutionComponentBase
{
    /// <summary>
    /// Decides whether FileSelectorComponent is in the render tree at all. Browse sets it to true
    /// and the popup's OnClose sets it back to false.
    /// </summary>
    private bool showFileSelector = false;
    [Parameter]
    public LoadFileAction LoadAction { get; set; }

    [Inject]
    private SfDialogService dialogService { get; set; }
    [Inject]
    private IActionEditService actionEditService { get; set; }
    /// <summary>
    /// Load type names as strings, rebuilt in OnParametersSet. The dropdown takes its items from
    /// this list, and LoadTypeSelected parses the chosen name back into LoadingFileTypes.
    /// </summary>
    List<string> loadTypes;
    /// <summary>
    /// Written by CheckOutputDropdown during each render and read as the title attribute of the
    /// element around the dropdown.
    /// </summary>
    string inUseVariableMessage = "";
    /// <summary>
    /// Follows LoadingFileType and is set by CheckLoadType and LoadTypeSelected. It decides whether
    /// the selector picks one file, several files or a directory.
    /// </summary>
    FileSelectorComponent.FileSelectionMode fileSelectionMode;

    /// <summary>
    /// Sequence numbers are fixed literals for each source position, so Blazor's diff can match
    /// elements across renders even when the if branches below add or drop content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "edit-card");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row-flex");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-group w-50");
        builder.AddMarkupContent(6, "<div class=\"card-header \"><div><label>Load type </label></div></div>");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "card-element");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "title", inUseVariableMessage);
        builder.OpenComponent<SfDropDownList<LoadingFileTypes, string>>(11);
        // CheckOutputDropdown runs on every render, so the dropdown is disabled as soon as any
        // outgoing variable of this action is used by a child action.
        builder.AddComponentParameter(12, "Enabled", CheckOutputDropdown());
        builder.AddComponentParameter(13, "Width", "100%");
        builder.AddComponentParameter(14, "Value", LoadAction.LoadingFileType);
        builder.AddComponentParameter(15, "DataSource", (IEnumerable<string>)loadTypes);
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(eventsBuilder =>
        {
            eventsBuilder.OpenComponent<DropDownListEvents<LoadingFileTypes, string>>(17);
            // Each selection goes to LoadTypeSelected, which decides whether the new type is
            // applied and what is cleared.
            eventsBuilder.AddComponentParameter(18, "OnValueSelect", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>(this, LoadTypeSelected));
            eventsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The filter box exists only in Directory mode; the else branch renders an empty card of
        // the same width so the row keeps its two-column layout.
        if (LoadAction.LoadingFileType == LoadingFileTypes.Directory)
        {
            // Value, ValueChanged and ValueExpression together give the text box two-way binding;
            // the expression names the bound property, DirectoryFileFilter.
            Expression<Func<string>> filterExpression = () => LoadAction.DirectoryFileFilter;

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "card-group w-50");
            builder.AddMarkupContent(21, "<div class=\"card-header \"><div><label>Directory Filter </label></div></div>");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "card-element");
            builder.OpenComponent<SfTextBox>(24);
            builder.AddComponentParameter(25, "Value", LoadAction.DirectoryFileFilter);
            builder.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => LoadAction.DirectoryFileFilter = value));
            builder.AddComponentParameter(27, "ValueExpression", filterExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(28, "<div class=\"card-group w-50\"><div class=\"card-header \"><div></div></div><div class=\"card-element\"></div></div>");
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(29, "\n\n");

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "edit-card");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "card-header mb-2");
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "d-flex align-items-center");
        builder.AddMarkupContent(36, "<label class=\"m-0\">Select File </label>");
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "ms-3");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "fileSelector-btn");
        builder.OpenElement(41, "button");
        builder.AddAttribute(42, "class", "btn btn-sm btn-primary");
        // The click only sets the flag; the re-render after the event handler is what creates the
        // selector popup below.
        builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showFileSelector = true));
        builder.AddAttribute(44, "title", "Browse file");
        builder.AddMarkupContent(45, "<p class=\"m-0\">Browse</p>");
        builder.CloseElement();
        builder.CloseElement();

        // The selector is created only while the flag is true, so closing it takes it out of the
        // tree, and the next Browse creates a new one.
        if (showFileSelector)
        {
            builder.OpenComponent<FileSelectorComponent>(46);
            builder.AddComponentParameter(47, "ShowPopup", showFileSelector);
            builder.AddComponentParameter(48, "SelectionMode", fileSelectionMode);
            builder.AddComponentParameter(49, "OnFilesSelect", EventCallback.Factory.Create<List<string>>(this, LoadFileSelected));
            // Only directory mode shows the popup's filter, and a filter chosen there writes to
            // the same DirectoryFileFilter that the text box above edits.
            builder.AddComponentParameter(50, "IsDirectoryFilter", fileSelectionMode == FileSelectorComponent.FileSelectionMode.Directory);
            builder.AddComponentParameter(51, "OnDirectoryFilterChange", EventCallback.Factory.Create<string>(this, (string filter) => LoadAction.DirectoryFileFilter = filter));
            builder.AddComponentParameter(52, "OnClose", EventCallback.Factory.Create(this, () => showFileSelector = false));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(53, "\n    ");

        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "card-element");

        // In MultipleFiles mode, Add File appends an empty PelvevanParameter; the re-render then
        // shows it as a new editable row in the table below.
        if (LoadAction.LoadingFileType == LoadingFileTypes.MultipleFiles)
        {
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class");
            builder.OpenElement(58, "button");
            builder.AddAttribute(59, "class", "btn btn-sm btn-success");
            builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadAction.Files.Parameters.Add(new PelvevanParameter())));
            builder.AddMarkupContent(61, "Add File");
            builder.CloseElement();
            builder.CloseElement();
        }

        // The table's rows receive a cascading value named SuggestionVariables, rebuilt on every
        // render from GetSuggestions for this action with "SaveAction" passed in the exclusion
        // list.
        builder.OpenComponent<CascadingValue<List<MonacoSuggestionModel>>>(62);
        builder.AddComponentParameter(63, "Name", "SuggestionVariables");
        builder.AddComponentParameter(64, "Value", actionEditService.GetSuggestions(Solution, LoadAction, new List<string> { "SaveAction" }));
        builder.AddAttribute(65, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(66, "table");
            contentBuilder.AddAttribute(67, "class", "table table-sm parameter-table");
            contentBuilder.AddMarkupContent(68, "<thead><tr></tr></thead>");
            contentBuilder.OpenElement(69, "tbody");

            // MultipleFiles gives one deletable value-only row per file, and OnRemove takes that
            // parameter out of Files.Parameters. The other modes give one non-deletable row bound
            // to Path.
            if (LoadAction.LoadingFileType == LoadingFileTypes.MultipleFiles)
            {
                foreach (var fileParameter in LoadAction.Files.Parameters)
                {
                    contentBuilder.OpenComponent<ParameterRowComponent>(70);
                    contentBuilder.AddComponentParameter(71, "ValueOnly", true);
                    contentBuilder.AddComponentParameter(72, "Parameter", fileParameter);
                    contentBuilder.AddComponentParameter(73, "ShowLabel", false);
                    contentBuilder.AddComponentParameter(74, "IsConstraint", false);
                    contentBuilder.AddComponentParameter(75, "IsDeleteAble", true);
                    contentBuilder.AddComponentParameter(76, "OnRemove", EventCallback.Factory.Create<PelvevanParameter>(this, (PelvevanParameter param) => LoadAction.Files.Parameters.Remove(param)));
                    contentBuilder.CloseComponent();
                }
            }
            else
            {
                contentBuilder.OpenComponent<ParameterRowComponent>(77);
                contentBuilder.AddComponentParameter(78, "ValueOnly", true);
                contentBuilder.AddComponentParameter(79, "Parameter", LoadAction.Path);
                contentBuilder.AddComponentParameter(80, "ShowLabel", false);
                contentBuilder.AddComponentParameter(81, "IsConstraint", false);
                contentBuilder.CloseComponent();
            }

            contentBuilder.CloseElement();
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // The order matters: Files must exist before its Parameters can be filled in, and the
        // render reads Path, Files and Files.Parameters with no null checks.
        LoadAction.Path ??= new();
        LoadAction.Files ??= new();
        LoadAction.Files.Parameters ??= new();
        // Enum.GetNames gives the names in declaration order, so the dropdown lists the load types
        // in the order the enum declares them.
        loadTypes = Enum.GetNames(typeof(LoadingFileTypes)).ToList();

        // Brings fileSelectionMode in line with the load type that came in, since LoadTypeSelected
        // only runs when the user changes it.
        CheckLoadType();
    }
    private void LoadFileSelected(List<string> filePath)
    {
        // A null or empty selection is ignored and leaves the action unchanged.
        if (filePath != null && filePath.Count > 0)
        {
            switch (LoadAction.LoadingFileType)
            {
                case LoadingFileTypes.SingleFile:
                    // Only the first selected path is used in single-file mode.
                    LoadAction.Path.Value = filePath.First();
                    // The name is the text after the last directory separator. For example,
                    // "/data/in.csv" gives "in.csv".
                    var text = filePath.First().Split(Path.DirectorySeparatorChar);
                    LoadAction.Path.Name =text[text.Length-1];
                    var extension=Path.GetExtension(LoadAction.Path.Value);
                    if (extension != null)
                    {
                        // The leading dot is removed, so "in.csv" gives FileType "csv". A path
                        // with no extension gives an empty string from Path.GetExtension, so
                        // FileType becomes empty.
                        LoadAction.FileType = extension.Replace(".",String.Empty);
                    }
                    break;
                case LoadingFileTypes.MultipleFiles:
                    LoadAction.Files ??= new();
                    // The selected files are appended after any rows already present, and each
                    // name is the text after the last separator, so "/data/a.csv" adds a row named
                    // "a.csv".
                    foreach(var fileModel in filePath)
                    {
                        var name = fileModel.Split(Path.DirectorySeparatorChar);
                        var n =name[name.Length - 1];
                        LoadAction.Files.Parameters.Add(new PelvevanParameter
                        {
                            Value = fileModel,
                            Name = n,
                        });
                    }
                    LoadAction.FileType = "FileCollection";
                    break;
                case LoadingFileTypes.Directory:
                    // Only the first selected path is stored as the directory; Path.Name is left
                    // as it was.
                    LoadAction.Path.Value = filePath.First();
                    LoadAction.FileType = "FileCollection";
                    break;
            }
        }
    }

    /// <summary>
    /// Does nothing if the chosen type is already set. Otherwise it asks the user to confirm if the
    /// action has outgoing variables other than ActionName and ActionDescription, and again if the
    /// current type already holds a selected path or file. Declining either dialog leaves
    /// everything unchanged. On confirmation it clears those variables, resets Path and Files, and
    /// sets the new type and selector mode.
    /// </summary>
    private async Task LoadTypeSelected(Syncfusion.Blazor.DropDowns.SelectEventArgs<string> args)
    {
        if (LoadAction.LoadingFileType==Enum.Parse<LoadingFileTypes>(args.ItemData)) { return;}
        var variableMetaList = LoadAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription");
        if(variableMetaList!= null && variableMetaList.Count()>0)
        {
            var result = await dialogService.ConfirmAsync("This output contains one or more action variables.Changing the output will remove these variables.Do you want to continue?");
            if (!result)
            {
                return;
            }
        }
        // The switch is on the old type, since it checks whether the current selection would be
        // lost.
        switch (LoadAction.LoadingFileType)
        {
            case LoadingFileTypes.SingleFile:
            case LoadingFileTypes.Directory:
                {
                    if (!String.IsNullOrEmpty(LoadAction.Path.Value))
                    {
                        var result = await dialogService.ConfirmAsync("Changing the load type remove selected file . Are you sure you want to continue?", "",
                            new DialogOptions()
                            {
                                PrimaryButtonOptions = new DialogButtonOptions { Content = "Confirm" },
                                CancelButtonOptions = new DialogButtonOptions { Content = "Discard" }
                            });

                        if (!result)
                        {
                            return;
                        }
                    }
                }
                break;
            case LoadingFileTypes.MultipleFiles:
                {
                    // Rows with empty values do not count, so a list holding only blank Add File
                    // rows changes type without a dialog.
                    if (LoadAction.Files != null && LoadAction.Files.Parameters.Any(x => !String.IsNullOrEmpty(x.Value)))
                    {
                        var result = await dialogService.ConfirmAsync("Changing the load type remove selected files . Are you sure you want to continue?", "", 
                            new DialogOptions()
                            {
                                PrimaryButtonOptions=new DialogButtonOptions { Content = "Confirm"},
                                CancelButtonOptions = new DialogButtonOptions { Content = "Discard" }
                            });

                        if (!result)
                        {
                            return;
                        }
                    }
                }                                                  
                break;
        }

        // Only ActionName and ActionDescription survive; every other outgoing variable is removed,
        // matching the first dialog's warning.
        LoadAction.OutgoingCascadedVariablesMeta.RemoveAll(v => v.LocalName != "ActionName" && v.LocalName != "ActionDescription");

        LoadAction.LoadingFileType = Enum.Parse<LoadingFileTypes>(args.ItemData);
        // New objects replace the old ones, so the previous path and file rows are dropped instead
        // of carried over to the new type.
        LoadAction.Path = new PelvevanParameter();
        LoadAction.Files = new PelvevanParameters();

        // The item names match the enum names from loadTypes, so each of the three cases also sets
        // the selector mode that fits the new type.
        switch (args.ItemData)
        {
            case "SingleFile":
                LoadAction.LoadingFileType = LoadingFileTypes.SingleFile;
                fileSelectionMode = FileSelectorComponent.FileSelectionMode.File;
                break;
            case "MultipleFiles":
                LoadAction.LoadingFileType = LoadingFileTypes.MultipleFiles;
                fileSelectionMode = FileSelectorComponent.FileSelectionMode.MultipleFiles;
                break;
            case "Directory":
                LoadAction.LoadingFileType = LoadingFileTypes.Directory;
                fileSelectionMode = FileSelectorComponent.FileSelectionMode.Directory;
                break;
        }
        // The changes come after awaited dialogs, so a render is requested explicitly to show the
        // new type, the cleared rows and the new selector mode.
        StateHasChanged();
    }

    /// <summary>
    /// Maps the load type to the selector mode; a type with no case here leaves fileSelectionMode
    /// as it was.
    /// </summary>
    private void CheckLoadType()
    {
        switch (LoadAction.LoadingFileType)
        {
            case LoadingFileTypes.SingleFile:
                fileSelectionMode = FileSelectorComponent.FileSelectionMode.File;
                break;
            case LoadingFileTypes.Directory:
                fileSelectionMode = FileSelectorComponent.FileSelectionMode.Directory;
                break;
            case LoadingFileTypes.MultipleFiles:
                fileSelectionMode = FileSelectorComponent.FileSelectionMode.MultipleFiles;
                break;
        }
  

    }

    /// <summary>
    /// Returns false at the first outgoing variable (other than ActionName and ActionDescription)
    /// that VariableIsInUse reports as used, and sets the message explaining why. Otherwise it
    /// returns true.
    /// </summary>
    private bool CheckOutputDropdown()
    {
        // Cleared first, so a message from an earlier render does not stay once no variable is in
        // use.
        inUseVariableMessage = "";

        var variableMetaList = LoadAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription");
        if (variableMetaList != null)
        {
            foreach (var variableMeta in variableMetaList)
            {
                var listVariableInUse = LoadAction.VariableIsInUse(variableMeta);
                if (listVariableInUse != null && listVariableInUse.Count > 0)
                {
                    inUseVariableMessage = "LoadType cannot be changed because one or more action variables are used in a child action";
                    return false;
                }
            }
        }
        return true;
    }

}
