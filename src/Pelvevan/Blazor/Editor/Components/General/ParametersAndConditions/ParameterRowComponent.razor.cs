using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions
{
    public partial class ParameterRowComponent : PelvevanSolutionComponentBase
    {
        /// <summary>The parameter edited in place.</summary>
        [Parameter] public PelvevanParameter Parameter { get; set; }
        /// <summary>Only the value is edited; otherwise the name (or target property) is edited too.</summary>
        [Parameter] public bool ValueOnly { get; set; }
        /// <summary>With ValueOnly, a cell shows the parameter's name.</summary>
        [Parameter] public bool ShowLabel { get; set; } = true;
        /// <summary>The name is a property of the target entity (TargetBse, else BSE), picked from a list.</summary>
        [Parameter] public bool IsConstraint { get; set; }
        /// <summary>Only the cells are rendered; the caller holds the row.</summary>
        [Parameter] public bool IsNotRow { get; set; }
        /// <summary>The remove button shows for a value-only row.</summary>
        [Parameter] public bool IsDeleteAble { get; set; }
        [Parameter] public bool HideRemoveButton { get; set; }
        [Parameter] public BusinessEntityEditModel BSE { get; set; }
        [Parameter] public BusinessEntityEditModel TargetBse { get; set; }
        /// <summary>Properties other rows already use; they are not offered.</summary>
        [Parameter] public List<string> ExcludedProperties { get; set; }
        [Parameter] public string PlaceHolder { get; set; }
        [Parameter] public string ValueContainerWidth { get; set; }
        [Parameter] public IAction Action { get; set; }
        [Parameter] public IReadOnlyCollection<PelvevanParameterType> AllowedParameterTypes { get; set; }
        [Parameter] public List<ActionVariableMeta> ActionVariableDataSource { get; set; }
        /// <summary>Names of the incoming business-entity and short business-entity variables.</summary>
        [Parameter] public List<string> BeList { get; set; }
        [Parameter] public List<string> SbelList { get; set; }
        [Parameter] public EventCallback<PelvevanParameter> OnRemove { get; set; }
        /// <summary>Raised when the name (target property) changes.</summary>
        [Parameter] public EventCallback OnTargetChange { get; set; }

        private BusinessEntityEditModel Entity => TargetBse ?? BSE;

        private bool ShowRemove => OnRemove.HasDelegate && !HideRemoveButton && (IsDeleteAble || !ValueOnly);

        private void OnNameChanged(string name)
        {
            Parameter.Name = name;
            InvokeAsync(() => OnTargetChange.InvokeAsync());
        }
    }
}
