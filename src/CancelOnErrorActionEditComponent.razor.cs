/*
 * Code-behind for an edit component that takes a cancel-on-error action as its parameter.
 */
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions;

public partial class CancelOnErrorActionEditComponent : PelvevanSolutionComponentBase
{
    [Microsoft.AspNetCore.Components.Parameter]
    public ICancelOnErrorAction CancelOnErrorAction { get; set; }
}
