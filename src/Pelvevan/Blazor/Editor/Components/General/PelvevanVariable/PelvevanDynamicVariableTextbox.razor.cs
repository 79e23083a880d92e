using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Enums;

namespace Pelvevan.Blazor.Editor.Components.General.PelvevanVariable
{
    public partial class PelvevanDynamicVariableTextbox : PelvevanSolutionComponentBase
    {
        /// <summary>The text; it may hold variable references such as $$Parameter:x$$.</summary>
        [Parameter] public string Text { get; set; }
        [Parameter] public EventCallback<string> TextChanged { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string PlaceHolder { get; set; }
        /// <summary>The variables the text may reference, offered for insertion.</summary>
        [CascadingParameter(Name = "SuggestionVariables")] public List<MonacoSuggestionModel> SuggestionVariables { get; set; }
        /// <summary>The kind of content: Json, Xml and key-value texts get a multi-line box.</summary>
        [CascadingParameter(Name = "DynamicVariableType")] public DynamicVariableTypes? DynamicVariableType { get; set; }

        private bool IsMultiLine => DynamicVariableType is DynamicVariableTypes.Json or DynamicVariableTypes.Xml or DynamicVariableTypes.TextKeyValue;

        private Task OnTextChange(ChangeEventArgs args)
        {
            Text = args.Value?.ToString();
            return TextChanged.InvokeAsync(Text);
        }

        private Task InsertVariable(ChangeEventArgs args)
        {
            if (!int.TryParse(args.Value?.ToString(), out int index))
            {
                return Task.CompletedTask;
            }
            Text = (Text ?? "") + SuggestionVariables[index].InsertText;
            return TextChanged.InvokeAsync(Text);
        }
    }
}
