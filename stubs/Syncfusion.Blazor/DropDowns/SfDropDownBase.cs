// Stand-in for what Syncfusion's dropdowns (SfDropDownList, SfComboBox, SfMultiSelect) share:
// DataSource, the two-way Value, and the field settings that name an item's text and value (read
// by reflection; a string or primitive item is its own text and value).
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns
{
    public abstract class SfDropDownBase<TValue, TItem> : ComponentBase, IFieldSettingsHost, IDisposable
    {
        [Parameter] public IEnumerable<TItem> DataSource { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public System.Linq.Expressions.Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IDictionary<string, object> Attributes { get; set; }

        private FieldSettingsBase fields;
        private bool disposed;

        void IFieldSettingsHost.SetFields(FieldSettingsBase settings)
        {
            fields = settings;
            Refresh();
        }

        public void Refresh()
        {
            if (!disposed) InvokeAsync(StateHasChanged);
        }

        protected object ValueOf(TItem item) => SfUtil.Field(item, fields?.Value ?? fields?.Text);

        protected string TextOf(TItem item) => SfUtil.Text(SfUtil.Field(item, fields?.Text ?? fields?.Value));

        /// <summary>The index of the item whose value is Value; -1 for none.</summary>
        protected int IndexOfValue(IReadOnlyList<TItem> items)
        {
            if (Value == null) return -1;
            for (var i = 0; i < items.Count; i++)
            {
                if (SfUtil.TryConvert<TValue>(ValueOf(items[i]), out var v) && EqualityComparer<TValue>.Default.Equals(v, Value))
                    return i;
            }
            return -1;
        }

        public void Dispose() => disposed = true;
    }
}
