/*
 * Renders one action's variables as a table with inline renaming and deletion, plus one modal
 * dialog that lists the other actions still using a variable. Each row shows either a read-only
 * name or a text box with confirm and cancel buttons, depending on its EditMode flag. Before a
 * rename or delete is applied, the owning Action is asked whether the variable is referenced. If
 * it is, SetInUsedVariables fills usedVariableInfo and showConfirmation opens the dialog, and
 * renameAv selects between a rename confirmation and a delete notice. Typing in the text box feeds
 * newName and newNameOf, which RenameHandler reads when the row's confirm button is clicked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using System.Collections.Generic;
using System.Xml.Linq;
using Pelvevan.Blazor.Editor.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.Variables
{
    /// <summary>
    /// The rows are built from the ActionMetas list, and every change is written straight onto the
    /// ActionVariableMeta objects or into that list.
    /// </summary>
    public class ActionVariableDetailsComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Holds the text typed into whichever row is being edited. It is shared by all rows, so
        /// a row confirmed without typing into it starts from its own name (see newNameOf).
        /// </summary>
        private string newName = "";

        /// <summary>
        /// The row whose text newName holds.
        /// </summary>
        private ActionVariableMeta? newNameOf;
        
        [Inject]
        private SfDialogService? dialogService { get; set; }
        /// <summary>
        /// Rows are built from this list in its order. DeleteHandler removes entries from this same
        /// list object, so the caller's list, such as an action's variable list passed by
        /// ActionVariablesComponent, changes too.
        /// </summary>
        [Parameter]
        public List<ActionVariableMeta> ActionMetas { get; set; }

        /// <summary>
        /// When true, the table gets a gray background, and rows in display mode get no edit button
        /// and no Delete button.
        /// </summary>
        [Parameter]
        public bool IsIncoming { get; set; }
        [Parameter]
        public bool IsCascading { get; set; }

        /// <summary>
        /// Owning action, asked through VariableIsInUse and VariableNameIsInUse which other actions
        /// reference a variable before it is deleted or renamed.
        /// </summary>
        [Parameter]
        public IAction Action { get; set; }

        /// <summary>
        /// Used only by GoToAction to open another action's edit popup from the dialog.
        /// </summary>
        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState? NodeGraphEditorState { get; set; }

        /// <summary>
        /// Its DebugMode flag is read on every render to hide the edit, confirm, cancel and Delete
        /// buttons.
        /// </summary>
        [CascadingParameter(Name = "ActionDebugHandler")]
        public ActionDebugHandler? ActionDebugHandler { get; set; }

        /// <summary>
        /// Bound to the dialog's Visible parameter. DeleteHandler and RenameHandler set it when
        /// references exist, and closing, cancelling, navigating or a forced rename clear it.
        /// </summary>
        private bool showConfirmation = false;

        /// <summary>
        /// Non-null means the dialog is a rename confirmation for that row, and null means it is a
        /// delete notice. DeleteHandler clears it so an earlier rename does not make a delete
        /// dialog show rename text.
        /// </summary>
        private ActionVariableMeta? renameAv;
        /// <summary>
        /// Copies newName into the row's name and leaves edit mode, with no reference check and no
        /// empty-text check.
        /// </summary>
        private void NameEdited(ActionVariableMeta avMeta)
        {
            avMeta.EditMode = false;
            avMeta.Name = newName;

        }
        /// <summary>
        /// Flattened copy of one usage record, holding only what the dialog list shows. ActionId is
        /// handed to GoToAction.
        /// </summary>
        class VariableInfo
        {
            public string? ActionName { get; set; }
            public string? PropertyName { get; set; }
            public string? ActionId { get; set; }
        }
        /// <summary>
        /// Null until the first reference check finds something, then replaced by each later check.
        /// The dialog content reads its Count and items.
        /// </summary>
        private List<VariableInfo>? usedVariableInfo = null;
        /// <summary>
        /// Wired to the text box's Input event, so it runs on every keystroke and newName always
        /// holds the box's current text.
        /// </summary>
        private void InputHandler(InputEventArgs args)
        {
            newName = args.Value;
        }
        /// <summary>
        /// Nothing is removed while another action references the variable. Instead the dialog
        /// lists those actions and offers only a Close button. With no references the meta is
        /// removed from ActionMetas and the table is re-rendered.
        /// </summary>
        private void DeleteHandler(ActionVariableMeta av)
        {
            var usedVariables = Action.VariableIsInUse(av);
            if (usedVariables.Count > 0)
            {
                SetInUsedVariables(usedVariables);
                renameAv = null;
                showConfirmation = true;
            }
            else
            {
                ActionMetas.Remove(av);
                StateHasChanged();
            }

        }
        /// <summary>
        /// Builds a fresh list each time, so entries from a previous dialog never remain. Items
        /// keep the order of the usage records.
        /// </summary>
        private void SetInUsedVariables(List<VariableInUseLog> inUseVariableList)
        {
            usedVariableInfo = new List<VariableInfo>();

            foreach (var usedVariable in inUseVariableList)
            {
                usedVariableInfo.Add(new VariableInfo()
                {
                    ActionName = usedVariable.Action.Name,
                    PropertyName = usedVariable.PropertyName,
                    ActionId = usedVariable.Action.ActionId
                });
            }


        }
        /// <summary>
        /// Empty text only leaves edit mode. A normal confirm (forceRename false) first checks for
        /// references. If any exist, the name stays unchanged, the row is stored in renameAv and
        /// the dialog opens, and its Rename button calls back here with forceRename true. With no
        /// references the new name is applied at once.
        /// </summary>
        private void RenameHandler(ActionVariableMeta av, bool forceRename = false)
        {
            if (!string.IsNullOrEmpty(newName))
            {
                if (forceRename)
                {
                    // The new full name is made by replacing the display name inside VariableName.
                    // For example, VariableName "step1.total" with Name "total" and newName "sum"
                    // gives "step1.sum". Only the last occurrence of Name is replaced.
                    var nameIndex = av.VariableName.LastIndexOf(av.Name, System.StringComparison.Ordinal);
                    var newVariableName = nameIndex < 0 ? av.VariableName : av.VariableName.Substring(0, nameIndex) + newName + av.VariableName.Substring(nameIndex + av.Name.Length);
                    // The old full name is passed together with the new full name, whereas the
                    // first check in the other branch passes null for the second argument.
                    var usedVariables = Action.VariableNameIsInUse(av.VariableName, newVariableName);
                    av.Name = newName;
                    av.EditMode = false;
                    showConfirmation = false;
                    renameAv = null;
                }
                else
                {
                    // Passing null as the second argument only asks which actions use the current
                    // full name.
                    var usedVariables = Action.VariableNameIsInUse(av.VariableName, null);
                    if (usedVariables.Count > 0)
                    {
                        SetInUsedVariables(usedVariables);
                        showConfirmation = true;
                        renameAv = av;
                    }
                    else
                    {
                        av.EditMode = false;
                        av.Name = newName;
                    }
                }

            }
            else
            {
                // Confirming an empty box keeps the stored name. For example, clearing "total" and
                // clicking the check leaves the name "total" and just closes the text box.
                av.EditMode = false;
            }

        }
        /// <summary>
        /// Closes the dialog before opening the target action's edit popup. The second argument is
        /// passed as false.
        /// </summary>
        private void GoToAction(string actionId)
        {
            showConfirmation = false;
            NodeGraphEditorState.OpenActionEditPopup(actionId, false);
            StateHasChanged();
        }
        /// <summary>
        /// Resets newName to the stored name so the abandoned text is not reused by a later
        /// confirm, and hides the dialog. The row stays in edit mode.
        /// </summary>
        private void CancelRenaming(ActionVariableMeta av)
        {
            av.EditMode = false;
            newName = av.Name;
            showConfirmation = false;
        }

        /// <summary>
        /// Hand-written render tree. Each sequence number marks a fixed position in this method and
        /// is reused on every loop iteration, which is how Blazor matches elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "table table-sm mt-2");
            builder.AddAttribute(2, "style", IsIncoming ? "background-color:#d4d3d3;" : "");
            builder.AddMarkupContent(3, "<thead><tr><th>Name</th><th></th><th>Source</th><th>Source Action</th><th>Variable</th><th>Type</th><th></th></tr></thead>");
            builder.OpenElement(4, "tbody");
            // One table row per meta, in list order.
            foreach (var avMeta in ActionMetas)
            {
                builder.OpenElement(5, "tr");
                // Both branches emit exactly two cells (name and buttons), so the remaining cells
                // stay under the header's Source, Source Action, Variable and Type columns.
                if (avMeta.EditMode)
                {
                    builder.OpenElement(6, "td");
                    builder.AddAttribute(7, "style", "vertical-align:middle; width:150px");
                    builder.OpenComponent<SfTextBox>(8);
                    // The box starts from the stored name. Typing records the row, so confirming a
                    // row that was not typed into keeps its name.
                    builder.AddComponentParameter(9, "Value", avMeta.Name);
                    // A row whose name may not be edited shows a disabled box. The confirm and
                    // cancel buttons below are gated by the same flag.
                    builder.AddComponentParameter(10, "Enabled", avMeta.CanEditName);
                    builder.AddComponentParameter(11, "Input", EventCallback.Factory.Create<InputEventArgs>(this, args => { newNameOf = avMeta; InputHandler(args); }));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenElement(12, "td");
                    builder.AddAttribute(13, "style", "vertical-align:middle;");
                    // Without CanEditName, or in debug mode, the button cell is left empty.
                    if (avMeta.CanEditName && !ActionDebugHandler.DebugMode)
                    {
                        builder.OpenElement(14, "button");
                        builder.AddAttribute(15, "class", "btn btn-sm");
                        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            // Example: a user types "x" into row A, then clicks row B's check
                            // without typing. newNameOf is A, so newName is reset to B's own name,
                            // and B is not renamed to "x".
                            if (newNameOf != avMeta)
                                newName = avMeta.Name;
                            RenameHandler(avMeta, false);
                        }));
                        builder.AddMarkupContent(17, "<i class=\"fas fa-check text-success\"></i>");
                        builder.CloseElement();
                        builder.AddMarkupContent(18, " ");
                        builder.OpenElement(19, "button");
                        builder.AddAttribute(20, "class", "btn btn-sm");
                        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            // Cancel restores newName and leaves edit mode without any reference
                            // check or dialog.
                            newName = avMeta.Name;
                            avMeta.EditMode = false;
                        }));
                        builder.AddMarkupContent(22, "<i class=\"fas fa-times text-danger\"></i>");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(23, "td");
                    builder.AddAttribute(24, "style", "vertical-align:middle;width:150px;");
                    builder.AddContent(25, avMeta.Name);
                    builder.CloseElement();

                    // Outside incoming tables and debug mode, the second cell holds an edit
                    // button. Otherwise an empty cell keeps the columns aligned.
                    if (!IsIncoming && !ActionDebugHandler.DebugMode)
                    {
                        builder.OpenElement(26, "td");
                        builder.AddAttribute(27, "style", "vertical-align:middle;");
                        builder.OpenElement(28, "span");
                        builder.OpenElement(29, "button");
                        builder.AddAttribute(30, "class", "btn btn-sm");
                        // Only flips the flag. The event callback re-renders the component, which
                        // then draws the text-box branch for this row.
                        builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => avMeta.EditMode = true));
                        builder.AddMarkupContent(32, "<i class=\"fas fa-edit text-success\"></i>");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(33, "<td></td>");
                    }
                }

                builder.OpenElement(34, "td");
                builder.AddAttribute(35, "style", "vertical-align:middle;");
                builder.AddContent(36, avMeta.Source);
                builder.CloseElement();
                builder.AddMarkupContent(37, " ");

                builder.OpenElement(38, "td");
                builder.AddAttribute(39, "style", "vertical-align:middle;");
                builder.AddContent(40, avMeta.SourceAction);
                builder.CloseElement();
                builder.AddMarkupContent(41, " ");

                builder.OpenElement(42, "td");
                builder.AddAttribute(43, "style", "vertical-align:middle;");
                builder.AddContent(44, avMeta.Variable);
                builder.CloseElement();
                builder.AddMarkupContent(45, " ");

                builder.OpenElement(46, "td");
                builder.AddAttribute(47, "class", "type");
                builder.AddAttribute(48, "style", "vertical-align:middle;");
                // Passed through the object overload of AddContent, which writes the value's
                // ToString() text.
                builder.AddContent(49, (object)avMeta.Type);
                // A non-empty FileType is appended in bold, wrapped in parentheses, after the
                // type.
                if (!string.IsNullOrEmpty(avMeta.FileType))
                {
                    builder.OpenElement(50, "span");
                    builder.OpenElement(51, "strong");
                    builder.AddContent(52, "(");
                    builder.AddContent(53, avMeta.FileType);
                    builder.AddContent(54, ")");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(55, " ");

                builder.OpenElement(56, "td");
                builder.AddAttribute(57, "style", "vertical-align:middle;");
                // The Delete button follows the same rule as the edit button: it is hidden for
                // incoming tables and in debug mode.
                if (!IsIncoming && !ActionDebugHandler.DebugMode)
                {
                    builder.OpenElement(58, "div");
                    builder.AddAttribute(59, "class", "d-flex justify-content-end");
                    builder.OpenElement(60, "button");
                    builder.AddAttribute(61, "class", "btn btn-danger");
                    builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteHandler(avMeta)));
                    builder.AddContent(63, "Delete");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // A single dialog serves every row. Its header, text and buttons are chosen at render
            // time from renameAv, newName and usedVariableInfo.
            builder.OpenComponent<SfDialog>(65);
            builder.AddComponentParameter(66, "AllowDragging", true);
            builder.AddComponentParameter(67, "CloseOnEscape", true);
            builder.AddComponentParameter(68, "IsModal", true);
            builder.AddComponentParameter(69, "ShowCloseIcon", true);
            builder.AddComponentParameter(70, "Width", "600px");
            builder.AddComponentParameter(71, "Visible", showConfirmation);
            // Keeps showConfirmation false when the dialog closes itself through Escape or the
            // close icon, so setting it to true again reopens the dialog.
            builder.AddComponentParameter(72, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showConfirmation = value));
            builder.AddAttribute(73, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(74);
                dialogBuilder.AddAttribute(75, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(76, (renameAv != null ? "Rename" : "Delete") + " Confirmation");
                }));
                dialogBuilder.AddAttribute(77, "Content", (RenderFragment)(contentBuilder =>
                {
                    if (renameAv != null)
                    {
                        contentBuilder.OpenElement(78, "div");
                        contentBuilder.AddAttribute(79, "style", "font-size:large");
                        contentBuilder.AddMarkupContent(80, "If you Confirm Renaming this variable all of this variable instances in other Actions will be renamed to ");
                        contentBuilder.OpenElement(81, "b");
                        // Shows the pending text from newName, which the Rename button will apply.
                        contentBuilder.AddContent(82, newName);
                        contentBuilder.CloseElement();
                        contentBuilder.AddMarkupContent(83, " !");
                        contentBuilder.CloseElement();
                    }
                    else
                    {
                        contentBuilder.AddMarkupContent(84, "<div style=\"font-size:large\">To delete this Variable you should delete all Variable instances that used in other Actions !</div>");
                    }

                    contentBuilder.OpenElement(85, "div");
                    contentBuilder.AddAttribute(86, "style", "font-size:large;margin-top:1rem;");
                    // Singular wording for one referencing action, plural for more than one.
                    contentBuilder.AddContent(87, "This variable Used in " + (usedVariableInfo.Count > 1 ? "These Actions" : "This Action") + " :");
                    contentBuilder.CloseElement();
                    contentBuilder.AddMarkupContent(88, " ");

                    contentBuilder.OpenElement(89, "div");
                    contentBuilder.OpenElement(90, "ul");
                    foreach (var info in usedVariableInfo)
                    {
                        contentBuilder.OpenElement(91, "li");
                        contentBuilder.OpenElement(92, "div");
                        contentBuilder.AddAttribute(93, "class", "d-flex justify-content-between");

                        contentBuilder.OpenElement(94, "div");
                        contentBuilder.AddContent(95, "Use in ");
                        contentBuilder.OpenElement(96, "b");
                        contentBuilder.AddContent(97, info.ActionName);
                        contentBuilder.CloseElement();
                        contentBuilder.AddContent(98, " Action . Property in Used : ");
                        contentBuilder.OpenElement(99, "i");
                        contentBuilder.AddContent(100, info.PropertyName);
                        contentBuilder.CloseElement();
                        contentBuilder.CloseElement();
                        contentBuilder.AddMarkupContent(101, " ");

                        contentBuilder.OpenElement(102, "div");
                        contentBuilder.AddAttribute(103, "title", "Go to " + info.ActionName + " Action");
                        contentBuilder.AddAttribute(104, "style", "cursor:pointer;");
                        contentBuilder.OpenElement(105, "i");
                        contentBuilder.AddAttribute(106, "class", "fas fa-sign-out-alt text-warning");
                        // Each icon's lambda captures its own loop item, so it navigates to the
                        // action listed on that line.
                        contentBuilder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToAction(info.ActionId)));
                        contentBuilder.CloseElement();
                        contentBuilder.CloseElement();

                        contentBuilder.CloseElement();
                        contentBuilder.CloseElement();
                    }
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(108, " ");

                dialogBuilder.OpenComponent<DialogButtons>(109);
                dialogBuilder.AddAttribute(110, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    if (renameAv != null)
                    {
                        buttonsBuilder.OpenComponent<DialogButton>(111);
                        buttonsBuilder.AddComponentParameter(112, "IsPrimary", true);
                        // Re-enters RenameHandler for the stored row with forceRename true, which
                        // applies newName without a further check.
                        buttonsBuilder.AddComponentParameter(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenameHandler(renameAv, true)));
                        buttonsBuilder.AddAttribute(114, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(115, "Rename")));
                        buttonsBuilder.CloseComponent();
                        buttonsBuilder.AddMarkupContent(116, " ");
                        buttonsBuilder.OpenComponent<DialogButton>(117);
                        // Goes through CancelRenaming, which resets newName and hides the dialog.
                        buttonsBuilder.AddComponentParameter(118, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CancelRenaming(renameAv)));
                        buttonsBuilder.AddAttribute(119, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(120, "Cancel")));
                        buttonsBuilder.CloseComponent();
                    }
                    else
                    {
                        buttonsBuilder.OpenComponent<DialogButton>(121);
                        buttonsBuilder.AddComponentParameter(122, "IsPrimary", true);
                        // For the delete notice this only hides the dialog. The variable stays in
                        // the list.
                        buttonsBuilder.AddComponentParameter(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showConfirmation = false));
                        buttonsBuilder.AddAttribute(124, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(125, "Close")));
                        buttonsBuilder.CloseComponent();
                    }
                }));
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(126, " ");

                dialogBuilder.OpenComponent<DialogEvents>(127);
                // Closing the dialog by any route also clears the flag.
                dialogBuilder.AddComponentParameter(128, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => showConfirmation = false));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

}
