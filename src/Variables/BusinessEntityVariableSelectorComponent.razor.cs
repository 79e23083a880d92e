/*
 * Lets a user build a dotted variable path, such as Order.Properties.Total.Value, through a chain
 * of dropdowns, and turns an incoming path back into those dropdown selections. BeginParse splits
 * the bound Value on dots and fills the selection fields. BuildRenderTree shows each further
 * dropdown only when the earlier choices make it relevant. Each selection handler updates the
 * fields and calls GetResultString, which rebuilds the path into _value, works out its variable
 * type and reports both through TypeChanged and ValueChanged. The selection fields, Property and
 * valueType are shared by all of these, so a path has to be parsed before rendering for the
 * dropdowns to show it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using Pelvevan.Blazor.Editor.Components.Solution.BusinessEntityComp;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.ViewModels;
using Pelvevan.Services.EditorServices;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.DropDowns;
using System;
using Pelvevan.Models;
using Syncfusion.Blazor.Inputs;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.Actions.Variables
{
    public class BusinessEntityVariableSelectorComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Used by BeginParse to fetch the BusinessEntityEditModel named by the first path segment.
        /// </summary>
        [Inject]
        private IBusinessEntityEditService bseService { get; set; }
        /// <summary>
        /// Each field holds the current choice of one dropdown, and empty means nothing is chosen.
        /// For example, businessEntityValue holds Properties, attributeValue holds Name:Order,
        /// propertyName holds Total and propertyValue holds Value or Property:Total.
        /// </summary>
        string businessEntityName = "";
        string  propertyName = "";
        string businessEntityValue = "";
        string attributeValue = "";
        string propertyValue = "";
        string fileExtension = "";
        /// <summary>
        /// Offered in the extension dropdown when GetPropertyDataExtensions finds no allowed
        /// extensions set for the chosen field.
        /// </summary>
        List<string> defaultFileExtensions = new List<string>() { "jpeg","jpg","png","svg","gif","iso","csv","xls","xlsx","pdf","doc","docx","txt","xml" };

        /// <summary>
        /// GetResultString writes this backing field directly, so a path built here does not pass
        /// through the setter and is not parsed again there.
        /// </summary>
        string _value;
        [Parameter]
        public string Value
        {
            get { return _value; }
            set
            {
                // A null or empty value leaves _value and the selections as they are. A value
                // equal to the current one skips parsing.
                if (!String.IsNullOrEmpty(value))
                {
                    if (_value != value)
                    {
                        _value = value;
                        // Parsing here puts the dropdown selections in step with a path the parent
                        // passes in.
                        BeginParse();
                    }
                }
            }
        }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public BusinessEntityEditModel BusinessEntity { get; set; }

        /// <summary>
        /// Receives the type that GetResultString works out for the built path.
        /// </summary>
        [Parameter]
        public Action<ActionVariableTypes?> TypeChanged { get; set; }

        /// <summary>
        /// Receives the extension picked in the last dropdown. The path itself does not change.
        /// </summary>
        [Parameter]
        public Action<string> FileExtensionChanged { get; set; }

        [Parameter]
        public bool ShowBusinessEntitySelector { get; set; }

        /// <summary>
        /// When this path already reaches into Properties, Attributes or PrimaryKey,
        /// CheckDropDownEnable disables the upper dropdowns.
        /// </summary>
        [Parameter]
        public string IncomingVariablePath { get; set; }

        /// <summary>
        /// Type of the current path. GetResultString sets it, and BeginParse sets it for byte-array
        /// fields; it decides whether the extension dropdown appears.
        /// </summary>
        ActionVariableTypes? valueType;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers passed to the builder are fixed per call site so that Blazor's
            // diff can match frames between renders. They must stay unique and constant when
            // branches are added.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "inline-dropdown-items");

            if (ShowBusinessEntitySelector)
            {
                builder.OpenComponent<BusinessEntityDropDownComponent>(2);
                // Picking a record type replaces BusinessEntity and clears the earlier selections;
                // the dropdowns below then list that type's entries.
                builder.AddComponentParameter(3, "OnEditModelSelect", EventCallback.Factory.Create<BusinessEntityEditModel>(this, bse => OnSelectBusinessEntity(bse)));
                builder.AddComponentParameter(4, "CssString", "inline-css");
                // Shows the selected record type's name, which OnParametersSet and
                // OnSelectBusinessEntity keep current.
                builder.AddComponentParameter(5, "Value", businessEntityName);
                builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => businessEntityName = newValue));
                builder.CloseComponent();
            }

            // Every dropdown after the record-type picker lists data from the selected record
            // type, so none of them render without one.
            if (BusinessEntity != null)
            {
                builder.OpenComponent<SfDropDownList<string, string>>(7);
                builder.AddComponentParameter(8, "DataSource", (IEnumerable<string>)FirstDropDownList());
                builder.AddComponentParameter(9, "CssClass", "inline-css");
                builder.AddComponentParameter(10, "Enabled", CheckDropDownEnable());
                builder.AddComponentParameter(11, "Value", businessEntityValue);
                builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => businessEntityValue = newValue));
                builder.AddComponentParameter(13, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => businessEntityValue));
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(eventsBuilder =>
                {
                    eventsBuilder.OpenComponent<DropDownListEvents<string, string>>(15);
                    eventsBuilder.AddComponentParameter(16, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, FirstDropdownSelect));
                    eventsBuilder.CloseComponent();
                }));
                builder.CloseComponent();

                // The attribute list appears only for the Attributes entry. The field picker and
                // the lists below it appear only for other branches that allow fields.
                if (IsAttributeVisible())
                {
                    builder.AddMarkupContent(17, "<div>:</div>\n            ");
                    builder.OpenComponent<SfDropDownList<string, string>>(18);
                    builder.AddComponentParameter(19, "DataSource", (IEnumerable<string>)SecondDropDownList());
                    builder.AddComponentParameter(20, "Enabled", CheckDropDownEnable());
                    builder.AddComponentParameter(21, "CssClass", "inline-css");
                    builder.AddComponentParameter(22, "Value", attributeValue);
                    builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => attributeValue = newValue));
                    builder.AddComponentParameter(24, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => attributeValue));
                    builder.AddAttribute(25, "ChildContent", (RenderFragment)(eventsBuilder =>
                    {
                        eventsBuilder.OpenComponent<DropDownListEvents<string, string>>(26);
                        eventsBuilder.AddComponentParameter(27, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, SecondDropdownSelect));
                        eventsBuilder.CloseComponent();
                    }));
                    builder.CloseComponent();
                }

                if (IsPropertySelectorVisible())
                {
                    builder.AddMarkupContent(28, "<div>:</div>\n            ");
                    builder.OpenComponent<BusinessEntityPropertyDropDown>(29);
                    builder.AddComponentParameter(30, "Enabled", CheckDropDownEnable());
                    builder.AddComponentParameter(31, "BusinessEntity", BusinessEntity);
                    builder.AddComponentParameter(32, "CssClass", "inline-css");
                    builder.AddComponentParameter(33, "ValueHasChanged", EventCallback.Factory.Create<PelvevanComboBoxModel>(this, PropertyHasSelected));
                    builder.AddComponentParameter(34, "Value", propertyName);
                    builder.AddComponentParameter(35, "ValueChanged", new Action<string>(newValue => propertyName = newValue));
                    builder.CloseComponent();

                    // The detail list reads Property, which PropertyHasSelected or BeginParse sets
                    // together with propertyName.
                    if (!String.IsNullOrEmpty(propertyName))
                    {
                        builder.AddMarkupContent(36, "<div>\n                    :\n                </div>");
                        builder.OpenComponent<SfDropDownList<string, string>>(37);
                        builder.AddComponentParameter(38, "DataSource", (IEnumerable<string>)ThirdDropDownList());
                        builder.AddComponentParameter(39, "CssClass", "inline-css");
                        builder.AddComponentParameter(40, "Enabled", CheckPropertyValueDropdownEnable());
                        builder.AddComponentParameter(41, "Value", propertyValue);
                        builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => propertyValue = newValue));
                        builder.AddComponentParameter(43, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => propertyValue));
                        builder.AddAttribute(44, "ChildContent", (RenderFragment)(contentBuilder =>
                        {
                            contentBuilder.OpenComponent<DropDownListEvents<string, string>>(45);
                            contentBuilder.AddComponentParameter(46, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, ThirdDropdownSelect));
                            contentBuilder.CloseComponent();
                            contentBuilder.AddMarkupContent(47, "\n                    ");
                            contentBuilder.OpenComponent<DropDownListTemplates<string>>(48);
                            contentBuilder.AddAttribute(49, "ItemTemplate", (RenderFragment<string>)(item => itemBuilder =>
                            {
                                // The Value entry also shows the field's mapped type; a date
                                // field, for example, appears as Value (DateTime).
                                if (item == "Value")
                                {
                                    itemBuilder.OpenElement(50, "span");
                                    itemBuilder.AddContent(51, item);
                                    itemBuilder.AddContent(52, " (");
                                    itemBuilder.AddContent(53, getPropertyValueType(Property.BaseEntityPropertyName));
                                    itemBuilder.AddContent(54, ")");
                                    itemBuilder.CloseElement();
                                }
                                else
                                {
                                    itemBuilder.OpenElement(55, "span");
                                    itemBuilder.AddContent(56, item);
                                    itemBuilder.CloseElement();
                                }
                            }));
                            contentBuilder.CloseComponent();
                        }));
                        builder.CloseComponent();

                        // valueType becomes ByteArray when the chosen field's data type is
                        // oledbimage and the detail is Value, or when a four-segment path with
                        // such a field is parsed.
                        if (valueType == ActionVariableTypes.ByteArray)
                        {
                            builder.AddMarkupContent(57, "<div>\n                        :\n                    </div>\n                    ");
                            builder.OpenComponent<SfDropDownList<string, string>>(58);
                            builder.AddComponentParameter(59, "DataSource", (IEnumerable<string>)GetPropertyDataExtensions());
                            builder.AddComponentParameter(60, "CssClass", "inline-css");
                            builder.AddComponentParameter(61, "Value", fileExtension);
                            builder.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => fileExtension = newValue));
                            builder.AddComponentParameter(63, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => fileExtension));
                            builder.AddAttribute(64, "ChildContent", (RenderFragment)(eventsBuilder =>
                            {
                                eventsBuilder.OpenComponent<DropDownListEvents<string, string>>(65);
                                eventsBuilder.AddComponentParameter(66, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, OnFileExtensionselected));
                                eventsBuilder.CloseComponent();
                            }));
                            builder.CloseComponent();
                        }
                    }
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Runs on every parameter update and re-reads the selections from _value. It then copies
        /// the record type's name into the picker.
        /// </summary>
        protected override void OnParametersSet()
        {
            BeginParse();
            if (BusinessEntity != null)
            {
                businessEntityName = BusinessEntity.Name;
            }
        }

        bool IsAttributeVisible()
        {
            return businessEntityValue == "Attributes";
        }

        /// <summary>
        /// Of the four first-list entries, only Properties passes. An empty choice, Attributes, the
        /// BusinessEntity: entry and PrimaryKey all hide the field picker.
        /// </summary>
        bool IsPropertySelectorVisible()
        {
            return !String.IsNullOrEmpty(businessEntityValue) && businessEntityValue != "Attributes" && !businessEntityValue.Contains("BusinessEntity:") && !businessEntityValue.Contains("PrimaryKey");
        }

        void OnSelectBusinessEntity(BusinessEntityEditModel businessEntity)
        {
            // The dropdown reports its preset entity on load; that keeps the parsed path.
            if (businessEntity != null && businessEntity.Name == BusinessEntity?.Name)
            {
                return;
            }
            // Clearing Property and the lower selections before GetResultString makes the reported
            // path just the new record type's name, with type PathSelector.
            BusinessEntity = businessEntity;
            if (businessEntity != null)
            {
                businessEntityName = businessEntity.Name;
            }
            businessEntityValue = "";
            attributeValue = "";
            propertyName = "";
            propertyValue = "";
            Property = null;
            GetResultString();
        }

        Property Property;

        /// <summary>
        /// Holds whichever list was built last; each builder replaces it on every render.
        /// </summary>
        List<string> DataList;
        List<string> FirstDropDownList()
        {
            // The first entry carries the record type's name for display. GetResultString skips
            // it, so choosing it yields just the name, e.g. Order.
            DataList = new List<string>() {
                "BusinessEntity:"+businessEntityName,
                "Attributes",
                "Properties",
                "PrimaryKey",
            };
            return DataList;
        }
        List<string> SecondDropDownList()
        {
            // Both entries carry the current value after the colon. GetResultString keeps only the
            // key, turning Name:Order into a .Name segment.
            DataList = new List<string>() {
                "UiName:"+BusinessEntity.UiName,
                "Name:"+BusinessEntity.Name
            };
            return DataList;
        }
        List<string> ThirdDropDownList()
        {
            // The Property: entry stands for the field itself and adds no segment. Each other
            // entry is appended as the last path segment.
            DataList = new List<string>() {
                "Property:"+Property.BaseEntityPropertyName,
                "Name",
                "Label",
                "HeaderText",
                "PropertyIcon",
                "ValueToString",
                "Value",
                "NavigationUrl"
            };
            return DataList;
        }

        /// <summary>
        /// Used for the first list, the attribute list and the field picker. Any incoming path
        /// containing .Properties, .Attributes or .PrimaryKey disables all three, e.g.
        /// Order.Properties.Total.
        /// </summary>
        bool CheckDropDownEnable()
        {
            if (!String.IsNullOrEmpty(IncomingVariablePath))
            {
                
                if (IncomingVariablePath.Contains(".Properties"))
                {
                    return false;
                }
                if (IncomingVariablePath.Contains(".Attributes"))
                {
                    return false;
                }
                if (IncomingVariablePath.Contains(".PrimaryKey"))
                {
                    return false;
                }
                
            }
            return true;
        }

        /// <summary>
        /// Splits on Properties. and checks what follows. Order.Properties.Total gives [Order.,
        /// Total]; Total has no dot, so the detail list stays enabled. Order.Properties.Total.Value
        /// leaves Total.Value, which disables it.
        /// </summary>
        bool CheckPropertyValueDropdownEnable()
        {
            if (!String.IsNullOrEmpty(IncomingVariablePath))
            {
                var trimed = IncomingVariablePath.Split("Properties.");
                return trimed.Length < 2 || !trimed[1].Contains(".");
            }
            return true;
        }

        /// <summary>
        /// BeginParse sets this flag. SecondDropdownSelect reads it to keep the parsed field
        /// selections once and then clears it.
        /// </summary>
        bool inParseMode = false;
        void FirstDropdownSelect(SelectEventArgs<string> args)
        {
            // Choosing a new branch drops every choice below it, so a stale attribute or field
            // cannot carry into the new path.
            businessEntityValue = args.ItemData;
            attributeValue = "";
            propertyName = "";
            propertyValue = "";
            GetResultString();
        }

        void SecondDropdownSelect(SelectEventArgs<string> args)
        {
            attributeValue = args.ItemData;
            // Outside parse mode, a new attribute clears the field selections. The flag is reset
            // either way, so only the first attribute select after parsing keeps them.
            if (!inParseMode)
            {
                propertyName = "";
                propertyValue = "";
            }
            inParseMode = false;
            GetResultString();
        }

        void ThirdDropdownSelect(SelectEventArgs<string> args)
        {
            propertyValue = args.ItemData;
            GetResultString();
        }

        void PropertyHasSelected(PelvevanComboBoxModel comboModel)
        {
            // Defaults the detail to the Property: entry, so the path ends at the field name, e.g.
            // Order.Properties.Total with type BusinessEntityProperty.
            propertyName = comboModel.Text;
            Property = BusinessEntity.GetBaseProperty(propertyName);
            propertyValue = "Property:" + Property.BaseEntityPropertyName;
            GetResultString();
        }

        /// <summary>
        /// Builds the path in field order, and each later step overrides valueType. Order,
        /// Attributes and Name:Order give Order.Attributes.Name as String. Order, Properties, Total
        /// and Value give Order.Properties.Total.Value with Total's mapped type.
        /// </summary>
        void GetResultString()
        {
            valueType = ActionVariableTypes.PathSelector;

            // Without a record type name, _value keeps its previous text and only the type
            // PathSelector is reported.
            if (!String.IsNullOrEmpty(businessEntityName))
            {
                _value = businessEntityName;

                if (!String.IsNullOrEmpty(businessEntityValue) && !businessEntityValue.Contains("BusinessEntity:"))
                {
                    _value = _value + "." + businessEntityValue;
                    valueType = ActionVariableTypes.PathSelector;
                    // Any first-list entry containing primary, in any case, is reported as String;
                    // among the list entries that is PrimaryKey.
                    if (businessEntityValue.ToLower().Contains("primary"))
                    {
                        valueType = ActionVariableTypes.String;
                    }

                    if (!String.IsNullOrEmpty(attributeValue))
                    {
                        valueType = ActionVariableTypes.String;
                        // Entries such as UiName:Shop or Name:Order are reduced to UiName or Name,
                        // dropping the value after the colon.
                        if (attributeValue.Contains("Name"))
                        {
                            _value = _value + "." + (attributeValue.StartsWith("UiName") ? "UiName" : "Name" );
                        }
                        else
                        {
                            _value = _value + "." + attributeValue;
                        }
                    }

                    if (!String.IsNullOrEmpty(propertyName))
                    {
                        _value = _value + "." + propertyName;
                        valueType = ActionVariableTypes.BusinessEntityProperty;
                    }

                    if (!String.IsNullOrEmpty(propertyValue))
                    {
                        // The Property: entry adds no segment, so the type stays
                        // BusinessEntityProperty.
                        if (!propertyValue.ToLower().Contains("property:"))
                        {
                            _value = _value + "." + propertyValue;

                            if (propertyValue == "Value")
                            {
                                valueType = getPropertyValueType(propertyName);
                            }
                            else
                            {
                                valueType = ActionVariableTypes.String;
                            }

                        }

                    }


                }

               

            }

            // TypeChanged is invoked before ValueChanged, and the task returned by ValueChanged is
            // not awaited.
            TypeChanged?.Invoke(valueType);
            ValueChanged.InvokeAsync(_value);
        }

        /// <summary>
        /// Turns _value back into selections. Order.Properties.Total.Value gives businessEntityName
        /// Order, businessEntityValue Properties, propertyName Total and propertyValue Value.
        /// Order.Attributes.Name gives attributeValue Name: followed by the record type's Name.
        /// </summary>
        void BeginParse()
        {
            // Returns before clearing anything, because the record type lookup below needs
            // Solution.
            if (Solution == null)
            {
                return;
            }

            if (!String.IsNullOrEmpty(_value))
            {
                // All selections are reset first, so segments missing from the new path do not
                // keep their old values.
                businessEntityName = "";
                businessEntityValue = "";
                attributeValue = "";
                propertyName = "";
                propertyValue = "";

                inParseMode = true;
                string[] token = _value.Split(".");
                if (token.Count() > 0)
                {
                    if (!String.IsNullOrEmpty(_value))
                    {
                        businessEntityName = token[0];
                        BusinessEntity = bseService.Get(Solution, businessEntityName);
                        // A single-segment path selects the first-list entry for the record type
                        // itself. A second segment overwrites that choice.
                        businessEntityValue = "BusinessEntity:" + businessEntityName;

                    }
                }
                if (token.Count() > 1)
                {
                    businessEntityValue = token[1];
                    if (token.Count() == 3)
                    {
                     

                        // Three segments are either an attribute or a field. An attribute is
                        // rebuilt into the key:value form that the second list shows; a field's
                        // detail defaults to the Property: entry.
                        if (token[1].ToLower().Contains("attribute"))
                        {
                            attributeValue = token[2];
                            if (token[2].Contains("Name"))
                            {
                                attributeValue = token[2] + ":" + (token[2].Contains("Ui") ? BusinessEntity.UiName : BusinessEntity.Name);
                            }

                        }
                        else
                        {
                            propertyName = token[2];
                            Property = BusinessEntity.GetBaseProperty(propertyName);
                            // An unknown field name drops the field selection, so a rebuild stops
                            // the path at its second segment.
                            if (Property == null)
                            {
                                propertyName = "";
                                propertyValue = "";
                            }
                            else
                            {
                                propertyValue = "Property:" + Property.BaseEntityPropertyName;
                            }
                        }

                    }

                    // Four tokens are a field plus a detail. As in the three-token branch a
                    // missing field clears the field and detail, and the type lookup below calls
                    // GetBaseProperty again.
                    if (token.Count() == 4)
                    {
                        propertyName = token[2];
                        Property = BusinessEntity.GetBaseProperty(propertyName);
                        propertyValue = token[3];
                        if (Property == null)
                        {
                            propertyName = "";
                            propertyValue = "";
                        }

                        else if (getPropertyValueType(propertyName) == ActionVariableTypes.ByteArray)
                        {
                            valueType = ActionVariableTypes.ByteArray;
                        }
                    }



                }

               

            }

            // Requests a rerender so that the dropdowns show the parsed selections.
            StateHasChanged();
        }

        /// <summary>
        /// Maps the field's DataType text to a variable type. int, float and guid become Int;
        /// datetime and date become DateTime; oledbimage becomes ByteArray. string and any other
        /// text give String.
        /// </summary>
        ActionVariableTypes getPropertyValueType(string propertyName)
        {
            ActionVariableTypes result = ActionVariableTypes.String;
            var type = BusinessEntity.GetBaseProperty(propertyName).DataType;
            switch (type)
            {
                case "int":
                case "float":
                case "guid":
                    result = ActionVariableTypes.Int;
                    break;
                case "string":
                    result = ActionVariableTypes.String;
                    break;
                case "datetime":
                case "date":
                    result = ActionVariableTypes.DateTime;
                    break;
                case "oledbimage":
                    result = ActionVariableTypes.ByteArray;
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Finds the allowed extensions for the chosen field. A Thumbnail field is followed through
        /// its DataStorage to the field it stores into, falling back to Property. The field whose
        /// DataStorage names that base then supplies AllowedFileExtensions. Any miss returns the
        /// default list.
        /// </summary>
        List<string> GetPropertyDataExtensions()
        {
            // Flattens the fields of every base entity, so name lookups span all of them.
            // FirstOrDefault takes the first match when names repeat.
            var dynamicProperties = BusinessEntity.BaseEntities.SelectMany(x => x.Properties.Property.Select(a => a)).ToList();

            var dynamicProperty = dynamicProperties.FirstOrDefault(p => p.BaseEntityPropertyName == Property.BaseEntityPropertyName);

            if (dynamicProperty != null)
            {
                var dynamicBaseProperty = dynamicProperty;
                if (!String.IsNullOrEmpty(dynamicProperty.Input.ControlType))
                {
                    if (dynamicProperty.Input.ControlType == "Thumbnail")
                    {
                        dynamicBaseProperty = dynamicProperties.FirstOrDefault(p => p.BaseEntityPropertyName == dynamicProperty.DataStorage);
                        if (dynamicBaseProperty == null)
                        {
                            dynamicBaseProperty = Property;
                        }
                    }
                    else
                    {
                        dynamicBaseProperty = Property;
                    }
                }
                else
                {
                    dynamicBaseProperty = Property;
                }

                var dynamicStoragedProperty = dynamicProperties.FirstOrDefault(p => p.DataStorage == dynamicBaseProperty.BaseEntityPropertyName);
                if (dynamicStoragedProperty != null)
                {
                    if (!String.IsNullOrEmpty(dynamicStoragedProperty.Input.AllowedFileExtensions))
                    {
                        // Dots are removed and the text is split on commas, so .png,.jpg becomes
                        // [png, jpg].
                        var result = dynamicStoragedProperty.Input.AllowedFileExtensions.Replace(".", "").Split(",").ToList();

                        return result;
                    }
                }
            }

            return defaultFileExtensions;
        }

        /// <summary>
        /// Only reports the extension. _value and valueType stay unchanged, and fileExtension is
        /// updated through the dropdown's ValueChanged.
        /// </summary>
        void OnFileExtensionselected(SelectEventArgs<string> args)
        {
            FileExtensionChanged?.Invoke(args.ItemData);
        }

    }
}
