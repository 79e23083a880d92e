/*
 * Draws a static SVG icon through a Blazor component that has no parameters or state, so
 * re-rendering always yields identical output.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Models;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugIcons
{
    public class StepInIcon : PelvevanSolutionComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Because fill is currentColor, the icon takes the CSS text colour of its parent;
            // width and height of 30 pixels stretch the 25-unit viewBox by 1.2.
            builder.AddMarkupContent(0, "<svg width=\"30\" height=\"30\" viewBox=\"0 0 25 25\" fill=\"currentColor\" xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M12 2C12.4142 2 12.75 2.33579 12.75 2.75V12.0063L16.2342 8.70554C16.5349 8.42066 17.0096 8.43349 17.2945 8.73419C17.5793 9.03489 17.5665 9.50959 17.2658 9.79446L12.5158 14.2945C12.2265 14.5685 11.7735 14.5685 11.4842 14.2945L6.73419 9.79446C6.43349 9.50959 6.42066 9.03489 6.70554 8.73419C6.99041 8.43349 7.46511 8.42066 7.76581 8.70554L11.25 12.0063V2.75C11.25 2.33579 11.5858 2 12 2ZM15 19C15 20.6569 13.6569 22 12 22C10.3431 22 9 20.6569 9 19C9 17.3431 10.3431 16 12 16C13.6569 16 15 17.3431 15 19Z\"></path></svg>");
        }
    }
}
