using Microsoft.AspNetCore.Components;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Blazor.Editor.Components.General
{
    public partial class ButtonStyleComponent : PelvevanSolutionComponentBase
    {
        /// <summary>The style edited in place: text, button class, icon and icon placement.</summary>
        [Parameter] public PelvevanButtonStyle ButtonStyle { get; set; }
        /// <summary>The button's text may be changed.</summary>
        [Parameter] public bool CustomText { get; set; }

        private static readonly string[] ButtonClasses =
        {
            "", "btn-primary", "btn-secondary", "btn-success", "btn-danger", "btn-warning", "btn-info", "btn-light", "btn-dark",
            "btn-outline-primary", "btn-outline-secondary", "btn-outline-success", "btn-outline-danger"
        };
    }
}
