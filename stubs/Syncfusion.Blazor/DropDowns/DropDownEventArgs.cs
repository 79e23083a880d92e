// Stand-in for Syncfusion's dropdown event arguments and enums (namespace
// Syncfusion.Blazor.DropDowns): item selection (cancellable), removal, change, filtering, the
// filter type and the field-settings model used by FilterAsync.
namespace Syncfusion.Blazor.DropDowns
{
    /// <summary>An item is being picked; set Cancel to veto the pick.</summary>
    public class SelectEventArgs<T>
    {
        public T ItemData { get; set; }
        public bool Cancel { get; set; }
        public bool IsInteracted { get; set; } = true;
    }

    /// <summary>An item was removed from a multi-select.</summary>
    public class RemoveEventArgs<T>
    {
        public T ItemData { get; set; }
        public bool Cancel { get; set; }
    }

    /// <summary>The value of a dropdown changed (raised after ValueChanged).</summary>
    public class ChangeEventArgs<TValue, TItem>
    {
        public TValue Value { get; set; }
        public TValue PreviousValue { get; set; }
        public TItem ItemData { get; set; }
        public bool IsInteracted { get; set; } = true;
    }

    /// <summary>The value of a multi-select changed.</summary>
    public class MultiSelectChangeEventArgs<T>
    {
        public T Value { get; set; }
        public T OldValue { get; set; }
    }

    /// <summary>The user typed filter text; set PreventDefaultAction to filter yourself (FilterAsync).</summary>
    public class FilteringEventArgs
    {
        public string Text { get; set; }
        public bool PreventDefaultAction { get; set; }
        public bool Cancel { get; set; }
    }

    /// <summary>How typed text is matched against item texts.</summary>
    public enum FilterType { StartsWith, EndsWith, Contains }

    /// <summary>Field names of the data items (text and value).</summary>
    public class FieldSettingsModel
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    /// <summary>Implemented by the dropdowns so that their field-settings children can register.</summary>
    internal interface IFieldSettingsHost
    {
        void SetFields(FieldSettingsBase fields);
    }
}
