/*
 * Code-behind for a Blazor component that edits one date-time variable item of a set-variable
 * action. Each parameter set fills in a missing input and operator list, loads operation and input
 * type names from their enums, and asks the action for its DateTime-typed variables. The user adds
 * operators and picks an operation type for each, which resets that operator's extra inputs. The
 * operation list offered to each operator is filtered through one shared field, and changes reach
 * the parent through the two callbacks.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions.SetVariableActions
{
    public partial class DateTimeVariableItemComponent
    {
        [Parameter]
        public SetDateTimeVariableItem DateTimeVariableItem { get; set; }

        [Parameter]
        public SetVariableAction SetVariableAction { get; set; }

        [Parameter]
        public EventCallback<SetDateTimeVariableItem> OnVariableCreate { get; set; }

        [Parameter]
        public EventCallback OnNameChange { get; set; }

        List<string> operationTypes;
        List<ActionVariableMeta> incomingDateTimeVariableSource;
        List<string> setDateInputType;
        protected override void OnParametersSet()
        {
            // Null-coalescing assignment keeps an existing input and operator list, so a repeated
            // parameter set does not wipe the user's edits.
            DateTimeVariableItem.Input ??= new PelvevanParameter();
            DateTimeVariableItem.Operators ??= new List<SetDateTimeVariableOperator>();
            // Rebuilt on every parameter set, which undoes any narrowing made by
            // CheckOperationSource.
            operationTypes = Enum.GetNames(typeof(SetDateTimeVariableOperationType)).ToList();
            setDateInputType = Enum.GetNames(typeof(SetDateTimeInputType)).ToList();
            this.incomingDateTimeVariableSource = this.SetVariableAction.GetActionVariables(x => x.Type == ActionVariableTypes.DateTime);
        }
        void AddOperator()
        {
            SetDateTimeVariableOperator op = new SetDateTimeVariableOperator();
            // Initialised here so that OnOperationTypeSelect can call Clear on it without a null
            // check.
            op.AdditionalInputs = new List<PelvevanParameter>();
            DateTimeVariableItem.Operators.Add(op);
        }
        void OnOperationTypeSelect(Syncfusion.Blazor.DropDowns.SelectEventArgs<string> args, SetDateTimeVariableOperator op)
        {
            //Clear the operator inputs
            op.AdditionalInputs.Clear();

            // Case-insensitive substring match on the chosen name: "AddDay" gets one extra
            // parameter for its amount, while a name without "add" gets none.
            if (args.ItemData.ToLower().Contains("add"))
            {
                op.AdditionalInputs.Add(new PelvevanParameter());
            }

        }

        private async void SetVariable()
        {
            // Hands the whole edited item to the parent.
            await OnVariableCreate.InvokeAsync(DateTimeVariableItem);
        }

        /// <summary>
        /// Upper limit for an operator's amount by unit; for example, AddHour gives 24, and any
        /// type not listed, AddWeek included, falls to 3000.
        /// </summary>
        private int setDateTimeOperationMax(SetDateTimeVariableOperator op)
        {
            switch (op.OperatorType)
            {
                case SetDateTimeVariableOperationType.AddMinute:
                    return 60;
                case SetDateTimeVariableOperationType.AddSecond:
                    return 60;
                case SetDateTimeVariableOperationType.AddMonth:
                    return 12;
                case SetDateTimeVariableOperationType.AddDay:
                    return 31;
                case SetDateTimeVariableOperationType.AddHour:
                    return 24;
                default:
                    return 3000;

            }
        }

        private async void DefaultName()
        {
            // Sets a fixed default name, then tells the parent the name changed.
            DateTimeVariableItem.Input.Name = "NewDate";
            await OnNameChange.InvokeAsync();
        }
        private List<string> OperationSource(SetDateTimeVariableOperator op)
        {
            // Called for each operator during rendering, and it may rewrite the shared
            // operationTypes field as a side effect.
            CheckOperationSource(op);
            return operationTypes;
        }
        private void CheckOperationSource(SetDateTimeVariableOperator op)
        {
            switch (op.OperatorType)
            {
                case SetDateTimeVariableOperationType.AddWeek:
                case SetDateTimeVariableOperationType.AddMonth:
                case SetDateTimeVariableOperationType.AddDay:
                case SetDateTimeVariableOperationType.AddHour:
                case SetDateTimeVariableOperationType.AddMinute:
                case SetDateTimeVariableOperationType.AddSecond:
                    // Add-type operators restore the full list of names.
                    operationTypes = Enum.GetNames(typeof(SetDateTimeVariableOperationType)).ToList();
                    return;
                default:
                    break;
            }

            // Otherwise drops Date and five Add types but keeps AddWeek; because it filters the
            // current list, a repeated call gives the same result.
            var newList = operationTypes.Where(o => o != SetDateTimeVariableOperationType.AddHour.ToString()
            && o != SetDateTimeVariableOperationType.AddMinute.ToString()
            && o != SetDateTimeVariableOperationType.AddMonth.ToString()
            && o != SetDateTimeVariableOperationType.AddSecond.ToString()
            && o != SetDateTimeVariableOperationType.AddDay.ToString()
            && o!= SetDateTimeVariableOperationType.Date.ToString()).ToList();
            
            // The narrowed list stays in the shared field, so later operators see it until an
            // Add-type operator or a new parameter set rebuilds it.
            operationTypes = newList;
        }
    }
}
