/*
 * Gives action edit sections two-way bindable Description and ActionName parameters; each setter
 * stores the value and notifies the matching Changed callback.
 */
using Microsoft.AspNetCore.Components;

namespace Pelvevan.Blazor.Editor.Components.Actions;

public partial class BaseEditSectionComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public string Description
    {
        get => _description;
        set
        {
            // Returning on an equal value stops a parent that re-binds the same string from
            // raising the callback again.
            if (_description == value) return;
            
            _description = value;
            DescriptionChanged.InvokeAsync(value);
        }
    }
    
    [Parameter]
    public string ActionName
    {
        get => _name;
        set
        {
            if (_name == value) return;

            _name = value;
            ActionNameChanged.InvokeAsync(value);
        }
    }

    [Parameter]
    public EventCallback<string> DescriptionChanged { get; set; }
        
    [Parameter]
    public EventCallback<string> ActionNameChanged { get; set; }

    private string _description;
    private string _name;
}
