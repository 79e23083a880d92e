/*
 * Blazor editor component for one number-variable item of a set-variable action. When parameters
 * arrive, it fills in a missing input and operator list, loads the operation-type names, and
 * gathers the action's number variables as sources. Users add operators, and callbacks tell the
 * parent when the item is created or given a default name.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Core;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Syncfusion.Blazor.DropDowns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions
{
    public partial class NumberVariableItemComponent : PelvevanSolutionComponentBase
    {
        [Parameter]
        public SetNumberVaribaleItem NumberVariableItem { get; set; }
        [Parameter]
        public SetVariableAction SetVariableAction { get; set; }

        [Parameter]
        public EventCallback<SetNumberVaribaleItem> OnVariableCreate { get; set; }

        [Parameter]
        public EventCallback OnNameChange { get; set; }


        private List <string> operationTypes;
        private List<ActionVariableMeta> incomingNumberVariableSource;



        protected override void OnParametersSet()
        {
            // Nulls are replaced so the markup can bind Input and Operators directly, while values
            // that already exist are kept.
            NumberVariableItem.Input ??= new PelvevanParameter();

            NumberVariableItem.Operators ??= new List<SetNumberVariableOperator>();

            operationTypes = Enum.GetNames(typeof(SetNumberVariableOperationsTypes)).ToList();

            // Variable types are compared by their integer values, so only variables matching the
            // Number type are offered as sources.
            incomingNumberVariableSource = SetVariableAction.GetActionVariables(x => (int)x.Type == (int)ActionVariableTypes.Number);
        }

        private void AddOperator()
        {
            var op = new SetNumberVariableOperator()
            {
                AdditionalInputs = new List<PelvevanParameter>()
            };
            // Each new operator starts with one blank additional input.
            op.AdditionalInputs.Add(new PelvevanParameter());
            NumberVariableItem.Operators.Add(op);
        }

        private void OnOperationTypeSelect(SelectEventArgs<string> args, SetNumberVariableOperator op)
        {
        }

       


        private async void SetVariable()
        {
            await OnVariableCreate.InvokeAsync(NumberVariableItem);
        }

        private async void DefaultName()
        {
            // Overwrites any existing name before notifying the parent.
            NumberVariableItem.Input.Name = "NewNumber";
            await OnNameChange.InvokeAsync();
        }


    }
}
