/*
 * A Blazor component that lets the user give a value either as free text in a dynamic-variable
 * textbox or by picking a method in a popup, with two toggle buttons to switch between the modes.
 * OnParametersSet prepares the state: it makes sure a MethodCallerAction exists, sets the mode
 * from IdentifierType, and may replace ReturnTypes with the data type of a named property on the
 * cascaded business entity. BuildRenderTree then renders either the popup alone (MethodOnly) or
 * the toggle row followed by the popup or the textbox. GetMethodReturnType turns ReturnTypes into
 * ActionVariableTypes for the popup. Text edits are reported through ValueChanged and method
 * choices through MethodCallerActionChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json.Linq;
using Pelvevan.Blazor.Editor.Components.Actions.MethodCallerActions;
using Pelvevan.Blazor.Editor.Components.General.PelvevanVariable;
using Pelvevan.Blazor.Editor.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;

namespace Pelvevan.Blazor.Editor.Components.General.StateMethodButtons
{

    public class TwoStateMethodButtons : PelvevanSolutionComponentBase
    {
        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public MethodCallerAction MethodCallerAction { get; set; }

        [Parameter]
        public EventCallback<MethodCallerAction> MethodCallerActionChanged { get; set; }

        [Parameter]
        public string SourceAction { get; set; } = "HideFromUi";

        /// <summary>
        /// Type names that GetMethodReturnType maps for the popup. The default of just "bool"
        /// yields a single Boolean entry. OnParametersSet overwrites this list whenever
        /// PropertyName and BSE are both set.
        /// </summary>
        [Parameter]
        public List<string> ReturnTypes { get; set; } = new List<string> { "bool" };

        [Parameter]
        public string IdentifierType { get; set; }

        [Parameter]
        public bool MethodOnly { get; set; } = false;

        [Parameter]
        public string ButtonCss { get; set; }

        [Parameter]
        public string? PropertyName { get; set; }

        [CascadingParameter(Name = "BusinessEntity")]
        public BusinessEntityEditModel? BSE { get; set; }

        /// <summary>
        /// Which mode is shown. OnParametersSet resets it from IdentifierType on every parameter
        /// update, so a toggle click lasts only until the parent next supplies parameters.
        /// </summary>
        private bool isMethod = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Passed to the popup as EditorContent. The popup supplies the context, and this
            // fragment renders the edit component from it. The context's select delegate is
            // wrapped in an EventCallback bound to this component, so this component re-renders
            // after a selection.
            RenderFragment<MethodCallerEditorContext> editorContent = editorContext => content =>
            {
                content.OpenComponent<MethodCallerActionEditComponent>(0);
                content.AddComponentParameter(1, "MethodCallerAction", editorContext.MethodCallerAction);
                content.AddComponentParameter(2, "IsBaseMethodCaller", editorContext.IsBaseMethodCaller);
                content.AddComponentParameter(3, "OnMethodActionSelect", EventCallback.Factory.Create<MethodAction>(this, editorContext.OnMethodActionSelect));
                content.AddComponentParameter(4, "MethodTypes", editorContext.MethodTypes);
                content.CloseComponent();
            };

            // Method-only mode renders just the popup and returns early, so no toggle buttons or
            // textbox appear.
            if (MethodOnly)
            {
                builder.OpenComponent<MethodCallerActionPopupComponent>(0);
                builder.AddComponentParameter(1, "MethodCallerAction", MethodCallerAction);
                builder.AddComponentParameter(2, "SourceAction", SourceAction);
                builder.AddComponentParameter(3, "BSE", BSE);
                builder.AddComponentParameter(4, "OnMethodActionSelect", EventCallback.Factory.Create<MethodAction>(this, MethodSelected));
                builder.AddComponentParameter(5, "ButtonCss", ButtonCss);
                builder.AddComponentParameter(6, "ReturnTypes", GetMethodReturnType());
                // Inside this branch MethodOnly is true, so the label is always "Select Method".
                builder.AddComponentParameter(7, "ButtonLabel", MethodOnly ? "Select Method" : "Select");
                builder.AddComponentParameter(8, "EditorContent", editorContent);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-3");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "btn-group p-0 m-0 d-flex py-2");
            builder.AddAttribute(16, "role", "group");

            builder.OpenElement(17, "button");
            // The "active" class marks the current mode. preventDefault stops the browser's
            // default click action, and the callback switches the mode.
            builder.AddAttribute(18, "class", "btn btn-outline-secondary px-1 py-0 " + (!isMethod ? "active" : ""));
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetDynamic));
            builder.AddEventPreventDefaultAttribute(20, "onclick", true);
            builder.AddContent(21, "Dynamic");
            builder.CloseElement();

            builder.AddMarkupContent(22, "\n");

            builder.OpenElement(23, "button");
            builder.AddAttribute(24, "class", "btn btn-outline-secondary px-1 py-0 " + (isMethod ? "active" : ""));
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetMethod));
            builder.AddEventPreventDefaultAttribute(26, "onclick", true);
            builder.AddContent(27, "Method");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(28, "\n");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col-9 d-flex align-items-center");
            // Method mode shows the popup, and Dynamic mode shows the textbox bound to Value.
            if (isMethod)
            {
                builder.OpenComponent<MethodCallerActionPopupComponent>(31);
                builder.AddComponentParameter(32, "MethodCallerAction", MethodCallerAction);
                builder.AddComponentParameter(33, "SourceAction", SourceAction);
                builder.AddComponentParameter(34, "BSE", BSE);
                builder.AddComponentParameter(35, "OnMethodActionSelect", EventCallback.Factory.Create<MethodAction>(this, MethodSelected));
                builder.AddComponentParameter(36, "ReturnTypes", GetMethodReturnType());
                builder.AddComponentParameter(37, "ButtonCss", ButtonCss);
                // This branch is reached only when MethodOnly is false, so the label is always
                // "Select".
                builder.AddComponentParameter(38, "ButtonLabel", MethodOnly ? "Select Method" : "Select");
                builder.AddComponentParameter(39, "EditorContent", editorContent);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "w-100");
                builder.OpenComponent<PelvevanDynamicVariableTextbox>(42);
                builder.AddComponentParameter(43, "Text", Value);
                builder.AddComponentParameter(44, "TextChanged", EventCallback.Factory.Create<string>(this, (string x) => SetValue(x)));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            // A null action is replaced with an empty one so that SetDynamic and MethodSelected
            // can set its properties without a null check.
            if (MethodCallerAction == null)
                MethodCallerAction = new MethodCallerAction();

            isMethod = false;
            // Only the exact lowercase "method" turns on method mode. Any other value, including
            // null or "Method", gives Dynamic mode.
            if (IdentifierType == "method")
            {
                isMethod = true;
            }


            if (!String.IsNullOrEmpty(PropertyName) && BSE != null)
                GetPropertyDataType();
        }

        private void GetPropertyDataType()
        {

            // The list is cleared before the lookup. If the entity has no base entity or no
            // property has the name PropertyName, ReturnTypes stays empty and GetMethodReturnType
            // returns an empty list. Only the first base entity is searched.
            ReturnTypes = new List<string>();
            var Projection = BSE.BaseEntities.FirstOrDefault();

            if (Projection == null)
                return;

            var prop = Projection.Properties.Property.FirstOrDefault(prop => prop.BaseEntityPropertyName == PropertyName);
                
            if (prop == null)
                return;

            ReturnTypes.Add(prop.DataType);
        }

        /// <summary>
        /// Stores the text locally and raises ValueChanged without awaiting it.
        /// </summary>
        private void SetValue(string value)
        {
            Value = value;
            ValueChanged.InvokeAsync(value);
        }


        /// <summary>
        /// Deactivates the action but keeps its MethodId, so SetMethod can reactivate the same
        /// method later. The parent is not notified here.
        /// </summary>
        private void SetDynamic()
        {
            isMethod = false; 
            MethodCallerAction.IsActive = false;
        }

        /// <summary>
        /// Reactivates the action only if a method was chosen earlier. Otherwise method mode opens
        /// with an inactive action until MethodSelected runs.
        /// </summary>
        private void SetMethod()
        {
            if (MethodCallerAction != null && !String.IsNullOrEmpty(MethodCallerAction.MethodId))
                MethodCallerAction.IsActive = true;

            isMethod = true;
        }


        /// <summary>
        /// Activates the action, records the chosen ActionId and clears the local Value. Only
        /// MethodCallerActionChanged is raised, and ValueChanged is not.
        /// </summary>
        private void MethodSelected(MethodAction methodAction)
        {
            MethodCallerAction.IsActive = true;
            MethodCallerAction.MethodId = methodAction.ActionId;
            Value = "";

            MethodCallerActionChanged.InvokeAsync(MethodCallerAction);

        }

        /// <summary>
        /// Names are compared after lower-casing and trimming, and null entries are skipped.
        /// Duplicates are kept. For example, ["Int", null, " DateTime ", "guid", "tinyint", "bool"]
        /// becomes [Int, Date, Boolean, Boolean].
        /// </summary>
        private List<ActionVariableTypes?> GetMethodReturnType()
        {
            var ReturnType = new List<ActionVariableTypes?>();

            foreach (var MethodReturnType in ReturnTypes)
            {
                if (MethodReturnType == null)
                    continue;

                switch (MethodReturnType.ToLower().Trim())
                {
                    // "float" and "short" are grouped with "int" and map to Int.
                    case "float":
                    case "short":
                    case "int":
                        ReturnType.Add(ActionVariableTypes.Int);
                        break;

                    // "guid" adds no type, so a list of only "guid" yields an empty result.
                    case "guid":
                        break;

                    case "bool":
                    case "tinyint":
                    case "boolean":
                        ReturnType.Add(ActionVariableTypes.Boolean);
                        break;


                    case "date":
                    case "datetime":
                        ReturnType.Add(ActionVariableTypes.Date);
                        break;

                    // One image type name yields three entries: Image, ImageUrl and FileUrl.
                    case "oledbimage":
                        ReturnType.Add(ActionVariableTypes.Image);
                        ReturnType.Add(ActionVariableTypes.ImageUrl);
                        ReturnType.Add(ActionVariableTypes.FileUrl);
                        break;


                    // Any name not listed above, such as "varchar", maps to String.
                    default:
                        ReturnType.Add(ActionVariableTypes.String);
                        break;
                }

            }

            return ReturnType;
        }



    }
}
