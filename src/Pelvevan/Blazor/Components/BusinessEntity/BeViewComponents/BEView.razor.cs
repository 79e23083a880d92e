using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.ExtendedServices;
using Pelvevan.BusinessEntities;

namespace Pelvevan.Blazor.Components.BusinessEntity.BeViewComponents
{
    public partial class BEView : PelvevanSolutionComponentBase
    {
        /// <summary>The entity record shown and, in edit mode, edited.</summary>
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }
        /// <summary>Raised with null when cancelled, with the record's key text when saved (the name is spelt so by the caller).</summary>
        [Parameter] public EventCallback<string> OnCompelete { get; set; }

        private string message;

        private bool CanEdit(BusinessEntityProperty property) => SbeEditState.EditMode && !property.ReadOnly && !property.PrimaryKey;

        private async Task Save()
        {
            var missing = SbeEditState.Sbe.Data.Properties?.Where(p => p.Required && string.IsNullOrEmpty(p.ValueToString)).Select(p => p.Name).ToList();
            if (missing != null && missing.Count > 0)
            {
                message = "Required: " + string.Join(", ", missing);
                return;
            }
            message = null;
            await OnCompelete.InvokeAsync(SbeEditState.Sbe.Data.KeyProperty?.ValueToString ?? string.Empty);
        }
    }
}
