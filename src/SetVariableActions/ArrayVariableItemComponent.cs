/*
 * Renders an editor for one array-variable operation of a set-variable action, building the Blazor
 * render tree by hand. A Create/Update toggle sets IsUpdate on the bound SetArrayVariableOperator.
 * Create mode shows the array type and name fields and only the Insert tab, while update mode adds
 * Update and Delete tabs whose selection sets ArrayOperatorType. The inputs write into the
 * operator object itself, and the final button passes that same instance to OnVariableCreate.
 * OnParametersSet has to run before rendering, because it fills in the Input, InputFields and
 * OrConstraint members that the render methods read without null checks, and it chooses which
 * variables are offered for update.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;
using Syncfusion.Blazor;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions
{
    public class ArrayVariableItemComponent : PelvevanSolutionComponentBase
    {
        [Parameter]
        public SetArrayVariableOperator ArrayVariableItem { get; set; }
        [Parameter]
        public SetVariableAction SetVariableAction { get; set; }
        [Parameter]
        public EventCallback<SetArrayVariableOperator> OnVariableCreate { get; set; }
        [Parameter]
        public EventCallback OnNameChange { get; set; }
        /// <summary>
        /// Names of every SetListVariableTypes member, rebuilt on each parameter set and offered as
        /// the array type choices.
        /// </summary>
        private List<string> listVariableTypeList = new List<string>();
        /// <summary>
        /// Variables offered as update targets. OnParametersSet filters them by the array's element
        /// type and leaves the list as it was when that type is neither Strings nor Objects.
        /// </summary>
        private List<ActionVariableMeta> incomingStringVariableSource;
        /// <summary>
        /// Index of the selected tab: 0 is Insert, 1 is Update and 2 is Delete, matching the order
        /// in which BuildTabItems adds them.
        /// </summary>
        private int tabItemIndex = 0;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex mb-4");

            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // Going back to create mode resets to Insert and tab 0, because the Update and
                // Delete tabs are removed in this mode and an index of 1 or 2 would point past the
                // only remaining tab.
                ArrayVariableItem.IsUpdate = false;
                ArrayVariableItem.ArrayOperatorType = SetListVariableOperator.Insert;
                tabItemIndex = 0;
            }));
            // The two buttons take opposite styles from the same flag, so the filled one marks the
            // active mode.
            builder.AddAttribute(6, "class", "btn " + (ArrayVariableItem.IsUpdate ? "btn-outline-secondary" : "btn-secondary"));
            builder.AddContent(7, "Create");
            builder.CloseElement();

            builder.OpenElement(8, "button");
            // Switching to update mode leaves tabItemIndex and ArrayOperatorType as they were, so
            // the editor stays on the Insert tab until another tab is picked.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ArrayVariableItem.IsUpdate = true));
            builder.AddAttribute(10, "class", "btn " + (ArrayVariableItem.IsUpdate ? "btn-secondary" : "btn-outline-secondary"));
            builder.AddContent(11, "Update");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "row");
            // The type and name fields appear only in create mode. Input is normally set by
            // OnParametersSet before this point.
            if (ArrayVariableItem.Input != null && !ArrayVariableItem.IsUpdate)
            {
                BuildCreateFields(builder);
            }
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "row");
            builder.OpenComponent<SfTab>(16);
            builder.AddAttribute(17, "CssClass", "setVariable-tab-content");
            builder.AddAttribute(18, "SelectedItem", tabItemIndex);
            builder.AddAttribute(19, "SelectedItemChanged", EventCallback.Factory.Create<int>(this, value =>
            {
                tabItemIndex = value;
                // Maps the tab index back to an operator. For example, picking index 2 sets
                // Delete, and any index other than 1 or 2 falls back to Insert.
                ArrayVariableItem.ArrayOperatorType = value == 1 ? SetListVariableOperator.Update
                    : value == 2 ? SetListVariableOperator.Delete
                    : SetListVariableOperator.Insert;
            }));
            builder.AddAttribute(20, "ChildContent", (RenderFragment)BuildTabs);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "row mt-5");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "variable-row");
            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "class", "btn btn-success");
            // The same button commits in both modes; only its caption changes.
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetVariable()));
            builder.AddContent(28, ArrayVariableItem.IsUpdate ? "Update" : "Set Variable");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildCreateFields(RenderTreeBuilder builder)
        {
            // A region restarts sequence numbering, so this method's numbers 0 to 19 cannot
            // collide with those of BuildRenderTree, which it is nested in.
            builder.OpenRegion(0);

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "form-group d-flex col-12 col-lg-3 w-100 d-flex align-items-center");
            builder.AddMarkupContent(3, "<div class=\"w-25\">Array Type</div>");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex w-75");
            builder.OpenComponent<SfDropDownList<SetListVariableTypes, string>>(6);
            // DataSource holds the enum member names as strings, while Value is typed as the
            // SetListVariableTypes enum itself.
            builder.AddAttribute(7, "DataSource", (IEnumerable<string>)listVariableTypeList);
            builder.AddAttribute(8, "Value", ArrayVariableItem.SetListVariableType);
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<SetListVariableTypes>(this, value => ArrayVariableItem.SetListVariableType = value));
            // ValueExpression points at the bound property, the same expression that @bind-Value
            // would supply.
            builder.AddAttribute(10, "ValueExpression", (Expression<Func<SetListVariableTypes>>)(() => ArrayVariableItem.SetListVariableType));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "form-group d-flex col-12 col-lg-3 w-100 d-flex align-items-center");
            builder.AddMarkupContent(13, "<div class=\"w-25\">Array Name</div>");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-flex w-75");
            // An empty name is replaced with a default during rendering, and the parent is told
            // through OnNameChange. The text box below shows the new name, because DefaultName
            // assigns it before its first await.
            if (string.IsNullOrEmpty(ArrayVariableItem.Input.Name))
            {
                DefaultName();
            }
            builder.OpenComponent<SfTextBox>(16);
            builder.AddAttribute(17, "Value", ArrayVariableItem.Input.Name);
            builder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ArrayVariableItem.Input.Name = value));
            builder.AddAttribute(19, "ValueExpression", (Expression<Func<string>>)(() => ArrayVariableItem.Input.Name));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }

        private void BuildTabs(RenderTreeBuilder builder)
        {
            // Both tab animations use no effect and a duration of 50, so switching tabs shows no
            // visible transition.
            builder.OpenComponent<TabAnimationSettings>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(animation =>
            {
                animation.OpenComponent<TabAnimationPrevious>(0);
                animation.AddAttribute(1, "Effect", AnimationEffect.None);
                animation.AddAttribute(2, "Duration", 50);
                animation.CloseComponent();
                animation.OpenComponent<TabAnimationNext>(3);
                animation.AddAttribute(4, "Effect", AnimationEffect.None);
                animation.AddAttribute(5, "Duration", 50);
                animation.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TabItems>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildTabItems);
            builder.CloseComponent();
        }

        private void BuildTabItems(RenderTreeBuilder builder)
        {
            // Insert is always added first, so index 0 means Insert in either mode.
            builder.OpenComponent<TabItem>(0);
            builder.AddAttribute(1, "ID", "Insert");
            builder.AddAttribute(2, "ChildContent", TabHeaderFragment("Insert"));
            builder.AddAttribute(3, "ContentTemplate", (RenderFragment)BuildInsertContent);
            builder.CloseComponent();

            // The Update and Delete tabs exist only in update mode, at indexes 1 and 2.
            if (ArrayVariableItem.IsUpdate)
            {
                builder.OpenComponent<TabItem>(4);
                builder.AddAttribute(5, "ID", "Update");
                builder.AddAttribute(6, "ChildContent", TabHeaderFragment("Update"));
                builder.AddAttribute(7, "ContentTemplate", (RenderFragment)BuildUpdateContent);
                builder.CloseComponent();

                builder.OpenComponent<TabItem>(8);
                builder.AddAttribute(9, "ID", "Delete");
                builder.AddAttribute(10, "ChildContent", TabHeaderFragment("Delete"));
                // The Delete tab shows only the Or constraints. The Update tab shows a target
                // variable picker followed by the same constraints.
                builder.AddAttribute(11, "ContentTemplate", (RenderFragment)BuildOrConstraints);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Static because it only captures the header text. Each call yields a fragment that
        /// renders one TabHeader.
        /// </summary>
        private static RenderFragment TabHeaderFragment(string text)
        {
            return header =>
            {
                header.OpenComponent<TabHeader>(0);
                header.AddAttribute(1, "Text", text);
                header.CloseComponent();
            };
        }

        private void BuildInsertContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-button");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "btn btn-sm btn-success ");
            // Appends an empty parameter, which appears as a new row on the re-render that follows
            // the event callback.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ArrayVariableItem.InputFields.Add(new PelvevanParameter())));
            builder.AddContent(5, "Add Element");
            builder.CloseElement();
            builder.CloseElement();

            // Each element gets its own table, holding a ParameterRowComponent that shows only the
            // value and no label.
            foreach (PelvevanParameter field in ArrayVariableItem.InputFields)
            {
                builder.OpenElement(6, "table");
                builder.AddAttribute(7, "class", "table-sm parameter-table ");
                builder.OpenElement(8, "tbody");
                builder.OpenComponent<ParameterRowComponent>(9);
                builder.AddAttribute(10, "ValueOnly", true);
                builder.AddAttribute(11, "Parameter", field);
                builder.AddAttribute(12, "ShowLabel", false);
                builder.AddAttribute(13, "IsConstraint", false);
                // Rows can be removed only in create mode. In update mode no OnRemove handler is
                // attached at all.
                builder.AddAttribute(14, "IsDeleteAble", !ArrayVariableItem.IsUpdate);
                if (!ArrayVariableItem.IsUpdate)
                {
                    builder.AddAttribute(15, "OnRemove", EventCallback.Factory.Create<PelvevanParameter>(this, (PelvevanParameter parameter) => ArrayVariableItem.InputFields.Remove(parameter)));
                }
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        private void BuildUpdateContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group col-12 w-100 d-flex align-items-center");
            builder.AddMarkupContent(2, "<div class=\"w-25\">Update Variable</div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex w-75");
            builder.OpenComponent<ActionVariableDropdownList>(5);
            // The dropdown lists incomingStringVariableSource, as filtered by OnParametersSet, and
            // writes the chosen variable name into TargetVariable.
            builder.AddAttribute(6, "Action", (IAction)SetVariableAction);
            builder.AddAttribute(7, "DataSource", incomingStringVariableSource);
            builder.AddAttribute(8, "Value", ArrayVariableItem.TargetVariable);
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ArrayVariableItem.TargetVariable = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // The Where conditions follow the target picker inside the same tab.
            BuildOrConstraints(builder);
        }

        private void BuildOrConstraints(RenderTreeBuilder builder)
        {
            // Wrapped in a region because this method renders both as the Delete tab's own
            // template and after BuildUpdateContent's elements. Without the region, its numbers 0
            // to 21 would overlap with theirs.
            builder.OpenRegion(0);

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "form-group col-12 w-100 align-items-center");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", " d-flex");
            builder.AddMarkupContent(5, "<div class=\"d-flex align-items-center\">Or Constraint</div>");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "ms-2");
            builder.OpenElement(8, "button");
            builder.AddAttribute(9, "class", "btn btn-sm");
            // Adds an empty constraint group. Groups are displayed separated by Or.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ArrayVariableItem.OrConstraint.Add(new ConstraintsEditModel())));
            builder.AddMarkupContent(11, "<i class=\"fas fa-plus text-success\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "orConstraint-container mt-3");
            foreach (ConstraintsEditModel cons in ArrayVariableItem.OrConstraint)
            {
                // Comparing each group by reference with the first one places the Or separator
                // between groups. With three groups, it is drawn before the second and third only.
                if (ArrayVariableItem.OrConstraint.First() != cons)
                {
                    builder.AddMarkupContent(14, "<div class=\"d-flex justify-content-center align-items-center m-2\"><div style=\"font-size:17px;\"><strong>Or</strong></div></div>");
                }
                builder.OpenComponent<OrConstraintComponent>(15);
                builder.AddAttribute(16, "Action", (IAction)SetVariableAction);
                builder.AddAttribute(17, "DoubleSideCompare", false);
                builder.AddAttribute(18, "HasProperty", false);
                builder.AddAttribute(19, "Constraints", cons);
                // Each delete callback captures its own loop variable, so it removes the group it
                // was rendered for.
                builder.AddAttribute(20, "OnConstraintDelete", EventCallback.Factory.Create(this, () => HandleDelete(cons)));
                builder.AddAttribute(21, "Title", "Where condition");
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }

        protected override void OnParametersSet()
        {
            // Rebuilt on every parameter update from the enum member names.
            listVariableTypeList = Enum.GetNames(typeof(SetListVariableTypes)).ToList();
            // With no operator passed in, a new one is created here, and the parent only receives
            // it through OnVariableCreate. For a new operator, the source accepts String, Array,
            // Object and Undefined variables.
            if (ArrayVariableItem == null)
            {
                ArrayVariableItem = new SetArrayVariableOperator();
                incomingStringVariableSource = SetVariableAction.GetAllActionVariableMetas().Where(av => av.Type == ActionVariableTypes.String || av.Type == ActionVariableTypes.Array || av.Type == ActionVariableTypes.Object || av.Type == ActionVariableTypes.Undefined).ToList();
            }
            else
            {
                // For string arrays the choices are String, Array and Undefined variables. For
                // object arrays the choices are only Object variables.
                if (ArrayVariableItem.SetListVariableType == SetListVariableTypes.Strings)
                {
                    incomingStringVariableSource = SetVariableAction.GetAllActionVariableMetas().Where(av =>
                    av.Type == ActionVariableTypes.String
                    || av.Type == ActionVariableTypes.Array
                    || av.Type == ActionVariableTypes.Undefined).ToList();

                }
                else if (ArrayVariableItem.SetListVariableType == SetListVariableTypes.Objects)
                {
                    incomingStringVariableSource = SetVariableAction.GetAllActionVariableMetas().Where(av => av.Type == ActionVariableTypes.Object).ToList();
                }
            }
            // Makes sure the members the render methods read or iterate are not null, whether the
            // operator is new or was passed in.
            ArrayVariableItem.Input ??= new();
            ArrayVariableItem.InputFields ??= new();
            ArrayVariableItem.OrConstraint ??= new ObservableCollection<ConstraintsEditModel>();
        }
        /// <summary>
        /// Called without awaiting from the click handler. It hands the parent the same operator
        /// instance that the inputs have been editing.
        /// </summary>
        private async void SetVariable()
        {
            await OnVariableCreate.InvokeAsync(ArrayVariableItem);
        }
        /// <summary>
        /// Sets the placeholder name synchronously, then notifies the parent. Because it is called
        /// while rendering, the name is already set when the text box reads it.
        /// </summary>
        private async void DefaultName()
        {
            ArrayVariableItem.Input.Name = $"New Array" ;
            await OnNameChange.InvokeAsync();
        }
        private void HandleDelete(ConstraintsEditModel constraint)
        {
            // Removes the group by reference from the collection, then requests a re-render so the
            // group disappears from the list.
            ArrayVariableItem.OrConstraint.Remove(constraint);
            StateHasChanged();
        }
    }
}
