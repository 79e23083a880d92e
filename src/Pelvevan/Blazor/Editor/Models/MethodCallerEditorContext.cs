using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using System.Collections.Generic;

namespace Pelvevan.Blazor.Editor.Models;

/// <summary>
/// What the method-caller popup hands to the editor it hosts: the caller being edited, whether it
/// is the base caller, what to do when a method is picked and the return types the method may have.
/// </summary>
public class MethodCallerEditorContext
{
    public MethodCallerAction MethodCallerAction { get; set; } = default!;
    public bool IsBaseMethodCaller { get; set; }
    public EventCallback<MethodAction> OnMethodActionSelect { get; set; }
    public List<ActionVariableTypes?> MethodTypes { get; set; } = new();
}
