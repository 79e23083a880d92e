// Stand-in for Syncfusion's DropDownListEvents: registers the selection, change and filtering
// callbacks with the enclosing SfDropDownList, which raises them (OnValueSelect before
// ValueChanged, ValueChange after it). Renders nothing.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns
{
    public class DropDownListEvents<TValue, TItem> : ComponentBase, IDisposable
    {
        [CascadingParameter] internal SfDropDownList<TValue, TItem> Parent { get; set; }

        [Parameter] public EventCallback<SelectEventArgs<TItem>> OnValueSelect { get; set; }
        [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }
        [Parameter] public EventCallback<FilteringEventArgs> Filtering { get; set; }

        protected override void OnInitialized()
        {
            if (Parent != null) Parent.Events = this;
        }

        public void Dispose()
        {
            if (Parent != null && Parent.Events == this) Parent.Events = null;
        }
    }

    /// <summary>Stand-in for Syncfusion's MultiSelectEvents: selection and removal callbacks of an SfMultiSelect.</summary>
    public class MultiSelectEvents<TValue, TItem> : ComponentBase, IDisposable
    {
        [CascadingParameter] internal SfMultiSelect<TValue, TItem> Parent { get; set; }

        [Parameter] public EventCallback<SelectEventArgs<TItem>> OnValueSelect { get; set; }
        [Parameter] public EventCallback<RemoveEventArgs<TItem>> OnValueRemove { get; set; }

        protected override void OnInitialized()
        {
            if (Parent != null) Parent.Events = this;
        }

        public void Dispose()
        {
            if (Parent != null && Parent.Events == this) Parent.Events = null;
        }
    }
}
