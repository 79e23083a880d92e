// Stand-in for Syncfusion's splitter orientation (namespace Syncfusion.Blazor.Layouts).
namespace Syncfusion.Blazor.Layouts
{
    public enum Orientation { Horizontal, Vertical }
}
