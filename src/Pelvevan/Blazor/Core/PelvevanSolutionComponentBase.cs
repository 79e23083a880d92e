using Microsoft.AspNetCore.Components;
using Pelvevan.Application;

namespace Pelvevan.Blazor.Core
{
    /// <summary>
    /// Base of the editor components: the solution being edited, taken from the cascade the app's pages give.
    /// As a cascading parameter it is set before OnParametersSet, whether or not a subclass calls the base.
    /// </summary>
    public abstract class PelvevanSolutionComponentBase : ComponentBase
    {
        [CascadingParameter]
        public PelvevanSolution Solution { get; set; }
    }
}
