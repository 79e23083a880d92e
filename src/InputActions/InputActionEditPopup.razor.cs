/*
 * Renders an editor for an InputAction: a label textbox, a drag-reorderable table of its input
 * parameters with edit and delete buttons, two button-style pickers, and two modal dialogs, one
 * for a preview and one for the parameter editor. The render tree is built by hand from the
 * component's fields: showPreview and showParameterPopup control dialog visibility, inputParameter
 * and isNewParameter feed the editor dialog, and dragStarted with the two drag indexes decides
 * where drop-zone rows appear. OnParametersSet must run before rendering so that
 * outgoingParameters exists and Label is non-null. Edit is disabled for any parameter whose name
 * matches a filtered outgoing variable, and delete is disabled only when that variable is reported
 * in use.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.PelvevanVariable;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions;

/// <summary>
/// Editor body for one InputAction. All edits mutate the bound InputAction and its InputParameters
/// list in place.
/// </summary>
public class InputActionEditPopup : PelvevanSolutionComponentBase
{
    /// <summary>
    /// Dereferenced without null checks in rendering and in every handler, so it must be supplied
    /// before the first OnParametersSet.
    /// </summary>
    [Parameter] public InputAction? InputAction { get; set; }
    
    /// <summary>
    /// Instance handed to the editor dialog. For an edit it is the list's own object; for a new
    /// parameter or after a cancel it is a fresh one.
    /// </summary>
    private InputActionParameter inputParameter;
    private List<string> errors;
    /// <summary>
    /// Outgoing cascaded variable metadata without ActionName and ActionDescription. The edit and
    /// delete checks read it, and it is rebuilt after a delete that removes metadata.
    /// </summary>
    private List<ActionVariableMeta> outgoingParameters;
    private bool isNewParameter=false;
    private bool showParameterPopup;
    private bool showPreview = false;
    /// <summary>
    /// Supplies the confirmation prompts used by DeleteParameter.
    /// </summary>
    [Inject] SfDialogService dialogService { get; set; }
    private bool isDeleteValidation=false;
    /// <summary>
    /// Tooltip texts for disabled buttons. They are written as a side effect of the checks called
    /// during rendering, so each one holds the value from the most recent row that was checked.
    /// </summary>
    private string deleteInUseVariableMessage = "";
    private string editInUseVariableMessage = "";

    /// <summary>
    /// Sequence numbers are fixed literals, and rows in the loop reuse the same numbers, so Blazor
    /// diffs the rows by position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "edit-card");
        builder.AddMarkupContent(2, "<div class=\"card-header\"><label>\n            Input Label\n        </label></div>\n    ");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-element");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "w-100");
        builder.OpenComponent<PelvevanDynamicVariableTextbox>(7);
        builder.AddComponentParameter(8, "Text", InputAction.Label.Value);
        // Writes the label straight into the model; OnParametersSet guarantees Label is not null
        // here.
        builder.AddComponentParameter(9, "TextChanged", EventCallback.Factory.Create<string>(this, value => InputAction.Label.Value = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(10, "\n\n");

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "edit-card");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "card-header");
        builder.OpenElement(15, "div");
        builder.AddMarkupContent(16, "<label>\n                Input Parameters :\n            </label>\n            ");
        builder.OpenElement(17, "span");
        builder.AddAttribute(18, "class", "ms-3");
        builder.OpenElement(19, "button");
        builder.AddAttribute(20, "class", "btn btn-sm btn-primary");
        // Only sets the flag. The preview dialog below reads showPreview as its Visible value.
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showPreview = true));
        builder.AddMarkupContent(22, "\n                    Preview\n                ");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(23, "\n\n    ");
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "card-element");
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class");
        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "class", "btn btn-sm btn-success");
        builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewParameter));
        builder.AddMarkupContent(31, "\n                Add Input Parameter\n            ");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(32, "\n        ");
        builder.OpenElement(33, "table");
        builder.AddAttribute(34, "class", "table table-striped table-hover");
        builder.AddMarkupContent(35, "<thead><tr><th style=\"width:10%\">Name</th>\n                    <th style=\"width:15%\">Label</th>\n                    <th style=\"width:10%\">Type</th>\n                    <th style=\"width:10%\">Required</th>\n                    <th style=\"width:10%\">Read Only</th>\n                    <th style=\"width:5%\"></th>\n                    <th style=\"width:5%\"></th></tr></thead>\n            ");
        builder.OpenElement(36, "tbody");
        // Each parameter gets its own data row. While a drag is active it can also get a drop-zone
        // row before it (for rows above the dragged one) or after it (for rows below).
        foreach (var parameter in InputAction.InputParameters)
        {
            // A zone goes above rows whose index is smaller than the dragged row's. Example:
            // dragging index 3 puts zones above rows 0–2 and below rows 4 onward; the dragged row
            // gets none.
            if (dragStarted && parameter != InputAction.InputParameters[draggedItemIndex] && draggedItemIndex > GetParameterIndex(parameter))
            {
                builder.OpenElement(37, "tr");
                builder.AddAttribute(38, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnDrop(parameter)));
                builder.AddEventPreventDefaultAttribute(39, "ondragover", true);
                // Adds "over" to the zone of the row the pointer is currently hovering, based on
                // dragOverItemIndex.
                builder.AddAttribute(40, "class", "drop-zone " + (parameter == InputAction.InputParameters[dragOverItemIndex] ? "over" : ""));
                builder.AddMarkupContent(41, "<td class=\"p-0\" colspan=\"10\" height=\"1px\"></td>");
                builder.CloseElement();
            }

            builder.OpenElement(42, "tr");
            builder.AddAttribute(43, "draggable", "true");
            builder.AddAttribute(44, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => DragStarted(parameter)));
            builder.AddAttribute(45, "ondragover", EventCallback.Factory.Create<DragEventArgs>(this, args => DragOver(args, parameter)));
            // Ending the drag clears the flag, so the drop zones and the drag-row style disappear
            // on the next render.
            builder.AddAttribute(46, "ondragend", EventCallback.Factory.Create<DragEventArgs>(this, () => dragStarted = false));
            builder.AddAttribute(47, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnDrop(parameter)));
            // Preventing the default on dragover is what lets the browser fire drop on this row.
            builder.AddEventPreventDefaultAttribute(48, "ondragover", true);
            builder.AddAttribute(49, "class", RowClass(parameter));
            builder.OpenElement(50, "td");
            builder.AddContent(51, parameter.Name);
            builder.CloseElement();
            builder.AddMarkupContent(52, "\n                        ");
            builder.OpenElement(53, "td");
            builder.AddContent(54, parameter.Label.Value);
            builder.CloseElement();
            builder.AddMarkupContent(55, "\n                        ");
            builder.OpenElement(56, "td");
            builder.AddContent(57, parameter.InputType.ToString());
            builder.CloseElement();
            builder.AddMarkupContent(58, "\n                        ");
            builder.OpenElement(59, "td");
            builder.OpenElement(60, "i");
            builder.AddAttribute(61, "class", parameter.IsRequired ? "fas fa-check text-success" : "fas fa-times text-danger");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(62, "\n                        ");
            builder.OpenElement(63, "td");
            builder.OpenElement(64, "i");
            builder.AddAttribute(65, "class", parameter.ReadOnly ? "fas fa-check text-success" : "fas fa-times text-danger");
            builder.CloseElement();
            builder.CloseElement();

            // CheckForEdit also sets editInUseVariableMessage for this row when it returns false,
            // and the disabled branch shows that text.
            if (CheckForEdit(parameter))
            {
                builder.OpenElement(66, "td");
                builder.OpenElement(67, "div");
                builder.OpenElement(68, "button");
                builder.AddAttribute(69, "class", "btn btn-sm");
                builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditParameter(parameter)));
                builder.AddMarkupContent(71, "<i class=\"fas fa-pen text-success\"></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // The disabled button sits inside a div whose title carries the reason just
                // computed for this row.
                builder.OpenElement(161, "td");
                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "title", editInUseVariableMessage);
                builder.OpenElement(74, "button");
                builder.AddAttribute(75, "disabled", "true");
                builder.AddAttribute(76, "class", "btn btn-sm");
                builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditParameter(parameter)));
                builder.AddMarkupContent(78, "<i class=\"fas fa-pen text-success\"></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Called again for the delete cell. It resets deleteInUseVariableMessage and
            // recomputes it for this row before the title below reads it.
            if (CheckOutgoingParameters(parameter))
            {
                builder.OpenElement(79, "td");
                builder.OpenElement(80, "div");
                builder.OpenElement(81, "button");
                builder.AddAttribute(82, "class", "btn btn-sm");
                builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteParameter(parameter)));
                builder.AddMarkupContent(84, "<i class=\"fas fa-trash text-danger\"></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(85, "td");
                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "title", deleteInUseVariableMessage);
                builder.OpenElement(88, "button");
                builder.AddAttribute(89, "disabled", "true");
                builder.AddAttribute(90, "class", "btn btn-sm");
                builder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteParameter(parameter)));
                builder.AddMarkupContent(92, "<i class=\"fas fa-trash text-danger\"></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // A zone goes below rows after the dragged one, so dropping there lands the item just
            // after that row (see OnDrop).
            if (dragStarted && parameter != InputAction.InputParameters[draggedItemIndex] && draggedItemIndex < GetParameterIndex(parameter))
            {
                builder.OpenElement(93, "tr");
                builder.AddAttribute(94, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnDrop(parameter)));
                builder.AddEventPreventDefaultAttribute(95, "ondragover", true);
                builder.AddAttribute(96, "class", "drop-zone " + (parameter == InputAction.InputParameters[dragOverItemIndex] ? "over" : ""));
                builder.AddMarkupContent(97, "<td class=\"p-0\" colspan=\"10\" height=\"1px\"></td>");
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(98, "\n\n");

        builder.OpenElement(99, "div");
        builder.AddAttribute(100, "class", "edit-card");
        builder.AddMarkupContent(101, "<div class=\"card-header\"><div><label>Confirm Button Style : </label></div></div>\n    ");
        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "class", "card-element");
        builder.OpenElement(104, "div");
        // Only the style object and CustomText are passed; no change callback is wired, so the
        // child works on InputAction.ConfirmButtonStyle as given.
        builder.OpenComponent<ButtonStyleComponent>(105);
        builder.AddComponentParameter(106, "ButtonStyle", InputAction.ConfirmButtonStyle);
        builder.AddComponentParameter(107, "CustomText", true);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(108, "\n\n");

        builder.OpenElement(109, "div");
        builder.AddAttribute(110, "class", "edit-card");
        builder.AddMarkupContent(111, "<div class=\"card-header\"><div><label>Discard Button Style : </label></div></div>\n    ");
        builder.OpenElement(112, "div");
        builder.AddAttribute(113, "class", "card-element");
        builder.OpenElement(114, "div");
        builder.OpenComponent<ButtonStyleComponent>(115);
        builder.AddComponentParameter(116, "ButtonStyle", InputAction.DiscardButtonStyle);
        builder.AddComponentParameter(117, "CustomText", true);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(118, "\n\n\n");

        // Preview dialog. Both VisibleChanged and the OnClose event reset showPreview, so it can
        // be reopened after any kind of close.
        builder.OpenComponent<SfDialog>(119);
        builder.AddComponentParameter(120, "AllowDragging", true);
        builder.AddComponentParameter(121, "IsModal", true);
        builder.AddComponentParameter(122, "CloseOnEscape", true);
        builder.AddComponentParameter(123, "ShowCloseIcon", true);
        builder.AddComponentParameter(124, "Width", "60%");
        builder.AddComponentParameter(125, "Visible", showPreview);
        builder.AddComponentParameter(126, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showPreview = value));
        builder.AddAttribute(127, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<InputPreviewComponent>(128);
            dialog.AddComponentParameter(129, "InputAction", InputAction);
            dialog.CloseComponent();
            dialog.AddMarkupContent(130, "\n\n    ");
            dialog.OpenComponent<DialogEvents>(131);
            dialog.AddComponentParameter(132, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => showPreview = false));
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(133, "\n\n");

        // Parameter editor dialog. It shows "New" or "Edit" in the header depending on
        // isNewParameter.
        builder.OpenComponent<SfDialog>(134);
        builder.AddComponentParameter(135, "IsModal", true);
        builder.AddComponentParameter(136, "CloseOnEscape", true);
        builder.AddComponentParameter(137, "ShowCloseIcon", true);
        builder.AddComponentParameter(138, "AllowDragging", true);
        builder.AddComponentParameter(139, "Width", "70%");
        builder.AddComponentParameter(140, "Visible", showParameterPopup);
        builder.AddComponentParameter(141, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showParameterPopup = value));
        builder.AddAttribute(142, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(143);
            dialog.AddAttribute(144, "Header", (RenderFragment)(header =>
            {
                header.OpenElement(145, "div");
                header.AddContent(146, isNewParameter ? "New Input Parameter" : "Edit Input Parameter");
                header.CloseElement();
            }));
            dialog.AddAttribute(147, "Content", (RenderFragment)(content =>
            {
                // Cascades the action under the name "InputAction" so components inside the editor
                // can reach it.
                content.OpenComponent<CascadingValue<InputAction>>(148);
                content.AddComponentParameter(149, "Name", "InputAction");
                content.AddComponentParameter(150, "Value", InputAction);
                content.AddComponentParameter(151, "ChildContent", (RenderFragment)(cascaded =>
                {
                    cascaded.OpenElement(152, "div");
                    cascaded.AddAttribute(153, "class");
                    cascaded.OpenComponent<NewInputParameterComponent>(154);
                    cascaded.AddComponentParameter(155, "InputActionParameter", inputParameter);
                    cascaded.AddComponentParameter(156, "IsNewParameter", isNewParameter);
                    // The child's close request runs the same reset as closing the dialog itself.
                    cascaded.AddComponentParameter(157, "OnDialogClose", EventCallback.Factory.Create(this, CancelPopup));
                    cascaded.CloseComponent();
                    cascaded.CloseElement();
                }));
                content.CloseComponent();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(158, "\n    ");
            dialog.OpenComponent<DialogEvents>(159);
            // Closing by the icon or Escape also runs CancelPopup, which clears the editing
            // reference and the new flag.
            dialog.AddComponentParameter(160, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, CancelPopup));
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs before each render that follows a parameter update. inputParameter is created only when
    /// null, so an open editor keeps its instance across parent updates.
    /// </summary>
    protected override void OnParametersSet()
    {
        UpdateOutGoingParameters();
        InputAction.Label ??= new PelvevanParameter();
        if (inputParameter == null) inputParameter = new InputActionParameter();
        errors = new List<string>();
    }

    private void UpdateOutGoingParameters()
    {
        // The two built-in names are filtered out by LocalName, so they never block editing or
        // deleting a parameter with the same name.
        outgoingParameters = InputAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription").ToList();
    }
    /// <summary>
    /// Starts the dialog with a blank parameter and the new-parameter flag set.
    /// </summary>
    private void AddNewParameter()
    {
        inputParameter = new InputActionParameter();
        isNewParameter = true;
        showParameterPopup = true;
    }
    
    /// <summary>
    /// Takes one of two paths. If an outgoing variable shares the parameter's name, the user is
    /// warned that the variable goes too; otherwise a plain confirmation is asked. StateHasChanged
    /// at the end is needed because the awaited dialog finishes after the event callback's own
    /// render.
    /// </summary>
    private  async void DeleteParameter(InputActionParameter parameter)
    {
        if (outgoingParameters!=null && outgoingParameters.Any(x => x.LocalName == parameter.Name))
        {
              bool result =await dialogService.ConfirmAsync($"Delete {parameter.Name} parameter also delete it from outgoing parameters . Are you sure you want to delete?", "Delete Confirmation",
                new DialogOptions()
                {
                    PrimaryButtonOptions = new DialogButtonOptions()
                    {
                        Content = "Delete"
                    },
                    CancelButtonOptions = new DialogButtonOptions()
                    {
                        Content = "Cancel"
                    }
                });
               // Cancelling returns before any change, so no re-render is needed.
               if(result == false) return;
               
               // Outgoing metadata goes first, then the parameter, and then the filtered cache is
               // refreshed so the next render's checks do not see the removed name.
               InputAction.OutgoingCascadedVariablesMeta.RemoveAll(x => x.LocalName == parameter.Name);
               InputAction.InputParameters.Remove(parameter);
               UpdateOutGoingParameters();
        }
        else
        {
            var confirm =await dialogService
                .ConfirmAsync("Do you want to delete this parameter ?", "Delete Confirmation");

            if (confirm)
            {
                InputAction.InputParameters.Remove(parameter);
            }
        }

        StateHasChanged();
    }
    /// <summary>
    /// Passes the live list instance, so the editor works on the object shown in the table.
    /// </summary>
    private void EditParameter(InputActionParameter parameter)
    {
        inputParameter = parameter;
        isNewParameter = false;
        showParameterPopup = true;
    }
    /// <summary>
    /// Resets editor state so the next open starts clean, whether it was closed by the child or by
    /// the dialog.
    /// </summary>
    private void CancelPopup()
    {
        inputParameter = new InputActionParameter();
        showParameterPopup = false;
        isNewParameter = false;
    }

    /// <summary>
    /// Indexes into InputAction.InputParameters. They are only read while dragStarted is true.
    /// </summary>
    private bool dragStarted = false;
    private int draggedItemIndex;
    private int dragOverItemIndex;

    /// <summary>
    /// Styles only the row being dragged, and only while a drag is active.
    /// </summary>
    private string RowClass(InputActionParameter parameter)
    {
        if (!dragStarted)
        {
            return "";
        }

        if (parameter == InputAction.InputParameters[draggedItemIndex])
        {
            return "drag-row";
        }

        return "";
    }

    /// <summary>
    /// The over-index starts equal to the dragged index, so the "over" comparison has a valid index
    /// before any dragover fires.
    /// </summary>
    private void DragStarted(InputActionParameter inputParameter)
    {
        dragStarted = true;
        draggedItemIndex = GetParameterIndex(inputParameter);
        dragOverItemIndex = draggedItemIndex;
    }
    
    /// <summary>
    /// Records which row is under the pointer so its drop zone can be highlighted.
    /// </summary>
    private void DragOver(DragEventArgs args,InputActionParameter inputParameter)
    {
        dragOverItemIndex = GetParameterIndex(inputParameter);
    }
    
    /// <summary>
    /// The target index is taken before the removal. Example: dragging index 3 onto row 1 removes 3
    /// and inserts at 1. Dragging index 3 onto row 5 computes 5, the removal shifts that row to 4,
    /// and the insert at 5 puts the item after it. Dropping a row on itself leaves the order
    /// unchanged.
    /// </summary>
    private void OnDrop(InputActionParameter inputParameter)
    {
        if (inputParameter != null)
        {
            var indexToInsert = GetParameterIndex(inputParameter);
            var itemToMove    = InputAction.InputParameters[draggedItemIndex];

            InputAction.InputParameters.RemoveAt(draggedItemIndex);
            InputAction.InputParameters.Insert(indexToInsert, itemToMove);
            // Queues a re-render through the component's dispatcher after the list is reordered.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Editing is blocked in two cases: the parameter fails the in-use delete check, or its name
    /// matches any filtered outgoing variable, even one not in use.
    /// </summary>
    private bool CheckForEdit(InputActionParameter inputParameter)
    {
        bool  CheckResult = CheckOutgoingParameters(inputParameter);
        if (CheckResult == false)
        {
            editInUseVariableMessage = inputParameter.Name+" Parameter cannot be edited because it is used in a child action or outgoing variables";
            return false;
        }

        if (outgoingParameters != null)
            if (outgoingParameters.Any(x => x.LocalName == inputParameter.Name))
            {
                editInUseVariableMessage = inputParameter.Name+" Parameter cannot be edited because it is used in a child action or outgoing variables";
                return false;
            }

        return true; 
    }

    /// <summary>
    /// Lookup uses List.IndexOf, which gives -1 when the parameter is not in the list.
    /// </summary>
    private int GetParameterIndex(InputActionParameter inputParameter)
    {
        int index =InputAction.InputParameters.IndexOf(inputParameter);
        return index;
    }

    /// <summary>
    /// Asks the action whether each filtered outgoing variable is in use. It returns false only
    /// when an in-use variable has this parameter's name. Example: outgoing A and B, with only B
    /// logged; parameter B gives false with a message, and parameter A gives true.
    /// </summary>
    private bool CheckOutgoingParameters(InputActionParameter inputParameter)
    {
        // Cleared first so a row that passes never shows a message left over from an earlier row.
        deleteInUseVariableMessage = "";
        if (outgoingParameters!=null)
        {
            foreach (var action in outgoingParameters)
            {
                List<VariableInUseLog> VariableLogs = InputAction.VariableIsInUse(action);
                if (VariableLogs != null && VariableLogs.Count > 0)
                {
                    if (action.LocalName == inputParameter.Name)
                    {
                        deleteInUseVariableMessage = inputParameter.Name+" Parameter cannot be deleted because it is used in a child action";
                        return false;
                    }
                }                
            }
        }
        
        return true;
    } 
}
