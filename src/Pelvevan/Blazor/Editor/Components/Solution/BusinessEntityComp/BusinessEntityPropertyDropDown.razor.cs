/*
 * Offers the property names of a business entity for choosing. Each choice goes to the plain
 * ValueChanged delegate and, wrapped in a combo-box model, to ValueHasChanged.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.ViewModels;

namespace Pelvevan.Blazor.Editor.Components.Solution.BusinessEntityComp
{
    public partial class BusinessEntityPropertyDropDown : PelvevanSolutionComponentBase
    {
        /// <summary>The entity whose properties are offered.</summary>
        [Parameter] public BusinessEntityEditModel BusinessEntity { get; set; }
        /// <summary>The selected property name.</summary>
        [Parameter] public string Value { get; set; }
        [Parameter] public Action<string> ValueChanged { get; set; }
        /// <summary>Raised with the selected property (Text and StringValue = its name).</summary>
        [Parameter] public EventCallback<PelvevanComboBoxModel> ValueHasChanged { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public string CssClass { get; set; }
        /// <summary>Property names not offered (the selected value stays offered).</summary>
        [Parameter] public List<string> ExcludedProperties { get; set; }

        private IEnumerable<string> GetPropertyNames()
        {
            // Names come from each property's BaseEntityPropertyName. Duplicates collapse to one,
            // and a null entity gives none. The current Value passes the exclusion filter, so the
            // shown selection stays listed. For example, names A, B, A with ExcludedProperties [B]
            // and Value B give A, B.
            return (BusinessEntity?.AllProperties() ?? Enumerable.Empty<Pelvevan.Models.EditModel.Property>())
                .Select(property => property.BaseEntityPropertyName)
                .Where(name => name == Value || ExcludedProperties == null || !ExcludedProperties.Contains(name))
                .Distinct();
        }

        private async Task OnChange(ChangeEventArgs args)
        {
            Value = args.Value?.ToString();
            // ValueChanged is a plain delegate, not an EventCallback, so it may be unset, and
            // raising it does not by itself re-render the parent.
            ValueChanged?.Invoke(Value);
            await ValueHasChanged.InvokeAsync(new PelvevanComboBoxModel { Text = Value, StringValue = Value });
        }
    }
}
