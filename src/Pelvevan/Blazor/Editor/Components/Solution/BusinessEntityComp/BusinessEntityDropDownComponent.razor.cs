/*
 * Offers the solution's business entities for choosing by name and reports each choice twice: as
 * the new name through ValueChanged and as the matching edit model through OnEditModelSelect. The
 * entity list is reloaded from the edit service on every parameter set.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.Solution.BusinessEntityComp
{
    public partial class BusinessEntityDropDownComponent : PelvevanSolutionComponentBase
    {
        [Inject] public IBusinessEntityEditService BusinessEntityEditService { get; set; }

        /// <summary>The selected entity's name.</summary>
        [Parameter] public string Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        /// <summary>Raised with the selected entity.</summary>
        [Parameter] public EventCallback<BusinessEntityEditModel> OnEditModelSelect { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public string CssString { get; set; }

        private List<BusinessEntityEditModel> entities = new();

        protected override void OnParametersSet()
        {
            // No solution, or a null list from the service, leaves the list empty, so nothing is
            // offered or matched.
            entities = Solution == null ? new() : BusinessEntityEditService.GetList(Solution) ?? new();
        }

        protected override async Task OnInitializedAsync()
        {
            // A preset value reports its entity, as a selection would.
            var entity = Solution == null || string.IsNullOrEmpty(Value) ? null : BusinessEntityEditService.GetList(Solution)?.FirstOrDefault(x => x.Name == Value);
            if (entity != null)
            {
                await OnEditModelSelect.InvokeAsync(entity);
            }
        }

        private async Task OnChange(ChangeEventArgs args)
        {
            Value = args.Value?.ToString();
            await ValueChanged.InvokeAsync(Value);
            // An empty choice, or a name not in the list, is reported as null.
            await OnEditModelSelect.InvokeAsync(entities.FirstOrDefault(x => x.Name == Value));
        }
    }
}
