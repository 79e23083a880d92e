/*
 * Provides a fixed SVG icon as a Blazor component; with no parameters or fields, each render
 * writes the same markup string.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Models;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugIcons
{
    public class StepOutIcon : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// The render tree is a single raw markup frame at sequence 0, inserted without HTML
        /// encoding.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Colour follows the parent's CSS through fill currentColor; the 30-pixel size is
            // fixed here.
            builder.AddMarkupContent(0, "<svg width=\"30\" height=\"30\" viewBox=\"0 0 25 25\" fill=\"currentColor\" xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M12.75 13.75C12.75 14.1642 12.4142 14.5 12 14.5C11.5858 14.5 11.25 14.1642 11.25 13.75V4.49365L7.76581 7.79446C7.46511 8.07934 6.99041 8.06651 6.70554 7.76581C6.42066 7.46511 6.43349 6.99041 6.73419 6.70554L11.4842 2.20554C11.7735 1.93149 12.2265 1.93149 12.5158 2.20554L17.2658 6.70554C17.5665 6.99041 17.5793 7.46511 17.2945 7.76581C17.0096 8.06651 16.5349 8.07934 16.2342 7.79446L12.75 4.49365V13.75ZM15 19C15 20.6569 13.6569 22 12 22C10.3431 22 9 20.6569 9 19C9 17.3431 10.3431 16 12 16C13.6569 16 15 17.3431 15 19Z\"></path></svg>");
        }
    }
}
