namespace Pelvevan.Models.Actions;

/// <summary>
/// The kind of control an input parameter of an InputAction shows.
/// </summary>
public enum InputActionTypes
{
    Text,
    Email,
    Password,
    MaskedText,
    RichText,
    Label,
    CheckBox,
    Switch,
    Icon,
    IconText,
    ColorPicker,
    ColorText,
    DropDown,
    ComboBox,
    Tags,
    RadioButton,
    Integer,
    Decimal,
    FileUpload,
    Date,
    DateInput,
    MultipleChoices,
    ListBox,
    CheckBoxList
}
