// Stand-in for Syncfusion's rich-text toolbar types (namespace Syncfusion.Blazor.RichTextEditor):
// RichTextEditorToolbarSettings (Type, Items; registers with the enclosing SfRichTextEditor and
// renders nothing), ToolbarItemModel, and the ToolbarCommand/ToolbarType enums.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.RichTextEditor
{
    public class RichTextEditorToolbarSettings : ComponentBase
    {
        [CascadingParameter] internal SfRichTextEditor Editor { get; set; }

        [Parameter] public ToolbarType Type { get; set; } = ToolbarType.Expand;
        [Parameter] public List<ToolbarItemModel> Items { get; set; }

        private List<ToolbarItemModel> shown;

        protected override void OnParametersSet()
        {
            if (Editor == null) return;
            Editor.Toolbar = this;
            var same = shown != null && Items != null && shown.Select(i => i.Command).SequenceEqual(Items.Select(i => i.Command));
            if (!same && !(shown == null && Items == null))
            {
                shown = Items?.ToList();
                Editor.Refresh();
            }
        }
    }

    public class ToolbarItemModel
    {
        public ToolbarCommand Command { get; set; }
    }

    /// <summary>How the toolbar wraps its tools.</summary>
    public enum ToolbarType { Expand, MultiRow, Scrollable, Popup }

    /// <summary>The editing tools a toolbar can offer.</summary>
    public enum ToolbarCommand
    {
        Bold, Italic, Underline, StrikeThrough, SuperScript, SubScript,
        FontName, FontSize, FontColor, BackgroundColor, LowerCase, UpperCase,
        Formats, Alignments, OrderedList, UnorderedList, Outdent, Indent,
        CreateLink, Image, CreateTable, HorizontalLine, Blockquote,
        ClearFormat, Print, SourceCode, FullScreen, Undo, Redo, Separator
    }
}
