/*
 * Renders a fixed SVG icon with no parameters or state, so every render emits the same markup,
 * coloured by the surrounding CSS text colour.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Models;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugIcons
{
    public class ContinueIcon : PelvevanSolutionComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence 0 suffices as this is the only frame.
            builder.AddMarkupContent(0, "<svg width=\"30\" height=\"30\" viewBox=\"0 0 25 25\" fill=\"currentColor\" xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M5 5.27368C5 3.56682 6.82609 2.48151 8.32538 3.2973L20.687 10.0235C22.2531 10.8756 22.2531 13.124 20.687 13.9762L8.32538 20.7024C6.82609 21.5181 5 20.4328 5 18.726V5.27368Z\"></path></svg>");
        }
    }
}
