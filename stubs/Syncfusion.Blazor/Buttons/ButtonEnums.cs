// Stand-in for Syncfusion's button enums (namespace Syncfusion.Blazor.Buttons): the HTML type of
// an SfButton and the selection mode of an SfChip.
namespace Syncfusion.Blazor.Buttons
{
    public enum ButtonType { Button, Submit, Reset }

    public enum SelectionType { None, Single, Multiple }
}
