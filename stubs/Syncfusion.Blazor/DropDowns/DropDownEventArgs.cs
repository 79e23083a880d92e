// Stand-in for Syncfusion's dropdown event arguments and enums (namespace
// Syncfusion.Blazor.DropDowns): item selection (cancellable), removal, change, filtering, the
// filter type and the field-settings model FilterAsync takes.
namespace Syncfusion.Blazor.DropDowns
{
    /// <summary>An item is being picked; set Cancel to veto the pick.</summary>
    public class SelectEventArgs<T>
    {
        public T ItemData { get; set; }
        public bool Cancel { get; set; }
    }

    /// <summary>An item was removed from a multi-select.</summary>
    public class RemoveEventArgs<T>
    {
        public T ItemData { get; set; }
    }

    /// <summary>The value of a dropdown changed (raised after ValueChanged).</summary>
    public class ChangeEventArgs<TValue, TItem>
    {
    }

    /// <summary>The value of a multi-select changed.</summary>
    public class MultiSelectChangeEventArgs<T>
    {
    }

    /// <summary>The user typed filter text; set PreventDefaultAction to filter yourself (FilterAsync).</summary>
    public class FilteringEventArgs
    {
        public string Text { get; set; }
        public bool PreventDefaultAction { get; set; }
    }

    /// <summary>How typed text is matched against item texts.</summary>
    public enum FilterType { StartsWith, EndsWith, Contains }

    /// <summary>Field names of the data items; FilterAsync reads the dropdown's own field settings.</summary>
    public class FieldSettingsModel
    {
    }

    /// <summary>Implemented by the dropdowns so that their field-settings children can register.</summary>
    internal interface IFieldSettingsHost
    {
        void SetFields(FieldSettingsBase fields);
    }
}
