/*
 * Backs a Blazor editor for one background action passed in as a parameter. It collects the
 * solution's background actions, supplies option lists for the worker and recurrence choices, and
 * works out the earliest end time allowed from the recurrence settings. Publishing runs validation
 * and then either marks the action published and shows a toast, or unpublishes it and raises the
 * validation popup flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Pelvevan.Core;
using Pelvevan.Models.Actions;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.BackgroundWorkerActions
{
    public partial class BackgroundWorkerEditComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// True while Publish runs, so the markup can show a loading state.
        /// </summary>
        private bool isLoading = false;

        [Parameter]
        public BackgroundAction BackgroundAction { get; set; }

        private List<IAction> ActionList;

        private bool showValidationPopup = false;

        protected override void OnParametersSet()
        {
            // Rebuilt on every parameter change from the current solution's configuration, so the
            // list follows the solution in use.
            var actions = solutionService.GetSolutionConfigurations(Solution).Actions.ToList();
            ActionList = new();
            foreach (var action in actions)
            {
                // Only BackgroundAction instances are kept; other action kinds are dropped.
                if (action is BackgroundAction backgroundAction)
                {
                    ActionList.Add(action);
                }
            }
        }

        private List<string> GetBackGroundWorkerTypes()
        {
            return Enum.GetNames(typeof(BackgroundWorkerType)).ToList();
        }

        private List<string> GetBackGroundRecurrentTypes()
        {
            return Enum.GetNames(typeof(BackgroundWorkerRecurrentTypes)).ToList();
        }

        private void BackgroundWorkerTypeSelected()
        {
            // Changing the worker type resets StartAt to DateTime.MinValue and clears EndAt, so
            // old schedule values are not carried over.
            BackgroundAction.StartAt = new DateTime();
            BackgroundAction.EndAt = null;
        }

        private List<string> GetRecurrentTimeSpan()
        {
            // Offers five units and omits Years, unlike the switch in GetEndTimeMin.
            var minutes = "Minutes";
            var hours = "Hours";
            var days = "Days";
            var weeks = "Weeks";
            var months = "Months";
            List<string> times = new() { minutes, hours, days, weeks, months };
            return times;
        }

        /// <summary>
        /// Converts one recurrence interval to minutes and adds it to the current time. For
        /// example, RecurrentValue 2 with Hours gives 120 minutes, so the result is two hours from
        /// now. Months count as 30 days and Years as 360 days. Any other type leaves the value
        /// treated as minutes.
        /// </summary>
        private DateTime GetEndTimeMin()
        {
            var recurrentTimeScore = BackgroundAction.RecurrentValue;
            switch (BackgroundAction.RecurrentType)
            {
                case BackgroundWorkerRecurrentTypes.Minutes:
                    recurrentTimeScore = recurrentTimeScore;
                    break;
                case BackgroundWorkerRecurrentTypes.Hours:
                    recurrentTimeScore = recurrentTimeScore * 60;
                    break;
                case BackgroundWorkerRecurrentTypes.Days:
                    recurrentTimeScore = recurrentTimeScore * 60 * 24;
                    break;
                case BackgroundWorkerRecurrentTypes.Weeks:
                    recurrentTimeScore = recurrentTimeScore * 60 * 24 * 7;
                    break;
                case BackgroundWorkerRecurrentTypes.Months:
                    recurrentTimeScore = recurrentTimeScore * 60 * 24 * 30;
                    break;
                case BackgroundWorkerRecurrentTypes.Years:
                    recurrentTimeScore = recurrentTimeScore * 60 * 24 * 360;
                    break;
            }

            return DateTime.Now.AddMinutes(recurrentTimeScore);
        }

        private async Task Publish()
        {
            isLoading = true;
            // Asks Blazor to re-render so the loading flag is reflected.
            StateHasChanged();
            if (Validate())
            {
                BackgroundAction.Published = true;
                toastService.ShowSuccess("Action published");
            }
            else
            {
                BackgroundAction.Published = false;
                showValidationPopup = true;
            }
            isLoading=false;
        }

        private bool Validate()
        {
            var result = BackgroundAction.ValidateAll();
            foreach (var res in result)
            {
                // Only Critical or Error entries block publishing. Lower severities pass, and an
                // empty result validates as true.
                if(res.Errors.Any(x => x.ErrorType == ErrorType.Critical || x.ErrorType == ErrorType.Error))
                    return false;
            }

            return true;
        }
    }
}
