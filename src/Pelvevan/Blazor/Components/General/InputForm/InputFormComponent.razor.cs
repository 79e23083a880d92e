using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Pelvevan.Models.ViewModels;

namespace Pelvevan.Blazor.Components.General.InputForm
{
    public partial class InputFormComponent : PelvevanSolutionComponentBase
    {
        /// <summary>The messages for this input (their StringValue is the input's Id, their Text the message).</summary>
        [Parameter] public List<PelvevanComboBoxModel> ValidationMessages { get; set; }
        /// <summary>The input action the input belongs to.</summary>
        [Parameter] public InputAction InputAction { get; set; }
        /// <summary>The input shown; the user's entry is written to its InputValue.</summary>
        [Parameter] public InputActionParameter InputParameter { get; set; }

        private string PlaceHolder => InputParameter.PlaceHolder?.Result?.ToString() ?? InputParameter.PlaceHolder?.Value;

        // The HTML control for the input's type; the type is matched by name, so every spelling of one kind meets.
        private string Kind => InputParameter.InputType.ToString() switch
        {
            "Switch" or "CheckBox" or "Checkbox" => "checkbox",
            "Integer" or "Decimal" or "Numeric" => "number",
            "Date" or "DateInput" or "DateTime" => "date",
            "Password" => "password",
            "Email" => "email",
            "ColorPicker" => "color",
            "RichText" or "RichTextArea" => "textarea",
            _ => "text"
        };
    }
}
