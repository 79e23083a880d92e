/*
 * Validates the constraint list shown in a get-entity action editor before submit. Each time
 * parameters arrive, OnParametersSet builds a new EditContext over GetEntityAction and its message
 * store, and subscribes HandleValidationRequested. Submit clears earlier messages and then calls
 * Validate, which raises that handler. The handler adds an error for every constraint whose
 * PropertyName is null, empty or whitespace.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel;
using Pelvevan.Services.EditorServices;
using System.Linq.Expressions;
using Pelvevan.Blazor.Editor.Components.Actions;
using Pelvevan.Models.EditModel.Lookup;
using Pelvevan.Models.EditModel.CopyAction;

namespace Pelvevan.Blazor.Editor.Components.Actions.GetEntityListActions
{
    public partial class GetEntityListActionConstraintComponent : PelvevanSolutionComponentBase
    {
        [Parameter]
        public GetEntityAction GetEntityAction { get; set; }

        [Parameter]
        public ConstraintsEditModel Constraints { get; set; }
        [Parameter]
        public string Title { get; set; }

        private EditContext editContext;
        private ValidationMessageStore messageStore;

        protected override void OnParametersSet()
        {
            // The context is rebuilt on every parameter set, so messages attached to an earlier
            // context do not carry over.
            editContext = new EditContext(GetEntityAction);
            editContext.OnValidationRequested += HandleValidationRequested;
            messageStore = new ValidationMessageStore(editContext);
        }

        public void Submit(EditContext context)
        {
            messageStore?.Clear();
            if (context.Validate())
            {

            }
        }

        private void HandleValidationRequested(object sender, ValidationRequestedEventArgs args)
        {
            // The message is keyed to each constraint's own PropertyName field, so it shows beside
            // that constraint's input.
            foreach (var con in Constraints.Constraint)
            {
                if (string.IsNullOrWhiteSpace(con.PropertyName))
                {
                    messageStore?.Add(() => con.PropertyName, "Field cannot be empty!");
                }
            }
        }
    }
}
