// Stand-in for Syncfusion's SfDialog event arguments and option types (namespace
// Syncfusion.Blazor.Popups): the dialog's open/close/overlay events and the dialog service's
// button options.
namespace Syncfusion.Blazor.Popups
{
    /// <summary>Raised when a dialog opens (DialogEvents.OnOpen).</summary>
    public class BeforeOpenEventArgs
    {
    }

    /// <summary>Raised when the user closes a dialog (DialogEvents.OnClose); Cancel keeps it open.</summary>
    public class BeforeCloseEventArgs
    {
        public bool Cancel { get; set; }
    }

    /// <summary>Raised after a dialog was closed by the user (DialogEvents.Closed).</summary>
    public class CloseEventArgs
    {
    }

    /// <summary>Raised when the modal overlay around a dialog is clicked.</summary>
    public class OverlayModalClickEventArgs
    {
    }

    /// <summary>Buttons and texts of a dialog shown by <see cref="SfDialogService"/>.</summary>
    public class DialogOptions
    {
        public DialogButtonOptions PrimaryButtonOptions { get; set; }
        public DialogButtonOptions CancelButtonOptions { get; set; }
    }

    /// <summary>One button of a service dialog.</summary>
    public class DialogButtonOptions
    {
        public string Content { get; set; }
        public string IconCss { get; set; }
    }

    /// <summary>Where a tooltip opens relative to its target.</summary>
    public enum Position { TopCenter, BottomCenter, LeftCenter, RightCenter }
}
