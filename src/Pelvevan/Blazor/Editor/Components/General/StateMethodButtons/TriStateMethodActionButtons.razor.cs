/*
 * Renders a three-way button group, labelled Enable, Disable and Method, that sets a state string
 * to "true" or "false" or links it to a method chosen in a popup. Method mode also stores "true"
 * in Value, so only the local isMethodSelected flag tells the Enable and Method buttons apart.
 * showMethods decides whether MethodCallerActionPopupComponent is rendered. OnParametersSet must
 * run before any click so that MethodCallerAction is non-null. A fixed choice deactivates the
 * caller, while picking a method activates it, records its id and reports both to the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Models;
using Pelvevan.Blazor.Editor.Components.Actions.MethodCallerActions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;

namespace Pelvevan.Blazor.Editor.Components.General.StateMethodButtons;

public class TriStateMethodActionButtons : PelvevanSolutionComponentBase
{
    /// <summary>
    /// This is the hide state True, False, or Method.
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
    /// Raised on every SetValue call, including the "true" sent as soon as the Method button is
    /// clicked; it is never awaited.
    /// </summary>
    [Parameter]
    public EventCallback<string?> ValueChanged { get; set; }
    [Parameter]
    public string TrueLabel { get; set; } = "True";
    [Parameter]
    public string FalseLabel { get; set; } = "False";
    /// <summary>
    /// Shared with the parent; IsActive and MethodId are changed in place here.
    /// </summary>
    [Parameter]
    public MethodCallerAction? MethodCallerAction { get; set; }
    [Parameter]
    public EventCallback<MethodCallerAction?> MethodCallerActionChanged { get; set; }
    [Parameter]
    public string SourceAction { get; set; } = "HideFromUi";
    [CascadingParameter(Name = "BusinessEntity")]
    public BusinessEntityEditModel? BSE { get; set; }

    /// <summary>
    /// The list of what can be returned by the method caller.
    /// </summary>
    [Parameter]
    public List<ActionVariableTypes?> ReturnTypes { get; set; } = new List<ActionVariableTypes?>() { ActionVariableTypes.Boolean  };

    /// <summary>
    /// Controls whether the popup column is rendered; only a fixed choice in SetValue sets it to
    /// false.
    /// </summary>
    private bool showMethods = false;
    /// <summary>
    /// The only way to tell method mode from Enable, since both keep Value at "true".
    /// </summary>
    private bool isMethodSelected = false;
    /// <summary>
    /// For example, Value "True" with isMethodSelected set lights Method and not Enable, because
    /// the comparison ignores case.
    /// </summary>
    private bool isMethod
    {
        get
        {
            return Value?.ToLower() == "true" && isMethodSelected;
        }
    }

    private bool isTrue
    {
        get
        {
            return !isMethodSelected && Value?.ToLower() == "true";
        }
    }

    /// <summary>
    /// Also active for a null or empty Value, although OnParametersSet replaces an empty Value with
    /// "true".
    /// </summary>
    private bool isFalse
    {
        get
        {
            return !isMethodSelected && (string.IsNullOrEmpty(Value) || Value?.ToLower() == "false");
        }
    }

    /// <summary>
    /// Builds the button group and, in method mode, the popup. Handlers use this component as
    /// receiver, so each click re-renders it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "btn-group p-0 m-0 d-flex py-2");
        builder.AddAttribute(6, "role", "group");

        builder.OpenElement(7, "button");
        builder.AddAttribute(8, "class", "btn btn-outline-secondary px-1 py-0 " + (isTrue ? "active" : ""));
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetValue("true")));
        builder.AddEventPreventDefaultAttribute(10, "onclick", true);
        builder.AddContent(11, "Enable");
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n            ");

        builder.OpenElement(13, "button");
        builder.AddAttribute(14, "class", "btn btn-outline-secondary px-1 py-0 " + (isFalse ? "active" : ""));
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetValue("false")));
        builder.AddEventPreventDefaultAttribute(16, "onclick", true);
        builder.AddContent(17, "Disable");
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n            ");

        builder.OpenElement(19, "button");
        builder.AddAttribute(20, "class", "btn btn-outline-secondary px-1 py-0 text-nowrap " + (isMethod ? "active" : ""));
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MethodButtonSelect));
        builder.AddEventPreventDefaultAttribute(22, "onclick", true);
        builder.AddContent(23, "Method");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(24, "\n    ");

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "col d-flex align-items-center");
        if (showMethods)
        {
            builder.OpenComponent<MethodCallerActionPopupComponent>(27);
            builder.AddComponentParameter(28, "IsBusinessEntityList", IsBusinessEntityList);
            builder.AddComponentParameter(29, "MethodCallerAction", MethodCallerAction);
            builder.AddComponentParameter(30, "SourceAction", SourceAction);
            builder.AddComponentParameter(31, "BSE", BSE);
            builder.AddComponentParameter(32, "OnMethodActionSelect", EventCallback.Factory.Create<MethodAction>(this, MethodSelected));
            builder.AddComponentParameter(33, "ReturnTypes", ReturnTypes);
            // The popup supplies the editor context. Its select callback is wrapped again with
            // this as receiver, so this component re-renders after the popup's handler runs.
            builder.AddComponentParameter(34, "EditorContent", (RenderFragment<MethodCallerEditorContext>)(editorContext => contentBuilder =>
            {
                contentBuilder.OpenComponent<MethodCallerActionEditComponent>(35);
                contentBuilder.AddComponentParameter(36, "MethodCallerAction", editorContext.MethodCallerAction);
                contentBuilder.AddComponentParameter(37, "IsBaseMethodCaller", editorContext.IsBaseMethodCaller);
                contentBuilder.AddComponentParameter(38, "OnMethodActionSelect", EventCallback.Factory.Create<MethodAction>(this, editorContext.OnMethodActionSelect));
                contentBuilder.AddComponentParameter(39, "MethodTypes", editorContext.MethodTypes);
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Runs on every parameter update. A non-empty Value with an active caller turns on method mode
    /// and the popup. An empty Value becomes "true" through SetValue, which notifies the parent and
    /// deactivates the caller. Otherwise the existing flags stay as they were.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Gives SetValue and MethodSelected the non-null instance they dereference with !.
        MethodCallerAction ??= new MethodCallerAction();
        if (!string.IsNullOrEmpty(Value) && MethodCallerAction.IsActive)
        {
            isMethodSelected = true;
            showMethods = true;
        }
        else if (string.IsNullOrEmpty(Value))
        {
            SetValue("true");
            isMethodSelected = false;
        }
    }

    /// <summary>
    /// A call with methodSelected true skips the reset, so method mode survives Value becoming
    /// "true". Fixed choices hide the popup and deactivate the caller first.
    /// </summary>
    private void SetValue(string value,bool methodSelected = false)
    {
        if(!methodSelected && (value == "true" || value == "false"))
        {
            showMethods = false;
            MethodCallerAction!.IsActive = false;
            isMethodSelected = false;
        }
        Value = value;
        ValueChanged.InvokeAsync(value);
    }
    /// <summary>
    /// Popup callback: the caller is activated, given the chosen ActionId and reported to the
    /// parent, then Value is set to "true" without leaving method mode.
    /// </summary>
    private void MethodSelected(MethodAction methodAction)
    {
        MethodCallerAction!.IsActive = true;
        MethodCallerAction.MethodId = methodAction.ActionId;
        MethodCallerActionChanged.InvokeAsync(MethodCallerAction);
        SetValue("true", true);
    }

    private void MethodButtonSelect()
    {
        Value = "";
        // A previously chosen MethodId is reactivated only locally; MethodCallerActionChanged is
        // raised later, from MethodSelected.
        if(MethodCallerAction != null && !string.IsNullOrEmpty(MethodCallerAction.MethodId))
        {
            MethodCallerAction.IsActive = true;
        }
        isMethodSelected = true;
        // Sends "true" to the parent at once and keeps method mode, so isMethod lights the Method
        // button before any method is picked.
        SetValue("true", true);
        showMethods = true;
    }
}
