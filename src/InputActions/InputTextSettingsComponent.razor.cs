/*
 * Razor component logic that edits an InputTextSettings object received as a parameter and stores
 * typed values in a cascaded InputActionParameter. OnParametersSet fills null fields with defaults
 * before the handlers use them. The handlers write to the shared objects and keep local display
 * strings.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions
{
    public partial class InputTextSettingsComponent : PelvevanSolutionComponentBase
    {
        private string              valueText      = "";
        private string              richTextItems  = "";
        [Parameter] public InputTextSettings InputTextSettings           { get; set; }
        [CascadingParameter(Name = "InputActionParameter")]
        public InputActionParameter InputParameter { get; set; }

        
        protected override void OnParametersSet ()
        {
            base.OnParametersSet ();
            // Null input becomes an empty string, so text bindings always get a string.
            this.InputParameter.InputValue ??=  "";
            
            this.InputTextSettings.ExpressionValidations ??= new List<ExpressionValidation> ();
        }

        void ValueChange(string text)
        {
            InputParameter.InputValue = text;
            valueText                 = text;
        }
        
        void RichTextItemsSelected (List<string> items)
        {
            this.InputTextSettings.RichtextEditorToolbar = items;
            // The list is joined for display, so ["bold","italic"] becomes "bold,italic".
            richTextItems = string.Join(",", items);
        }

        public void SetFormat (string format)
        {
            this.InputTextSettings.MaskedFormat = format;
            // SetFormat is public and may run outside a UI event that would rerender on its own,
            // so a render is requested here.
            this.StateHasChanged ();
        }
    }
}
