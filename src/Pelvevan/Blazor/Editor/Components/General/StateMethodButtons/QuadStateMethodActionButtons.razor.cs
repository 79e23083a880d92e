/*
 * Renders a four-way button group that sets a state string to Allow, Block or PreCheck, or hands
 * the decision to a method chosen in a popup. The parent supplies Value and MethodCallerAction and
 * is told of changes through ValueChanged and MethodCallerActionChanged. The local flags
 * isMethodSelected and showMethods decide which button is highlighted and whether
 * MethodCallerActionPopupComponent is rendered. OnParametersSet must run before any click, because
 * it makes MethodCallerAction non-null for SetValue and MethodSelected. Choosing a fixed state
 * deactivates the method caller, while picking a method activates it, records its id and sets
 * Value to "Method".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Models;
using Pelvevan.Blazor.Editor.Components.Actions.MethodCallerActions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;

namespace Pelvevan.Blazor.Editor.Components.General.StateMethodButtons;

public class QuadStateMethodActionButtons : PelvevanSolutionComponentBase
{
    /// <summary>
    /// This is the hide state Allow, Block, PreCheck, or Method.
    /// </summary>
    [Parameter]
    public string? Value { get; set; }

    /// <summary>
    /// USAGE: IsBusinessEntityList="false". used to pass information to the method editor. if
    /// business entity, and not a list is true, then we know can use one of the persist methods.
    /// </summary>
    [Parameter]
    public bool IsBusinessEntityList { get; set; }

    /// <summary>
    /// Raised on every SetValue call, and from MethodButtonSelect only when an earlier method id
    /// exists; it is never awaited.
    /// </summary>
    [Parameter]
    public EventCallback<string?> ValueChanged { get; set; }
    [Parameter]
    public string TrueLabel { get; set; } = "True";
    [Parameter]
    public string FalseLabel { get; set; } = "False";
    /// <summary>
    /// Shared with the parent: this component changes IsActive and MethodId on the same instance,
    /// and OnParametersSet replaces null with a new instance.
    /// </summary>
    [Parameter]
    public MethodCallerAction? MethodCallerAction { get; set; }
    [Parameter]
    public EventCallback<MethodCallerAction?> MethodCallerActionChanged { get; set; }
    [Parameter]
    public string SourceAction { get; set; } = "HideFromUi";
    /// <summary>
    /// Taken from an ancestor's cascading value named "BusinessEntity" and passed to the popup as
    /// BSE.
    /// </summary>
    [CascadingParameter(Name = "BusinessEntity")]
    public BusinessEntityEditModel? BSE { get; set; }

    /// <summary>
    /// The list of what can be returned by the method caller.
    /// </summary>
    [Parameter]
    public List<ActionVariableTypes?> ReturnTypes { get; set; } = new List<ActionVariableTypes?>() { ActionVariableTypes.Boolean };

    /// <summary>
    /// True while the popup column should be rendered; only a fixed choice made through SetValue
    /// clears it.
    /// </summary>
    private bool showMethods = false;
    /// <summary>
    /// Separates method mode from the three fixed states: while it is true, isAllow, isBlock and
    /// isPreCheck are all false.
    /// </summary>
    private bool isMethodSelected = false;
    /// <summary>
    /// The comparison ignores case, so "METHOD" also matches, but only once OnParametersSet or
    /// MethodButtonSelect has set isMethodSelected.
    /// </summary>
    private bool isMethod
    {
        get
        {
            return Value?.ToLower() == "method" && isMethodSelected;
        }
    }

    private bool isAllow
    {
        get
        {
            return !isMethodSelected && Value?.ToLower() == "allow";
        }
    }

    private bool isBlock
    {
        get
        {
            return !isMethodSelected && (string.IsNullOrEmpty(Value) || Value?.ToLower() == "block");
        }
    }

    private bool isPreCheck
    {
        get
        {
            return !isMethodSelected && (string.IsNullOrEmpty(Value) || Value?.ToLower() == "precheck");
        }
    }

    /// <summary>
    /// Places the button group in a col-9 column and the popup in a col-3 column. Every handler is
    /// created with this component as receiver, so a click re-renders it with the new active class.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row w-100");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-9");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "btn-group p-0 m-0 d-flex py-2");
        builder.AddAttribute(6, "role", "group");

        builder.OpenElement(7, "button");
        builder.AddAttribute(8, "type", "button");
        builder.AddAttribute(9, "class", "btn btn-outline-secondary px-1 py-0 " + (isAllow ? "active" : ""));
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetValue("Allow")));
        builder.AddEventPreventDefaultAttribute(11, "onclick", true);
        builder.AddContent(12, "Allow");
        builder.CloseElement();
        builder.AddMarkupContent(13, "\n            ");

        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "type", "button");
        builder.AddAttribute(16, "class", "btn btn-outline-secondary px-1 py-0 " + (isBlock ? "active" : ""));
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetValue("Block")));
        builder.AddEventPreventDefaultAttribute(18, "onclick", true);
        builder.AddContent(19, "Block");
        builder.CloseElement();
        builder.AddMarkupContent(20, "\n            ");

        builder.OpenElement(21, "button");
        builder.AddAttribute(22, "type", "button");
        builder.AddAttribute(23, "class", "btn btn-outline-secondary px-1 py-0 " + (isPreCheck ? "active" : ""));
        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetValue("PreCheck")));
        builder.AddEventPreventDefaultAttribute(25, "onclick", true);
        builder.AddContent(26, "PreCheck");
        builder.CloseElement();
        builder.AddMarkupContent(27, "\n            ");

        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "class", "btn btn-outline-secondary px-1 py-0 text-nowrap " + (isMethod ? "active" : ""));
        builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MethodButtonSelect));
        builder.AddEventPreventDefaultAttribute(31, "onclick", true);
        builder.AddContent(32, "Method");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(33, "\n    ");

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "col-3 d-flex align-items-center");
        // The popup exists only in method mode; choosing a fixed state removes it from the tree
        // along with its component instance.
        if (showMethods)
        {
            builder.OpenComponent<MethodCallerActionPopupComponent>(36);
            builder.AddComponentParameter(37, "IsBusinessEntityList", IsBusinessEntityList);
            builder.AddComponentParameter(38, "MethodCallerAction", MethodCallerAction);
            builder.AddComponentParameter(39, "SourceAction", SourceAction);
            builder.AddComponentParameter(40, "BSE", BSE);
            builder.AddComponentParameter(41, "OnMethodActionSelect", EventCallback.Factory.Create<MethodAction>(this, MethodSelected));
            builder.AddComponentParameter(42, "ReturnTypes", ReturnTypes);
            // The popup supplies the editor context. Its select callback is wrapped again with
            // this as receiver, so this component re-renders after the popup's handler runs.
            builder.AddComponentParameter(43, "EditorContent", (RenderFragment<MethodCallerEditorContext>)(editorContext => contentBuilder =>
            {
                contentBuilder.OpenComponent<MethodCallerActionEditComponent>(44);
                contentBuilder.AddComponentParameter(45, "MethodCallerAction", editorContext.MethodCallerAction);
                contentBuilder.AddComponentParameter(46, "IsBaseMethodCaller", editorContext.IsBaseMethodCaller);
                contentBuilder.AddComponentParameter(47, "OnMethodActionSelect", EventCallback.Factory.Create<MethodAction>(this, editorContext.OnMethodActionSelect));
                contentBuilder.AddComponentParameter(48, "MethodTypes", editorContext.MethodTypes);
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Runs on first render and on every parameter update, so isMethodSelected is recomputed each
    /// time. For example, Value "Method" with an active caller enters method mode, and a null Value
    /// calls SetValue("Allow"), which deactivates the caller and pushes "Allow" back to the parent.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Gives SetValue and MethodSelected the non-null instance they dereference with !.
        MethodCallerAction ??= new MethodCallerAction();
        isMethodSelected = false;
        if (!string.IsNullOrEmpty(Value) && MethodCallerAction.IsActive)
        {
            isMethodSelected = true;
            showMethods = true;
        }
        else if (string.IsNullOrEmpty(Value))
        {
            SetValue("Allow");
        }
    }

    /// <summary>
    /// A fixed choice (methodSelected false) leaves method mode before the value is stored. A call
    /// with methodSelected true, as from MethodSelected, keeps the popup open and the caller
    /// active.
    /// </summary>
    private void SetValue(string value,bool methodSelected = false)
    {
        if (!methodSelected && (value == "Allow" || value == "Block" || value == "PreCheck"))
        {
            showMethods = false;
            MethodCallerAction!.IsActive = false;
            isMethodSelected = false;
        }
        Value = value;
        ValueChanged.InvokeAsync(value);
    }

    /// <summary>
    /// Called by the popup once a method is chosen; the updated caller is reported before the
    /// "Method" value.
    /// </summary>
    private void MethodSelected(MethodAction methodAction)
    {
        MethodCallerAction!.IsActive = true;
        MethodCallerAction.MethodId = methodAction.ActionId;
        MethodCallerActionChanged.InvokeAsync(MethodCallerAction);
        SetValue("Method", true);
    }

    /// <summary>
    /// Opens the popup; a reactivated earlier method is reported to the parent at once, otherwise
    /// Value changes only locally and the parent hears of "Method" once a method is picked in MethodSelected.
    /// </summary>
    private void MethodButtonSelect()
    {
        Value = "Method";
        if (MethodCallerAction != null && !string.IsNullOrEmpty(MethodCallerAction.MethodId))
        {
            MethodCallerAction.IsActive = true;
            MethodCallerActionChanged.InvokeAsync(MethodCallerAction);
            ValueChanged.InvokeAsync(Value);
        }
        // Value is now "Method", so this makes isMethod true and the three fixed buttons inactive
        // even before any method has been picked.
        isMethodSelected = true;
        showMethods = true;
    }
}
