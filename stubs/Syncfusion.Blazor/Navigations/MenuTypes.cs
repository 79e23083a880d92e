// Stand-in for Syncfusion's menu types (namespace Syncfusion.Blazor.Navigations): a menu item with
// sub-items, the menu events' arguments and the accordion's expand mode.
namespace Syncfusion.Blazor.Navigations
{
    public class MenuItem
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public List<MenuItem> Items { get; set; }
    }

    /// <summary>An item of a menu was selected.</summary>
    public class MenuEventArgs<TItem>
    {
        public TItem Item { get; set; }
    }

    /// <summary>A menu is opening or closing.</summary>
    public class BeforeOpenCloseMenuEventArgs<TItem>
    {
    }

    /// <summary>How many accordion panels may be open at once.</summary>
    public enum ExpandMode { Single, Multiple }
}
