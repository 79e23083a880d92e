/*
 * Edits the list of variable-setting items held by the SetVariableAction parameter, using a
 * fixed-width list on the left and an item editor on the right. Each of the five toolbar buttons
 * creates an item of one kind, adds it straight to SetVariableAction.Items and switches the right
 * pane to new mode, which shows the editor for that kind. Clicking a row switches to edit mode,
 * which shows the editor for that row's item. The two modes share isNewVariable, variableTypes,
 * selectedItem and the per-kind item fields: new mode reads variableTypes plus the matching field,
 * while edit mode reads selectedItem. When a child editor raises OnVariableCreate, SetVariableItem
 * makes sure the item is in the list, leaves new mode and rerenders.
 */
#pragma warning disable BL0005, BL0003, BL0006, OBRARO_F073

namespace Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions
{
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.AspNetCore.Components;
    using Pelvevan.Models.Actions;
    using Syncfusion.Blazor.SplitButtons;
    /// <summary>
    /// All edited items live in SetVariableAction.Items. Every handler below changes that list in
    /// place, and the fields only track what the right pane shows.
    /// </summary>
    public class SetVariableActionEditComponent : PelvevanSolutionComponentBase
    {
        #region Serivce
        /// <summary>
        /// Used in one place only, to build the suggestion list that is cascaded to the child
        /// editors on each render of the right pane.
        /// </summary>
        [Inject]
        private Pelvevan.Services.EditorServices.IActionEditService actionEditService { get; set; }
        #endregion
        #region GUI Events
        /// <summary>
        /// Each per-kind field holds the item most recently created for its kind. New mode passes
        /// it to the matching editor, and RemoveVariable compares against it to decide whether new
        /// mode must close.
        /// </summary>
        private SetNumberVaribaleItem numberVariableItem;
        private SetTextVariableItem textVariableItem;
        private SetDateTimeVariableItem dateTimeVariableItem;
        private SetBooleanVariableItem booleanVariableItem;
        private SetArrayVariableOperator arrayVariableItem;

        /// <summary>
        /// When true, the right pane shows the new-item editor chosen by variableTypes. When false,
        /// it shows the editor for selectedItem, or nothing if selectedItem is null.
        /// </summary>
        private bool isNewVariable = false;
        /// <summary>
        /// Chooses which editor new mode renders. Only the five Set* handlers assign it, each
        /// before calling NewVariable.
        /// </summary>
        private VariableTypes variableTypes;
        private string buttonName = "Text";
        /// <summary>
        /// Compared by reference against each row to add the "active" class. NewVariable clears it,
        /// so no row is highlighted in new mode.
        /// </summary>
        private ISetVariableItem selectedItem;

        /// <summary>
        /// Each value pairs with exactly one concrete item type in the render switch and in the
        /// Set* handlers, so adding a kind means touching all of them.
        /// </summary>
        private enum VariableTypes
        {
            Text,
            Number,
            DateTime,
            Boolean,
            Array
        }
        #endregion
        #region BuildRenderTree

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            #pragma warning disable 1998 // This async method lacks 'await' operators and will run synchronously
            // Toolbar with one button per kind, each bound to its Set* handler. Because the
            // callbacks target this component, Blazor rerenders it after each handler returns.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "mt-3 mb-3 d-flex");
            __builder.OpenElement(2, "button");
            __builder.AddAttribute(3, "class", "btn btn-sm btn-primary me-3");
            __builder.AddAttribute(4, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SetTextVariable));
            __builder.AddContent(5, "Set Text Variable");
            __builder.CloseElement();
            __builder.AddMarkupContent(6, "\n    ");
            __builder.OpenElement(7, "button");
            __builder.AddAttribute(8, "class", "btn btn-sm me-3 btn-primary");
            __builder.AddAttribute(9, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SetNumberVariable));
            __builder.AddContent(10, "Set Number Variable");
            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\n    ");
            __builder.OpenElement(12, "button");
            __builder.AddAttribute(13, "class", "btn btn-sm me-3 btn-primary");
            __builder.AddAttribute(14, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SetDateTimeVariable));
            __builder.AddContent(15, "Set Date Time Variable");
            __builder.CloseElement();
            __builder.AddMarkupContent(16, "\n    ");
            __builder.OpenElement(17, "button");
            __builder.AddAttribute(18, "class", "btn btn-sm me-3 btn-primary");
            __builder.AddAttribute(19, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SetBooleanVariable));
            __builder.AddContent(20, "Set Boolean Variable");
            __builder.CloseElement();
            __builder.AddMarkupContent(21, "\n    ");
            __builder.OpenElement(22, "button");
            __builder.AddAttribute(23, "class", "btn btn-sm me-3 btn-primary");
            __builder.AddAttribute(24, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SetArrayVariable));
            __builder.AddContent(25, "Set Array Variable");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(26, "\n");




            // Two-pane splitter: the variable list sits on the left and the editor for the current
            // mode on the right.
            __builder.OpenElement(27, "div");
            __builder.AddAttribute(28, "class", "setVariable-edit-container d-flex");
            __builder.OpenComponent<Syncfusion.Blazor.Layouts.SfSplitter>(29);
            __builder.AddAttribute(30, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<Syncfusion.Blazor.Layouts.SplitterPanes>(31);
                __builder2.AddAttribute(32, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.OpenComponent<Syncfusion.Blazor.Layouts.SplitterPane>(33);
                    // Turning off resizing and setting the size to 200px keeps the list pane at a
                    // fixed width.
                    __builder3.AddComponentParameter(34, "Resizable", false);
                    __builder3.AddComponentParameter(35, "Size", "200px");
                    __builder3.AddAttribute(36, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                    {
                        __builder4.OpenElement(37, "div");
                        __builder4.AddAttribute(38, "class", "left-side");
                        __builder4.OpenElement(39, "table");
                        __builder4.AddAttribute(40, "class", "table table-sm table-hover table-valign-center custom-hoverable-table list-page table-borderless");
                        __builder4.AddMarkupContent(41, "<thead><tr><th>Variable List</th>\n                                <th></th></tr></thead>\n                        ");
                        __builder4.OpenElement(42, "tbody");

                        // Only items with a non-null Input get a row. Items whose Input is null
                        // stay in the list but are not shown and cannot be selected or deleted
                        // from here.
                        foreach (var item in SetVariableAction.Items)
                        {
                            if (item.Input != null)
                            {
                                __builder4.OpenElement(43, "tr");
                                __builder4.OpenElement(44, "td");
                                __builder4.AddAttribute(45, "width", "90%");
                                __builder4.OpenElement(46, "button");
                                __builder4.AddAttribute(47, "type", "button");
                                __builder4.AddAttribute(48, "title", item.Input.Name);
                                // The lambda captures the foreach variable, which C# scopes to
                                // each iteration, so every row's select and delete buttons act on
                                // that row's own item.
                                __builder4.AddAttribute(49, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SelectedVariable(item)));
                                // Reference equality with selectedItem highlights at most the one
                                // row that edit mode is showing.
                                __builder4.AddAttribute(50, "class", "py-2 list-group-item list-group-item-action text-center " + (item == selectedItem ? "active" : ""));
                                // The label is the name followed by the kind, e.g. an item named
                                // "Total" of type SetNumberVaribaleItem reads "Total (Number)".
                                __builder4.AddContent(51, item.Input.Name + " (" + GetVariableType(item) + ")");
                                __builder4.CloseElement();
                                __builder4.CloseElement();
                                __builder4.AddMarkupContent(52, "\n                                        ");
                                __builder4.OpenElement(53, "td");
                                __builder4.AddAttribute(54, "class", "list-group-item-action");
                                __builder4.OpenElement(55, "button");
                                __builder4.AddAttribute(56, "class", "btn btn-sm");
                                // Deletes this row's item through RemoveVariable, which also
                                // closes the editor if it was showing this item.
                                __builder4.AddAttribute(57, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => RemoveVariable(item)));
                                __builder4.AddMarkupContent(58, "<i class=\"fas fa-trash text-danger\"></i>");
                                __builder4.CloseElement();
                                __builder4.CloseElement();
                                __builder4.CloseElement();
                            }
                        }

                        __builder4.CloseElement();
                        __builder4.CloseElement();

                        __builder4.CloseElement();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(59, "\n            ");
                    __builder3.OpenComponent<Syncfusion.Blazor.Layouts.SplitterPane>(60);
                    __builder3.AddAttribute(61, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                    {
                        // Descendant editors can receive this list as a cascading parameter named
                        // "SuggestionVariables". Because GetSuggestions is called inline, the list
                        // is rebuilt on every render of this pane, using the current Solution and
                        // action.
                        __builder4.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<System.Collections.Generic.List<Pelvevan.Models.Actions.MonacoSuggestionModel>>>(62);
                        __builder4.AddComponentParameter(63, "Name", "SuggestionVariables");
                        __builder4.AddComponentParameter(64, "Value", actionEditService.GetSuggestions(Solution, SetVariableAction, new List<string> { "SetVariable" }));
                        #pragma warning restore BL0005 // Component parameter should not be set outside of its component.
                        __builder4.AddAttribute(65, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                        {
                            __builder5.OpenElement(66, "div");
                            __builder5.AddAttribute(67, "class", "right-side p-3");


                            // In new mode the editor is chosen by variableTypes, not by the
                            // runtime type of an item. It is given the per-kind field that the
                            // Set* handler just filled.
                            if (isNewVariable)
                            {
                                switch (variableTypes)
                                {
                                    case VariableTypes.Text:
                                        __builder5.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions.TextVariableItemComponent>(68);
                                        __builder5.AddComponentParameter(69, "SetVariableAction", SetVariableAction);
                                        __builder5.AddComponentParameter(70, "TextVariableItem", textVariableItem);
                                        __builder5.AddComponentParameter(71, "OnVariableCreate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Pelvevan.Models.Actions.SetTextVariableItem>(this, SetVariableItem));
                                        // OnNameChange lets the child request a rerender here, so
                                        // the left-hand label follows the name as it is edited.
                                        // Only new-mode editors get this callback.
                                        __builder5.AddComponentParameter(72, "OnNameChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => StateHasChanged()));
                                        __builder5.CloseComponent();
                                        break;
                                    case VariableTypes.Number:
                                        __builder5.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions.NumberVariableItemComponent>(73);
                                        __builder5.AddComponentParameter(74, "SetVariableAction", SetVariableAction);
                                        __builder5.AddComponentParameter(75, "NumberVariableItem", numberVariableItem);
                                        __builder5.AddComponentParameter(76, "OnVariableCreate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Pelvevan.Models.Actions.SetNumberVaribaleItem>(this, SetVariableItem));
                                        __builder5.AddComponentParameter(77, "OnNameChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => StateHasChanged()));
                                        __builder5.CloseComponent();
                                        break;
                                    case VariableTypes.DateTime:
                                        __builder5.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions.DateTimeVariableItemComponent>(78);
                                        __builder5.AddComponentParameter(79, "SetVariableAction", SetVariableAction);
                                        __builder5.AddComponentParameter(80, "DateTimeVariableItem", dateTimeVariableItem);
                                        __builder5.AddComponentParameter(81, "OnVariableCreate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Pelvevan.Models.Actions.SetDateTimeVariableItem>(this, SetVariableItem));
                                        __builder5.AddComponentParameter(82, "OnNameChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => StateHasChanged()));
                                        __builder5.CloseComponent();
                                        break;
                                    case VariableTypes.Boolean:
                                        __builder5.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions.BooleanVariableItemComponent>(83);
                                        __builder5.AddComponentParameter(84, "SetVariableAction", SetVariableAction);
                                        __builder5.AddComponentParameter(85, "BooleanVariableItem", booleanVariableItem);
                                        __builder5.AddComponentParameter(107, "OnVariableCreate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Pelvevan.Models.Actions.SetBooleanVariableItem>(this, SetVariableItem));
                                        __builder5.AddComponentParameter(86, "OnNameChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => StateHasChanged()));
                                        __builder5.CloseComponent();
                                        break;
                                    case VariableTypes.Array:
                                        __builder5.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions.ArrayVariableItemComponent>(108);
                                        __builder5.AddComponentParameter(109, "SetVariableAction", SetVariableAction);
                                        __builder5.AddComponentParameter(110, "ArrayVariableItem", arrayVariableItem);
                                        __builder5.AddComponentParameter(111, "OnVariableCreate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Pelvevan.Models.Actions.SetArrayVariableOperator>(this, SetVariableItem));
                                        __builder5.AddComponentParameter(112, "OnNameChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => StateHasChanged()));
                                        __builder5.CloseComponent();
                                        break;
                                }
                            }
                            else
                            {
                                // Edit mode picks the editor from the runtime type of
                                // selectedItem. If nothing is selected, the pane stays empty.
                                if (selectedItem != null)
                                {
                                    // Update existing variable
                                    
                                    switch (selectedItem)
                                    {
                                        // Each pattern variable has the same name as a field and
                                        // hides it inside its case. The editor therefore receives
                                        // the selected item, not the per-kind field.
                                        case SetTextVariableItem textVariableItem:
                                            __builder5.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions.TextVariableItemComponent>(87);
                                            __builder5.AddComponentParameter(88, "SetVariableAction", SetVariableAction);
                                            __builder5.AddComponentParameter(89, "TextVariableItem", textVariableItem);
                                            __builder5.AddComponentParameter(90, "OnVariableCreate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Pelvevan.Models.Actions.SetTextVariableItem>(this, SetVariableItem));
                                            __builder5.CloseComponent();
                                            break;
                                        case SetNumberVaribaleItem numberVariableItem:
                                            __builder5.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions.NumberVariableItemComponent>(91);
                                            __builder5.AddComponentParameter(92, "SetVariableAction", SetVariableAction);
                                            __builder5.AddComponentParameter(93, "NumberVariableItem", numberVariableItem);
                                            __builder5.AddComponentParameter(94, "OnVariableCreate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Pelvevan.Models.Actions.SetNumberVaribaleItem>(this, SetVariableItem));
                                            __builder5.CloseComponent();
                                            break;
                                        case SetDateTimeVariableItem dateTimeVariableItem:
                                            __builder5.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions.DateTimeVariableItemComponent>(95);
                                            __builder5.AddComponentParameter(96, "SetVariableAction", SetVariableAction);
                                            __builder5.AddComponentParameter(97, "DateTimeVariableItem", dateTimeVariableItem);
                                            __builder5.AddComponentParameter(98, "OnVariableCreate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Pelvevan.Models.Actions.SetDateTimeVariableItem>(this, SetVariableItem));
                                            __builder5.CloseComponent();
                                            break;
                                        case SetBooleanVariableItem booleanVariableItem:
                                            __builder5.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions.BooleanVariableItemComponent>(99);
                                            __builder5.AddComponentParameter(100, "SetVariableAction", SetVariableAction);
                                            __builder5.AddComponentParameter(101, "BooleanVariableItem", booleanVariableItem);
                                            __builder5.AddComponentParameter(102, "OnVariableCreate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Pelvevan.Models.Actions.SetBooleanVariableItem>(this, SetVariableItem));
                                            __builder5.CloseComponent();
                                            break;
                                        case SetArrayVariableOperator arrayVariableItem:
                                            __builder5.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions.ArrayVariableItemComponent>(103);
                                            __builder5.AddComponentParameter(104, "SetVariableAction", SetVariableAction);
                                            __builder5.AddComponentParameter(105, "ArrayVariableItem", arrayVariableItem);
                                            __builder5.AddComponentParameter(106, "OnVariableCreate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Pelvevan.Models.Actions.SetArrayVariableOperator>(this, SetVariableItem));
                                            __builder5.CloseComponent();
                                            break;
                                    }
                                }
                            }
                            __builder5.CloseElement();
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            #pragma warning restore 1998
        }
        #endregion
        #region  Parameters
        /// <summary>
        /// Must be set, with a non-null Items list, before the first render: the render loop
        /// enumerates Items, and every handler adds to or removes from it. Child editors receive
        /// the same object.
        /// </summary>
        [Parameter] public SetVariableAction SetVariableAction { get; set; }
        #endregion
        #region LifeCycle
        /// <summary>
        /// Does nothing, so if a different SetVariableAction is passed in, mode, selection and
        /// per-kind fields carry over from the previous one.
        /// </summary>
        protected override void OnParametersSet()
        {
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Enters new mode and appends a fresh item for whatever kind variableTypes already holds.
        /// Unlike the Set* handlers, it does not change variableTypes.
        /// </summary>
        private void AddNewVariable(ClickEventArgs args)
        {
            isNewVariable = true;
            selectedItem = null;

            switch (variableTypes)
            {
                case VariableTypes.Text:
                     textVariableItem = new SetTextVariableItem();
                     SetVariableAction.Items.Add(textVariableItem);
                    break;
                case VariableTypes.Number:
                     numberVariableItem = new SetNumberVaribaleItem();
                    SetVariableAction.Items.Add(numberVariableItem);
                    break;
                case VariableTypes.DateTime:
                     dateTimeVariableItem = new SetDateTimeVariableItem();
                    SetVariableAction.Items.Add(dateTimeVariableItem);
                    break;
                case VariableTypes.Boolean:
                     booleanVariableItem = new SetBooleanVariableItem();
                    SetVariableAction.Items.Add(booleanVariableItem);
                    break;
                case VariableTypes.Array:
                     arrayVariableItem = new SetArrayVariableOperator();
                    SetVariableAction.Items.Add(arrayVariableItem);
                    break;
            }


        }
        /// <summary>
        /// Maps an item's runtime type to the label shown in the list. An item of any other type,
        /// or null, matches no case and yields an empty string, so its label ends in " ()".
        /// </summary>
        private string GetVariableType(ISetVariableItem variable)
        {
            switch (variable)
            {
                case SetTextVariableItem textVariableItem:
                    return "Text";
                case SetNumberVaribaleItem textVariableItem:
                    return "Number";
                case SetDateTimeVariableItem textVariableItem:
                    return "DateTime";
                case SetBooleanVariableItem textVariableItem:
                    return "Boolean";
                case SetArrayVariableOperator textVariableItem:
                    return "Array";
            }
            return "";
        }
        /// <summary>
        /// The item goes into Items right away, before any editor confirms it, so it stays in the
        /// list even if the user switches away. variableTypes is set first so that the next render
        /// of new mode picks the text editor.
        /// </summary>
        private void SetTextVariable()
        {
            variableTypes = VariableTypes.Text;
            textVariableItem = new SetTextVariableItem();
            SetVariableAction.Items.Add(textVariableItem);
            NewVariable();

        }
        private void SetBooleanVariable()
        {
            variableTypes = VariableTypes.Boolean;
            booleanVariableItem = new SetBooleanVariableItem();
            SetVariableAction.Items.Add(booleanVariableItem);
            NewVariable();
        }
        private void SetNumberVariable()
        {
            variableTypes = VariableTypes.Number;
            numberVariableItem = new SetNumberVaribaleItem();
            SetVariableAction.Items.Add(numberVariableItem);
            NewVariable();
        }
        private void SetDateTimeVariable()
        {
            variableTypes = VariableTypes.DateTime;
            dateTimeVariableItem = new SetDateTimeVariableItem();
            SetVariableAction.Items.Add(dateTimeVariableItem);
            NewVariable();
        }
        private void SetArrayVariable()
        {
            variableTypes = VariableTypes.Array;
            arrayVariableItem = new SetArrayVariableOperator();
            SetVariableAction.Items.Add(arrayVariableItem);
            NewVariable();
        }
        /// <summary>
        /// Leaves new mode and shows the clicked item's editor. The per-kind fields are left alone,
        /// so returning to new mode needs a Set* handler.
        /// </summary>
        private void  SelectedVariable(ISetVariableItem variable)
        {
            isNewVariable = false;
            selectedItem = variable;
        }

        /// <summary>
        /// Removes an item and closes its form if that form is the one shown.
        /// </summary>
        private void RemoveVariable(ISetVariableItem variable)
        {
            // Takes the first matching occurrence out of the list. If the item is absent, the list
            // is unchanged and the checks below still run.
            SetVariableAction.Items.Remove(variable);
            // Clearing the selection keeps edit mode from showing an editor for an item that is no
            // longer in the list.
            if (variable == selectedItem)
                selectedItem = null;
            // New mode closes only when the removed item is the one it is showing. That requires
            // both the current kind and its field to match, because the fields of other kinds may
            // still hold older items. Example: in text mode, deleting an older number item leaves
            // the text editor open.
            if (isNewVariable &&
                ((variableTypes == VariableTypes.Text && variable == textVariableItem) ||
                 (variableTypes == VariableTypes.Number && variable == numberVariableItem) ||
                 (variableTypes == VariableTypes.DateTime && variable == dateTimeVariableItem) ||
                 (variableTypes == VariableTypes.Boolean && variable == booleanVariableItem) ||
                 (variableTypes == VariableTypes.Array && variable == arrayVariableItem)))
                isNewVariable = false;
        }

        /// <summary>
        /// Clearing selectedItem removes the row highlight, and the edit branch would be skipped
        /// anyway because isNewVariable is true.
        /// </summary>
        private void NewVariable()
        {
            isNewVariable = true;
            selectedItem = null;
        }

        /// <summary>
        /// Receives the item back from a child editor. Any and FindIndex compare by reference. When
        /// the object is already present, e.g. a text item added by SetTextVariable at index 3,
        /// FindIndex gives 3 and the same object is written back, so the list is unchanged.
        /// Otherwise the item is appended.
        /// </summary>
        private void SetVariableItem(ISetVariableItem variable)
        {
            // Check if the item already exists in the list and update it
            if (SetVariableAction.Items.Any(item => item == variable))
            {
                var index = SetVariableAction.Items.FindIndex(item => item == variable);
                SetVariableAction.Items[index] = variable; // Update the item
            }
            else
            {
                SetVariableAction.Items.Add(variable); // Add new item
            }

            // Gives the kind a fresh object, so the field no longer points at the confirmed item.
            // A later RemoveVariable of that item therefore will not close new mode.
            switch (variable)
            {
                case SetTextVariableItem _:
                    textVariableItem = new SetTextVariableItem();
                    break;
                case SetNumberVaribaleItem _:
                    numberVariableItem = new SetNumberVaribaleItem();
                    break;
                case SetDateTimeVariableItem _:
                    dateTimeVariableItem = new SetDateTimeVariableItem();
                    break;
                case SetArrayVariableOperator _:
                    arrayVariableItem = new SetArrayVariableOperator();
                    break;
            }
            // Leaving new mode empties the pane if it came from a Set* handler, since NewVariable
            // had cleared selectedItem. In edit mode, selectedItem is kept and its editor stays
            // open. StateHasChanged rerenders so the list and pane reflect the change at once.
            isNewVariable = false;
            StateHasChanged();
        }
        #endregion

    }
}
