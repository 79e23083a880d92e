/*
 * A dropdown of the solution's controllers that reports both the chosen name and the entity behind
 * it. OnParametersSet reloads the list each time parameters arrive. OnInitializedAsync and each
 * change call ReportEntity, which resolves the controller by name and raises
 * OnBusinessEntitySelect with its entity.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.Controller;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.General.Dropdowns
{
    public partial class ControllerDropDownComponent : PelvevanSolutionComponentBase
    {
        [Inject] public IPelvevanControllerEditService ControllerEditService { get; set; }
        [Inject] public IBusinessEntityEditService BusinessEntityEditService { get; set; }

        /// <summary>The selected controller's name.</summary>
        [Parameter] public string Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        /// <summary>Raised with the entity of the selected controller, also for a preset Value on load.</summary>
        [Parameter] public EventCallback<BusinessEntityEditModel> OnBusinessEntitySelect { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public string PlaceHolder { get; set; }

        private List<BusinessControllerEditModel> controllers = new();

        /// <summary>The controller shown: the one named Value, else the one of the entity named Value (some editors keep the entity's name).</summary>
        private string SelectedName => controllers.Any(controller => controller.Name == Value)
            ? Value
            : controllers.FirstOrDefault(controller => controller.PelvevanBusinessEntity?.BusinessEntityName == Value)?.Name ?? Value;

        protected override void OnParametersSet()
        {
            // A missing solution and a null list from the service both give an empty list, so
            // SelectedName and the options never see null.
            controllers = Solution == null ? new() : ControllerEditService.GetControllersList(Solution) ?? new();
        }

        protected override async Task OnInitializedAsync()
        {
            await ReportEntity();
        }

        private async Task OnChange(ChangeEventArgs args)
        {
            // Value is set locally before ValueChanged, so ReportEntity, run next, resolves the
            // newly picked controller.
            Value = args.Value?.ToString();
            await ValueChanged.InvokeAsync(Value);
            await ReportEntity();
        }

        private async Task ReportEntity()
        {
            var controller = string.IsNullOrEmpty(Value) || Solution == null
                ? null
                : ControllerEditService.GetController(Solution, Value);
            var entity = controller?.PelvevanBusinessEntity?.BusinessEntity;
            // The controller may carry only the entity's name, and then the entity is loaded from
            // the entity service by that name.
            if (entity == null && !string.IsNullOrEmpty(controller?.PelvevanBusinessEntity?.BusinessEntityName))
            {
                entity = BusinessEntityEditService.Get(Solution, controller.PelvevanBusinessEntity.BusinessEntityName);
            }
            // Nothing is raised when no entity resolves, so a cleared selection or a controller
            // without an entity leaves the caller's last entity as it was.
            if (entity != null)
            {
                await OnBusinessEntitySelect.InvokeAsync(entity);
            }
        }
    }
}
