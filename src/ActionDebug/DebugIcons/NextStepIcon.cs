/*
 * Outputs a constant SVG icon as a Blazor component; it takes no parameters and keeps no state, so
 * its markup is the same on every render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Models;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugIcons
{
    public class NextStepIcon : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Overriding BuildRenderTree directly, with no Razor template, means the whole output is
        /// this single markup frame.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Markup content is inserted unencoded.
            builder.AddMarkupContent(0, "<svg width=\"30\" height=\"30\" viewBox=\"0 0 25 25\" fill=\"currentColor\" xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M8.70554 16.2342C8.42066 16.5349 8.43349 17.0096 8.73419 17.2945C9.03489 17.5793 9.50959 17.5665 9.79447 17.2658L14.2945 12.5158C14.5685 12.2265 14.5685 11.7735 14.2945 11.4842L9.79447 6.73419C9.50959 6.43349 9.03489 6.42066 8.73419 6.70554C8.43349 6.99041 8.42066 7.46511 8.70554 7.76581L12.0064 11.25H2.75C2.33579 11.25 2 11.5858 2 12C2 12.4142 2.33579 12.75 2.75 12.75H12.0063L8.70554 16.2342ZM22 12C22 10.3431 20.6569 9 19 9C17.3431 9 16 10.3431 16 12C16 13.6569 17.3431 15 19 15C20.6569 15 22 13.6569 22 12Z\"></path></svg>");
        }
    }
}
