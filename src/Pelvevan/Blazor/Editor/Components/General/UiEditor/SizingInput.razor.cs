using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Template;

namespace Pelvevan.Blazor.Editor.Components.General.UiEditor
{
    public partial class SizingInput : PelvevanSolutionComponentBase
    {
        /// <summary>The size edited in place: a value and its unit.</summary>
        [Parameter] public Sizing Sizing { get; set; }
        [Parameter] public string SizeTypeFieldWidth { get; set; }
        [Parameter] public string SizeValueFieldWidth { get; set; }
        /// <summary>The bootstrap justify-content class of the row.</summary>
        [Parameter] public string JustifyContent { get; set; }
        /// <summary>Only absolute units and percent are offered.</summary>
        [Parameter] public bool IsSizingRestricted { get; set; }
        [Parameter] public EventCallback<Sizing> OnSizingChange { get; set; }

        private static readonly string[] SizeTypes = { "px", "%", "em", "rem", "vw", "vh", "pt", "cm", "mm", "in", "auto" };
        private static readonly string[] RestrictedSizeTypes = { "px", "%", "pt", "cm", "mm", "in" };

        private Task Change(System.Action change)
        {
            change();
            return OnSizingChange.InvokeAsync(Sizing);
        }
    }
}
