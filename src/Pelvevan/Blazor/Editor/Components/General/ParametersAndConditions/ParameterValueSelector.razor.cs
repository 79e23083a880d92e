using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions
{
    public partial class ParameterValueSelector : PelvevanSolutionComponentBase
    {
        /// <summary>The parameter edited in place: its type (from the allowed ones) and its value.</summary>
        [Parameter] public PelvevanParameter Parameter { get; set; }
        [Parameter] public string ValueContainerWidth { get; set; }
        /// <summary>The action whose variables a Variable-typed parameter may take.</summary>
        [Parameter] public IAction Action { get; set; }
        /// <summary>The types the user may choose; none given, the type is not offered.</summary>
        [Parameter] public IReadOnlyCollection<PelvevanParameterType> AllowedParameterTypes { get; set; }
        /// <summary>The variables a Variable-typed parameter may take; given without AllowedParameterTypes, Value or Variable is offered.</summary>
        [Parameter] public List<ActionVariableMeta> ActionVariableDataSource { get; set; }
        [Parameter] public string PlaceHolder { get; set; }
        [Parameter] public EventCallback OnValueChange { get; set; }

        protected override void OnParametersSet()
        {
            // The shown type is always one of the offered types.
            var types = GetParameterTypes();
            if (Parameter != null && types.Count > 0 && !types.Contains(Parameter.ParameterType))
            {
                Parameter.ParameterType = types[0];
            }
        }

        private List<PelvevanParameterType> GetParameterTypes()
        {
            if (AllowedParameterTypes != null)
            {
                return AllowedParameterTypes.ToList();
            }
            if (ActionVariableDataSource != null)
            {
                return new List<PelvevanParameterType> { PelvevanParameterType.Value, PelvevanParameterType.Variable };
            }
            return new List<PelvevanParameterType>();
        }

        private Task OnTypeChange(ChangeEventArgs args)
        {
            if (Enum.TryParse(args.Value?.ToString(), out PelvevanParameterType type) && type != Parameter.ParameterType)
            {
                Parameter.ParameterType = type;
                Parameter.Value = null;
            }
            return OnValueChange.InvokeAsync();
        }

        private Task OnValueChanged(string value)
        {
            Parameter.Value = value;
            return OnValueChange.InvokeAsync();
        }
    }
}
