/*
 * Supplies the values and callbacks that the input preview form binds to for each parameter of an
 * InputAction. Settings objects are turned into option lists, date and numeric bounds and rich
 * text toolbar items. Change handlers parse or pick the user's entry and write it back onto the
 * InputActionParameter, mostly as StringValue or IntValue. The custom option list is kept in a
 * field that each call to GetCustomSources rebuilds.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.BusinessControllers;
using Pelvevan.BusinessEntities;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.RichTextEditor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Pelvevan.Models.Actions;
using Pelvevan.Models;
using System.Xml.XPath;
using Pelvevan.Services;
using RTE = Syncfusion.Blazor.RichTextEditor;

namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions
{
    public partial class InputPreviewComponent : PelvevanSolutionComponentBase
    {
        #region Event-Methods
        #endregion

        #region Properties
        [Parameter]
        public InputAction InputAction { get; set; }
        /// <summary>
        /// Holds the list most recently built by GetCustomSources; each call replaces it and
        /// returns that same instance.
        /// </summary>
        private List<CustomSourceBase> customSourceBase;

        [Inject]
        private IActionService actionService { get; set; }
        #endregion

        #region classes
        /// <summary>
        /// Id/Value pair for dropdown and combo box options; the change handlers store the Id on
        /// the parameter.
        /// </summary>
        private class CustomSourceBase
        {
            public string Id { get; set; }
            public string Value { get; set; }
        }

        #endregion
        #region Overrides
        #endregion

        #region Methods
        private List<CustomSourceBase> GetCustomSources(SourceBaseSettings sourceSetting, InputActionParameter parameter = null)
        {
            customSourceBase = new List<CustomSourceBase>();
            // Only a Custom source with a non-null OptionsList uses the stored key/value pairs, in
            // dictionary order; any other case gets three fixed entries with Ids "1" to "3".
            if (sourceSetting.SourceType == InputSourceType.Custom && sourceSetting.OptionsList != null)
            {

                foreach (var item in sourceSetting.OptionsList)
                {
                    customSourceBase.Add(new CustomSourceBase()
                    {
                        Id = item.Key,
                        Value = item.Value,
                    });
                }
            }
            else
            {
                customSourceBase.Add(new CustomSourceBase()
                {
                    Id = "1",
                    Value = "First",
                });
                customSourceBase.Add(new CustomSourceBase()
                {
                    Id = "2",
                    Value = "Second",
                });
                customSourceBase.Add(new CustomSourceBase()
                {
                    Id = "3",
                    Value = "Third",
                });
            }

            return this.customSourceBase;
        }

        private DateTime GetMin(DateInputSettings dateInputSettings)
        {
            // A missing bound falls back to the DateTime extremes, so the picker is then
            // unrestricted on that side.
            return dateInputSettings.Min?.DateTimeValue ?? DateTime.MinValue;
        }

        private DateTime GetMax(DateInputSettings dateInputSettings)
        {
            return dateInputSettings.Max?.DateTimeValue ?? DateTime.MaxValue;
        }

        private void TextFormatValueChanged(string value, InputActionParameter parameter)
        {
            // A null value is ignored, so the last stored text is kept rather than cleared.
            if (value != null)
            {
                parameter.StringValue = value;
            }
        }

        private List<RTE.ToolbarItemModel> GetToolbarItems(InputActionParameter parameter)
        {
            var rtToolbar = (parameter.InputSettings as InputTextSettings).RichtextEditorToolbar;
            var result = new List<RTE.ToolbarItemModel>();
            // A null or empty list gives an empty result.
            if (rtToolbar != null && rtToolbar.Count > 0)
            {
                // Walking the enum rather than the stored names puts tools in enum declaration
                // order. It also means a name listed twice adds its tool once, and a name that
                // matches no command, compared case-sensitively, is dropped.
                var allTools = (RTE.ToolbarCommand[])Enum.GetValues(typeof(RTE.ToolbarCommand));

                foreach (var tool in allTools)
                {
                    try
                    {
                        if (rtToolbar.Any(x => x == tool.ToString()))
                        {
                            result.Add(new RTE.ToolbarItemModel()
                            {
                                Command = tool,
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                }
            }
            return result;
        }

        private async Task FileUploaderChanged(UploadChangeEventArgs args, InputActionParameter parameter)
        {
            List<Byte[]> arrays = new List<Byte[]>();
            try
            {
                foreach (var file in args.Files)
                {
                    using MemoryStream ms = new MemoryStream();
                    // Each selected file is copied whole into memory, with 512000 passed as the
                    // per-file read limit; any failure in the loop is written to the console and
                    // not rethrown.
                    await file.File.OpenReadStream(512000).CopyToAsync(ms);

                    arrays.Add(ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private int IntInputValue(InputActionParameter parameter)
        {
            // The value is parsed from its string form, and IntValue is set on both paths. For
            // example "42" gives 42, while "4.5" or "abc" gives 0.
            if (int.TryParse(parameter.InputValue.ToString(), out int result))
            {
                parameter.IntValue = result;
            }
            else
            {
                result = 0;
                parameter.IntValue = result;
            }
            return result;
        }

        private double decimalValue = 0;

        private double DoubleInputValue(InputActionParameter parameter)
        {
            // Unlike IntInputValue, the parsed number goes to decimalValue, not to the parameter.
            // For example "3.5" gives 3.5 and unparsable text gives 0.
            if (double.TryParse(parameter.InputValue.ToString(), out double result))
            {
                this.decimalValue = result;
            }
            else
            {
                result = 0;
                this.decimalValue = result;
            }
            return result;
        }

        private void DropdownValueChanged(SelectEventArgs<CustomSourceBase> args, InputActionParameter parameter)
        {
            // The selected option's Id, not its display Value, becomes the stored value.
            parameter.StringValue = args.ItemData.Id;
        }
        private void ComboBoxValueChanged(SelectEventArgs<CustomSourceBase> args, InputActionParameter parameter)
        {
            parameter.StringValue = args.ItemData.Id;
        }

        private string[] TagItems(InputActionParameter parameter)
        {
            // Anything other than a string array yields an empty array, so the tag control is
            // never handed null.
            if (parameter.InputValue as string[] != null)
            {
                return parameter.InputValue as string[];
            }
            else
            {
                return new string[] { };
            }
        }

        private string RadioButtonMultipleCheck(string check, InputActionParameter parameter)
        {
            // Returns the option text itself when it is among the selected values and ""
            // otherwise. For example, with the list ["A","C"], a check of "C" returns "C" and "B"
            // returns "".
            var list = parameter.InputValue as List<string>;
            if (list != null)
            {
                var item = list.FirstOrDefault(x => x == check);
                if (item != null)
                    return check;

            }
            return "";
        }

        private ActionVariableMeta GetTargetVariableMeta(SourceBaseSettings sourceSettings)
        {
            // Matches the action's variable metadata by ID against the source's TargetVariable and
            // returns null when nothing matches.
            var actionVariableMeta = InputAction.GetAllActionVariableMetas().FirstOrDefault(av => av.ID == sourceSettings.TargetVariable);
            return actionVariableMeta;
        }

        private int IntegerMaxLength(InputNumericSettings inputSettings)
        {
            // A stored maximum of 0, or none (a cleared box), counts as "no limit", so the box is capped at int.MaxValue
            // instead. A real upper bound of 0 therefore cannot be expressed.
            return inputSettings.Max.IntValue.GetValueOrDefault() == 0 ? int.MaxValue : inputSettings.Max.IntValue.Value;
        }

        private int IntegerMinLength(InputNumericSettings inputSettings)
        {
            // Mirrors IntegerMaxLength on the lower side. A Min of null or 0 gives int.MinValue,
            // and a Min of -5 stays -5.
            return inputSettings.Min.IntValue.GetValueOrDefault() == 0 ? int.MinValue : inputSettings.Min.IntValue.Value;
        }

        private bool showPass = false;


        private double DecimalMaxLength(InputNumericSettings inputSettings)
        {
            // The double variants use the same zero-means-unbounded rule, but the fallback is
            // int.MaxValue widened to double, not double.MaxValue. For example a Max of 0 gives
            // 2147483647.0 and a Max of 12.5 stays 12.5.
            return inputSettings.Max.DoubleValue.GetValueOrDefault() == 0 ? int.MaxValue : inputSettings.Max.DoubleValue.Value;
        }

        private double DecimalMinLength(InputNumericSettings inputSettings)
        {
            return inputSettings.Min.DoubleValue.GetValueOrDefault() == 0 ? int.MinValue : inputSettings.Min.DoubleValue.Value;
        }
        #endregion

    }
}
