using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json.Linq;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Blazor.Editor.Components.General.PelvevanVariable;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Models.ViewModels;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions
{
    /// <summary>
    /// The render tree is built by hand with fixed sequence numbers, so a new element needs its own
    /// unused number to keep Blazor's diffing stable.
    /// </summary>
    public class NewInputParameterComponent : PelvevanSolutionComponentBase
    {

        /// <summary>
        /// The object being edited, changed in place by every binding below. BuildRenderTree reads
        /// its members directly, so it must be set before the first render.
        /// </summary>
        [Parameter]
        public InputActionParameter InputActionParameter { get; set; }

        /// <summary>
        /// Supplied by a cascading value named "InputAction". Save appends to its InputParameters,
        /// and Validation looks up variable metadata through GetAllActionVariableMetas.
        /// </summary>
        [CascadingParameter(Name = "InputAction")]
        public InputAction InputAction { get; set; }

        /// <summary>
        /// When false at parameter time, the type is derived from the model and the dropdown starts
        /// locked. TypeSelected sets it to true, so later picks replace the settings. A parent
        /// re-render that supplies this parameter again overwrites that value.
        /// </summary>
        [Parameter]
        public bool IsNewParameter { get; set; }

        /// <summary>
        /// Raised after a successful save and after cancel. It is started with InvokeAsync but
        /// never awaited.
        /// </summary>
        [Parameter]
        public EventCallback OnDialogClose { get; set; }


        /// <summary>
        /// Sorts the many InputActionTypes names into five render groups. In the render tree only
        /// the date group is tested, where it shows the Is Range switch.
        /// </summary>
        private enum selectingInputTypes
        {
            text,
            date,
            numeric,
            file,
            source
        }
        private selectingInputTypes selectType = selectingInputTypes.text;
        /// <summary>
        /// Captured only while the source settings child is rendered. SetCacheSourceBaseSettings
        /// and Validation read the child's custom option list through it.
        /// </summary>
        private InputSourceBaseSettingsComponent inputSourceSetting;
        /// <summary>
        /// When true, the type dropdown is disabled and the button shows a red lock. When false,
        /// the button shows a green unlock.
        /// </summary>
        private bool dropLock = false;
        /// <summary>
        /// Names of the InputActionTypes enum, used as the dropdown's string data source.
        /// </summary>
        private List<string> inputTypes;
        /// <summary>
        /// Stays null until the first Validation, which replaces it with a new list on every run.
        /// </summary>
        private List<string> errors;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The error list appears only after a validation has failed, with one list item per
            // message. Sequence numbers 4 and 5 repeat for each item, which Blazor allows inside a
            // loop.
            if (errors != null && errors.Count > 0)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class");
                builder.OpenElement(2, "ul");
                builder.AddAttribute(3, "style", "color:red;");
                foreach (var error in errors)
                {
                    builder.OpenElement(4, "li");
                    builder.AddContent(5, error);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "new-input-action");

            // Name
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row align-items-center my-4");
            builder.AddMarkupContent(10, "<div class=\"col-2\"><b>Name</b></div>");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col-10");
            builder.OpenComponent<SfTextBox>(13);
            // Value, ValueChanged and ValueExpression together form a manual two-way binding: each
            // change writes Name straight into the model, and the expression names the bound
            // property for the component.
            builder.AddComponentParameter(14, "Value", InputActionParameter.Name);
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => InputActionParameter.Name = value));
            builder.AddComponentParameter(16, "ValueExpression", (Expression<Func<string>>)(() => InputActionParameter.Name));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Class
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "row align-items-center my-4");
            builder.AddMarkupContent(20, "<div class=\"col-2\"><b>Class</b></div>");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "col-10");
            builder.OpenComponent<PelvevanDynamicVariableTextbox>(23);
            // A change to the class text is written straight into InputActionParameter.Class, with
            // no validation of its own.
            builder.AddComponentParameter(24, "Text", InputActionParameter.Class);
            builder.AddComponentParameter(25, "TextChanged", EventCallback.Factory.Create<string>(this, value => InputActionParameter.Class = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Label
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row align-items-center my-4");
            builder.AddMarkupContent(29, "<div class=\"col-2\"><b>Label</b></div>");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col-10");
            builder.OpenElement(32, "table");
            builder.AddAttribute(33, "class", "table table-sm parameter-table");
            builder.OpenComponent<ParameterRowComponent>(34);
            builder.AddComponentParameter(35, "ShowLabel", false);
            builder.AddComponentParameter(36, "IsConstraint", false);
            builder.AddComponentParameter(37, "ValueOnly", true);
            // Receives the Label object itself. OnParametersSet has already replaced a null Label,
            // so the row never gets null.
            builder.AddComponentParameter(38, "Parameter", InputActionParameter.Label);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // PlaceHolder
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "row align-items-center my-4");
            builder.AddMarkupContent(42, "<div class=\"col-2\"><b>PlaceHolder</b></div>");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "col-10");
            builder.OpenElement(45, "table");
            builder.AddAttribute(46, "class", "table table-sm parameter-table");
            builder.OpenComponent<ParameterRowComponent>(47);
            builder.AddComponentParameter(48, "ShowLabel", false);
            builder.AddComponentParameter(49, "IsConstraint", false);
            builder.AddComponentParameter(50, "ValueOnly", true);
            // Uses the same pattern as the label row. Here the row is bound to the PlaceHolder
            // instance, which OnParametersSet also keeps non-null.
            builder.AddComponentParameter(51, "Parameter", InputActionParameter.PlaceHolder);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Input type and flags
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "row align-items-center my-4");
            builder.AddMarkupContent(55, "<div class=\"col-2\"><b>Input Type</b></div>");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "col-4");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "d-flex");
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "style", "width:90%");
            // The value type is InputActionTypes, but the data source is the list of enum names as
            // strings. The select event hands the chosen string to TypeSelected.
            builder.OpenComponent<SfDropDownList<InputActionTypes, string>>(62);
            // The lock flag decides whether the type can be changed. CheckLockDropdown and
            // LockDropClicked both change it.
            builder.AddComponentParameter(63, "Enabled", !dropLock);
            builder.AddComponentParameter(64, "DataSource", (IEnumerable<string>)inputTypes);
            builder.AddComponentParameter(65, "Value", InputActionParameter.InputType);
            builder.AddComponentParameter(66, "ValueChanged", EventCallback.Factory.Create<InputActionTypes>(this, value => InputActionParameter.InputType = value));
            builder.AddComponentParameter(67, "ValueExpression", (Expression<Func<InputActionTypes>>)(() => InputActionParameter.InputType));
            builder.AddAttribute(68, "ChildContent", (RenderFragment)(eventsBuilder =>
            {
                eventsBuilder.OpenComponent<DropDownListEvents<InputActionTypes, string>>(69);
                // Runs TypeSelected with the selected name as ItemData, and CheckTypes then
                // matches that name against its case labels.
                eventsBuilder.AddComponentParameter(70, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, TypeSelected));
                eventsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "style", "width:10%");
            // Both branches call the same toggle handler and differ only in the icon, so the icon
            // always shows the current lock state.
            if (dropLock)
            {
                builder.OpenElement(74, "button");
                builder.AddAttribute(75, "class", "btn btn-sm");
                builder.AddAttribute(76, "type", "button");
                builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LockDropClicked));
                builder.AddMarkupContent(78, "<i class=\"fas fa-lock text-danger\"></i>");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(79, "button");
                builder.AddAttribute(80, "class", "btn btn-sm");
                builder.AddAttribute(81, "type", "button");
                builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LockDropClicked));
                builder.AddMarkupContent(83, "<i class=\"fas fa-unlock text-success\"></i>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "col-6");
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "d-flex justify-content-between align-items-center");

            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "d-flex");
            builder.AddMarkupContent(91, "<div class=\"me-3\">Is Required </div>");
            builder.OpenElement(92, "div");
            builder.OpenComponent<SfSwitch<bool>>(93);
            builder.AddComponentParameter(94, "Checked", InputActionParameter.IsRequired);
            builder.AddComponentParameter(95, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => InputActionParameter.IsRequired = value));
            builder.AddComponentParameter(96, "CheckedExpression", (Expression<Func<bool>>)(() => InputActionParameter.IsRequired));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "class", "d-flex");
            builder.AddMarkupContent(100, "<div class=\"me-3\">Read Only </div>");
            builder.OpenElement(101, "div");
            builder.OpenComponent<SfSwitch<bool>>(102);
            builder.AddComponentParameter(103, "Checked", InputActionParameter.ReadOnly);
            builder.AddComponentParameter(104, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => InputActionParameter.ReadOnly = value));
            builder.AddComponentParameter(105, "CheckedExpression", (Expression<Func<bool>>)(() => InputActionParameter.ReadOnly));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "d-flex");
            // Is Range appears only while the date group is selected. A value set earlier stays in
            // the model after a switch to another type.
            if (selectType == selectingInputTypes.date)
            {
                builder.AddMarkupContent(109, "<div class=\"me-3\">Is Range </div>");
                builder.OpenElement(110, "div");
                builder.AddAttribute(111, "class", "me-3");
                builder.OpenComponent<SfSwitch<bool>>(112);
                builder.AddComponentParameter(113, "Checked", InputActionParameter.IsRange);
                // Uses a plain change handler with no CheckedExpression, so IsRange is written
                // only through IsRangeValueChanged.
                builder.AddComponentParameter(114, "CheckedChanged", EventCallback.Factory.Create<bool>(this, IsRangeValueChanged));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Type specific settings
            builder.OpenComponent<CascadingValue<InputActionParameter>>(116);
            builder.AddComponentParameter(117, "Name", "InputActionParameter");
            builder.AddComponentParameter(118, "Value", InputActionParameter);
            builder.AddComponentParameter(119, "ChildContent", (RenderFragment)(settingsBuilder =>
            {
                // The branch depends on the runtime type of InputSettings, not on InputType. A
                // settings object of any other type renders no settings panel.
                switch (InputActionParameter.InputSettings)
                {
                    case InputTextSettings textSettings:
                        settingsBuilder.OpenComponent<InputTextSettingsComponent>(120);
                        settingsBuilder.AddComponentParameter(121, "InputTextSettings", textSettings);
                        settingsBuilder.CloseComponent();
                        break;
                    case InputNumericSettings numericSettings:
                        settingsBuilder.OpenComponent<InputNumericSettingsComponent>(122);
                        settingsBuilder.AddComponentParameter(123, "InputNumericSettings", numericSettings);
                        settingsBuilder.CloseComponent();
                        break;
                    case FileUploadInputSettings fileSettings:
                        settingsBuilder.OpenComponent<InputFileUploadSettingsComponent>(124);
                        settingsBuilder.AddComponentParameter(125, "FileUploadSettings", fileSettings);
                        settingsBuilder.CloseComponent();
                        break;
                    case DateInputSettings dateSettings:
                        settingsBuilder.OpenComponent<InputDateTimeSettingsComponent>(126);
                        settingsBuilder.AddComponentParameter(127, "DateInputSettings", dateSettings);
                        settingsBuilder.CloseComponent();
                        break;
                    // The source group also gets the unsaved option list, the cached settings and
                    // a LockDropDown callback. The reference capture is what
                    // SetCacheSourceBaseSettings and Validation later rely on.
                    case SourceBaseSettings sourceSettings:
                        settingsBuilder.OpenComponent<InputSourceBaseSettingsComponent>(128);
                        settingsBuilder.AddComponentParameter(129, "SourceBaseSettings", sourceSettings);
                        settingsBuilder.AddComponentParameter(130, "EditedOptionList", OptionCustomList);
                        settingsBuilder.AddComponentParameter(131, "CacheSourceBaseSettings", cacheSourceBaseSettings);
                        settingsBuilder.AddComponentParameter(132, "LockDropDown", EventCallback.Factory.Create(this, CheckLockDropdown));
                        settingsBuilder.AddComponentReferenceCapture(133, component => inputSourceSetting = (InputSourceBaseSettingsComponent)component);
                        settingsBuilder.CloseComponent();
                        break;
                }
            }));
            builder.CloseComponent();

            builder.CloseElement();

            // Buttons
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "d-flex mt-5");
            builder.OpenElement(137, "div");
            builder.AddAttribute(138, "class", "ms-auto");
            builder.OpenElement(139, "button");
            builder.AddAttribute(140, "class", "btn btn-success btn-sm");
            builder.AddAttribute(141, "type", "button");
            // Save can leave the dialog open, because it closes only when Validation passes.
            // Cancel always closes.
            builder.AddAttribute(142, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveInputParameter));
            builder.AddContent(143, "Save");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(145, "div");
            builder.AddAttribute(146, "class", "ms-1");
            builder.OpenElement(147, "button");
            builder.AddAttribute(148, "class", "btn btn-secondary btn-sm");
            builder.AddAttribute(149, "type", "button");
            builder.AddAttribute(150, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelInputParameter));
            builder.AddContent(151, "Cancel");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Null Label and PlaceHolder are replaced with empty PelvevanParameters because the
        /// parameter rows below bind to them directly. For an existing parameter, selectType is
        /// derived from the stored InputType while IsNewParameter is false, which keeps its
        /// settings. The type dropdown then starts locked.
        /// </summary>
        protected override void OnParametersSet()
        {
            
            // With no parameter supplied, all setup is skipped and inputTypes stays null.
            if (InputActionParameter != null)
            {
                 
                InputActionParameter.PlaceHolder ??= new PelvevanParameter();
                InputActionParameter.Label ??= new PelvevanParameter();
                // Rebuilt on every parameter set. A name that matches no case label in CheckTypes
                // falls to the default branch and leaves settings and selectType unchanged.
                inputTypes = Enum.GetNames(typeof(InputActionTypes)).ToList();
                if (!IsNewParameter)
                {
                    // Because IsNewParameter is false here, CheckTypes only sets selectType and
                    // keeps the stored settings and value.
                    CheckTypes(InputActionParameter.InputType.ToString());
                    dropLock = true;
                }

                // A parameter without settings gets text settings, so the settings switch always
                // has something to render. InputType is left as it was.
                if (InputActionParameter.InputSettings == null)
                {
                    InputActionParameter.InputSettings = new InputTextSettings();
                }
                // Null InputValue and StringValue become empty strings before any input binds to
                // them.
                InputActionParameter.InputValue ??= "";
                InputActionParameter.StringValue ??= "";
                
                   

            }
        }

        /// <summary>
        /// Called by the source settings child through LockDropDown. It can lock the dropdown but
        /// never unlocks it, and then takes a fresh snapshot of the source settings.
        /// </summary>
        private void CheckLockDropdown()
        {
            if (!dropLock)
            {
                dropLock = true;
            }
            SetCacheSourceBaseSettings();
        }

        /// <summary>
        /// Toggles the lock in either direction and snapshots the source settings, so the current
        /// option list is kept before any type change that unlocking allows.
        /// </summary>
        private void LockDropClicked()
        {
            
            dropLock = !dropLock;
            SetCacheSourceBaseSettings();
            
           
        }
        /// <summary>
        /// Options edited in the source settings child but not yet saved. They are passed back as
        /// EditedOptionList on re-render, cleared after a successful validation and kept after a
        /// failed one.
        /// </summary>
        private List<PelvevanComboBoxModel> OptionCustomList;
        /// <summary>
        /// The last seen SourceBaseSettings, kept across type changes and cleared by both Save and
        /// Cancel.
        /// </summary>
        private SourceBaseSettings cacheSourceBaseSettings;
        /// <summary>
        /// Does nothing unless the current settings are source-based. It waits on the child's
        /// GetCustomList, so inputSourceSetting must already have been captured by a render of the
        /// source settings child.
        /// </summary>
        private void SetCacheSourceBaseSettings()
        {
            if (InputActionParameter.InputSettings is SourceBaseSettings sourceSettings)
            {
                var customList = inputSourceSetting.GetCustomList().Result;
                // The custom list is cached only when no target variable is chosen. For example,
                // an empty TargetVariable with two options stores both options, while a filled
                // TargetVariable leaves OptionCustomList as it was.
                if (string.IsNullOrEmpty(sourceSettings.TargetVariable) && customList != null && customList.Count > 0)
                {

                    OptionCustomList = customList;
                }
                // Stores the same instance as the model, so later edits made by the child also
                // show in the cache.
                this.cacheSourceBaseSettings = sourceSettings;
            }
        }

        /// <summary>
        /// Marks the parameter as new so that any type the user picks replaces the settings, even
        /// when an existing parameter is being edited.
        /// </summary>
        private void TypeSelected(SelectEventArgs<string> args)
        {
             IsNewParameter = true;
            CheckTypes(args.ItemData);
        }

        /// <summary>
        /// For example, editing a stored Decimal parameter first gives the numeric group without
        /// touching its settings. If the user then picks Date, IsNewParameter is true, so new
        /// DateInputSettings are set, InputValue becomes the current time and the Is Range switch
        /// appears.
        /// </summary>
        private void CheckTypes(string type)
        {
            switch (type)
            {
                case "Text":
                case "MaskedText":
                case "Icon":
                case "Password":
                case "RichText":
                case "CheckBox":
                case "Label":
                case "Email":
                case "ColorPicker":
                case "ColorText":
                case "IconText":
                case "Switch":

                    // Every type in the text group gets fresh text settings and an empty string
                    // value.
                    if (IsNewParameter)
                    {
                        InputActionParameter.InputSettings = new InputTextSettings();
                        InputActionParameter.InputValue = "";
                    }
                    selectType = selectingInputTypes.text;
                    break;
                case "Decimal":
                case "Integer":

                    // Unlike the other groups, the numeric group replaces the settings but leaves
                    // InputValue as it was.
                    if (IsNewParameter)
                    {
                        InputActionParameter.InputSettings = new InputNumericSettings();
                    }
                    selectType = selectingInputTypes.numeric;
                    break;
                // Source-based types first take a snapshot through SetCacheSourceBaseSettings. A
                // fresh SourceBaseSettings is created only when no cached settings exist, so
                // switching between RadioButton, Combobox, Dropdown and Tags keeps the source
                // settings, and coming back from another type restores the cached ones.
                case "RadioButton":
                case "ComboBox":
                case "DropDown":
                case "Tags":
                    if (IsNewParameter)
                    {
                        // The snapshot only caches when the current settings are source-based, so
                        // it has to run before the assignment below overwrites them.
                        SetCacheSourceBaseSettings();
                        InputActionParameter.InputSettings = cacheSourceBaseSettings ?? new SourceBaseSettings();
                        
                        InputActionParameter.InputValue = "";
                    }
                    selectType = selectingInputTypes.source;
                    break;
                case "FileUpload":
                    if (IsNewParameter)
                    {
                        InputActionParameter.InputSettings = new FileUploadInputSettings();
                        InputActionParameter.InputValue = "";
                    }
                    selectType = selectingInputTypes.file;
                    break;
                case "Date":
                    if (IsNewParameter)
                    {
                        InputActionParameter.InputSettings = new DateInputSettings();
                        // The date group stores a local DateTime object in InputValue rather than
                        // a string.
                        InputActionParameter.InputValue = DateTime.Now;
                    }
                    selectType = selectingInputTypes.date;
                    break;
                // An unknown name changes nothing, but the re-render below still runs.
                default:
                    break;
            }
            // Forces a re-render so the settings switch and the Is Range switch follow the new
            // group.
            StateHasChanged();
        }

        private void IsRangeValueChanged(bool check)
        {
            InputActionParameter.IsRange = check;
        }

        /// <summary>
        /// Returns true only when every check passes. All failures are collected in errors instead
        /// of stopping at the first, and the next render shows them.
        /// </summary>
        private bool Validation()
        {
            bool valid = true;
            errors = new List<string>();
            if (string.IsNullOrEmpty(InputActionParameter.Name))
            {
                errors.Add("Name field is empty");
                valid = false;
            }

            // Only source-based settings get checks beyond the name.
            if (InputActionParameter.InputSettings is SourceBaseSettings cbc)
            {
                var customList = inputSourceSetting.GetCustomList().Result;
                if (customList != null && customList.Count > 0)
                {

                    // An empty StringValue is reported as an empty Id, and an empty Text as an
                    // empty Value.
                    if (customList.Any(cl => string.IsNullOrEmpty(cl.StringValue)))
                    {
                        errors.Add("One or more Id field is empty");
                        valid = false;
                    }

                    if (customList.Any(cl => string.IsNullOrEmpty(cl.Text)))
                    {
                        errors.Add("One or more Value field is empty");
                        valid = false;
                    }

                    // Duplicates are found by grouping. For example, options (a, Red) and (a,
                    // Blue) give one duplicated Id error, so OptionsList is not rebuilt and the
                    // list is kept for the child to show again.
                    if (customList.GroupBy(c => c.StringValue).Any(g => g.Count() > 1))
                    {
                        errors.Add("There is duplicated Id ");
                        valid = false;
                    }

                    if (customList.GroupBy(c => c.Text).Any(g => g.Count() > 1))
                    {
                        errors.Add("There is duplicated Value ");
                        valid = false;
                    }

                    // The valid flag here includes the name check, so an empty Name also stops
                    // OptionsList from being rebuilt.
                    if (valid)
                    {
                        // OptionsList is replaced entirely rather than merged. The duplicate Id
                        // check above ensures each key is added only once.
                        cbc.OptionsList = new Dictionary<string, string>();
                        foreach (var cl in customList)
                        {
                            cbc.OptionsList.Add(cl.StringValue, cl.Text);
                        }
                        this.OptionCustomList = null;
                    }
                    else
                    {
                        this.OptionCustomList = customList;
                    }
                }
                else if (cbc.SourceType == InputSourceType.IncomingVariable)
                {
                    if (string.IsNullOrEmpty(cbc.TargetVariable))
                    {
                        errors.Add("Source not selected");
                        valid = false;
                    }

                    // The lookup runs even when TargetVariable is empty. If no meta matches, the
                    // result is null and the data table checks are skipped.
                    var selectedActionVariableMeta = InputAction.GetAllActionVariableMetas().FirstOrDefault(av => av.ID == cbc.TargetVariable);
                    // A DataTable variable needs both an id column and a text column.
                    if (selectedActionVariableMeta != null && selectedActionVariableMeta.Type == ActionVariableTypes.DataTable)
                    {
                        if (string.IsNullOrEmpty(cbc.DataTableIdColumn))
                        {
                            errors.Add("Data table Id field is empty");
                            valid = false;
                        }
                        if (string.IsNullOrEmpty(cbc.DataTableTextColumn))
                        {
                            errors.Add("Data table Value field is empty");
                            valid = false;
                        }
                    }
                }

            }
            return valid;
        }

        private void SaveInputParameter()
        {
            if (Validation())
            {
                // Membership is judged by Id, so an existing parameter already in the list is not
                // added twice. A new parameter whose Id is already present is not added either.
                if (!InputAction.InputParameters.Any(i=>i.Id==InputActionParameter.Id))
                {
                    InputAction.InputParameters.Add(InputActionParameter);
                }
                // Clears the cache so that a later dialog does not start from these source
                // settings.
                this.cacheSourceBaseSettings = null;
                    
                OnDialogClose.InvokeAsync();
            }
        }

        private void CancelInputParameter()
        {
            // Clears only the cache and closes. Edits already written into the model by the
            // bindings stay.
            this.cacheSourceBaseSettings = null;
            OnDialogClose.InvokeAsync();
        }
    }

}
