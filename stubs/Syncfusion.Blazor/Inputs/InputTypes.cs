// Stand-in for Syncfusion's input event arguments and enums (namespace Syncfusion.Blazor.Inputs):
// text-box input events, the text-box type, the float-label mode, slider tick/tooltip settings
// and the uploader's change arguments and file info.
using Microsoft.AspNetCore.Components.Forms;

namespace Syncfusion.Blazor.Inputs
{
    /// <summary>Raised on every keystroke of an SfTextBox (Input event).</summary>
    public class InputEventArgs
    {
        public string Value { get; set; }
    }

    /// <summary>The HTML type of an SfTextBox.</summary>
    public enum InputType { Text, Email, Password, Number, Tel, URL, Search }

    /// <summary>How the placeholder behaves; the stand-in always shows it as a plain placeholder.</summary>
    public enum FloatLabelType { Never, Always, Auto }

    /// <summary>Where slider ticks are drawn.</summary>
    public enum Placement { None, Before, After, Both }

    /// <summary>When the slider's value tooltip shows.</summary>
    public enum TooltipShowOn { Auto, Focus, Hover, Always }

    /// <summary>Where the slider's value tooltip shows.</summary>
    public enum TooltipPlacement { Before, After }

    /// <summary>Files picked in an SfUploader (UploaderEvents.ValueChange).</summary>
    public class UploadChangeEventArgs
    {
        public List<UploadFile> Files { get; set; } = new();
    }

    /// <summary>One picked file: the browser file to read (File).</summary>
    public class UploadFile
    {
        public IBrowserFile File { get; set; }
    }

    /// <summary>Description of a picked file (name, and why it was left out).</summary>
    public class FileInfo
    {
        public string Name { get; set; }
        public string Status { get; set; }
    }
}
