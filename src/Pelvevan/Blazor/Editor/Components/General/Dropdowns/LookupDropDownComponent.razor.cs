/*
 * A dropdown of the solution's lookups that passes each change to the caller. The list is reloaded
 * on every parameter set and is empty without a solution or when the service returns null.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.EditModel.Lookup;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.General.Dropdowns
{
    public partial class LookupDropDownComponent : PelvevanSolutionComponentBase
    {
        [Inject] public ILookupEditService LookupEditService { get; set; }

        /// <summary>The selected lookup's name.</summary>
        [Parameter] public string Value { get; set; }
        [Parameter] public Action<string> ValueChanged { get; set; }
        /// <summary>An empty value is marked as missing.</summary>
        [Parameter] public bool IsRequired { get; set; }

        private List<LookUpEditModel> lookups = new();

        protected override void OnParametersSet()
        {
            lookups = Solution == null ? new() : LookupEditService.GetLookups(Solution) ?? new();
        }

        private void OnChange(ChangeEventArgs args)
        {
            Value = args.Value?.ToString();
            // ValueChanged is a plain Action rather than an EventCallback, so it may be unset and
            // does not re-render the parent.
            ValueChanged?.Invoke(Value);
        }
    }
}
