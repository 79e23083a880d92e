/*
 * Emits one static SVG icon as a parameterless Blazor component; nothing changes between renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Models;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugIcons
{
    public class NextActionIcon : PelvevanSolutionComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A 25-unit viewBox in a 30-pixel box scales the path by 1.2 (30 / 25); fill
            // currentColor lets parent CSS set its colour.
            builder.AddMarkupContent(0, "<svg width=\"30\" height=\"30\" viewBox=\"0 0 25 25\" fill=\"currentColor\" xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M12,14A2,2 0 0,1 14,16A2,2 0 0,1 12,18A2,2 0 0,1 10,16A2,2 0 0,1 12,14M23.46,8.86L21.87,15.75L15,14.16L18.8,11.78C17.39,9.5 14.87,8 12,8C8.05,8 4.77,10.86 4.12,14.63L2.15,14.28C2.96,9.58 7.06,6 12,6C15.58,6 18.73,7.89 20.5,10.72L23.46,8.86Z\"></path></svg>");
        }
    }
}
