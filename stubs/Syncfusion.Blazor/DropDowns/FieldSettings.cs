// Stand-in for Syncfusion's DropDownListFieldSettings, ComboBoxFieldSettings and
// MultiSelectFieldSettings: the names of the item properties that give an item's text and value;
// they register with the enclosing dropdown and render nothing.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns
{
    public abstract class FieldSettingsBase : ComponentBase, IDisposable
    {
        [CascadingParameter] internal IFieldSettingsHost Host { get; set; }

        [Parameter] public string Text { get; set; }
        [Parameter] public string Value { get; set; }

        private string shownText, shownValue;
        private bool registered;

        protected override void OnParametersSet()
        {
            if (Host == null) return;
            if (!registered || shownText != Text || shownValue != Value)
            {
                registered = true;
                shownText = Text;
                shownValue = Value;
                Host.SetFields(this);
            }
        }

        public void Dispose()
        {
            if (registered) Host?.SetFields(null);
        }
    }

    public class DropDownListFieldSettings : FieldSettingsBase { }

    public class ComboBoxFieldSettings : FieldSettingsBase { }

    public class MultiSelectFieldSettings : FieldSettingsBase { }
}
