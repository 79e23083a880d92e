/*
 * Builds, directly in a render tree, the editor card for a data parser action. The user first
 * picks an input type, then an input source, then edits a list of parser parameters whose layout
 * depends on that type. BuildRenderTree wraps everything in a cascading list of editor
 * suggestions. RenderContent then branches on InputType to a file textbox, a cast table, one tab
 * per output data table, or a parse-expression table. OnParametersSet rebuilds the dropdown lists
 * from enum names and, when the stored input names an incoming data table, loads that table's
 * columns. Parser parameters and the action's outgoing cascaded variables are matched by local
 * name: a parameter is locked and undeletable while its variable is used by a child action, and
 * changing the input type clears both lists after confirmation.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.PelvevanVariable;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Enums;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.EditModel.Lookup;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using System.Linq.Expressions;
using Syncfusion.Blazor.Popups;


namespace Pelvevan.Blazor.Editor.Components.Actions.DataParserActions
{
    /// <summary>
    /// Editor component for one DataParserAction. All inputs write straight into the bound model,
    /// so the action is changed in place as the user types or selects.
    /// </summary>
    public class DataParserActionEditComponent : PelvevanSolutionComponentBase
    {
        [Inject] private IActionTemplateService actionTemplateService { get; set; }
        [Inject] private IActionEditService actionEditService { get; set; }
        [Inject] private ILookupEditService lookupEditService { get; set; }
        [Inject] private IEditorService ES { get; set; }
        /// <summary>
        /// Used only by InputTypeSelected to ask before discarding existing parser parameters.
        /// </summary>
        [Inject] public SfDialogService dialogService { get; set; }

        [CascadingParameter(Name = "NodeGraphEditorState")] public NodeGraphEditState NodeGraphEditState { get; set; }

        /// <summary>
        /// The model being edited. OnParametersSet guarantees its InputParameter is non-null before
        /// any render reads InputParameter.Value.
        /// </summary>
        [Parameter] public DataParserAction DataParserAction { get; set; }

        /// <summary>
        /// These string lists are rebuilt from enum names on every OnParametersSet and serve as
        /// dropdown data sources.
        /// </summary>
        private List<string> jsonResultTypes;
        private List<string> xmlResultTypes;
        private List<string> regexResultTypes;
        private List<string> fileCastTypes;
        private List<string> dataTableResultTypes;
        private List<string> dataTableRowResults;
        private List<string> dataTableOperationResults;
        /// <summary>
        /// Action variables of DataTable type available to this action. They fill the DataTable
        /// input dropdown and are used to resolve a stored input ID back to its variable.
        /// </summary>
        private List<ActionVariableMeta> incomingDataTables;
        /// <summary>
        /// Column names of the selected data table's lookup. This stays null until
        /// DataTableSelected finds a lookup, and feeds both the Where conditions and the
        /// calculation column dropdown.
        /// </summary>
        private List<string> dataTableColumns;
        private List<string> inputFileTypes;


        /// <summary>
        /// Index of the selected output tab, kept across renders through the tab's two-way binding.
        /// </summary>
        private int tabNumber;
        /// <summary>
        /// Tooltip shown on the input selectors. It starts empty and is only ever assigned by
        /// CanChangeInputType, which sets it once any parser parameter exists.
        /// </summary>
        private string inUseVariableMessage = "";
        /// <summary>
        /// Passed as the TabIndex of every tab item. This class does not assign it, so the value is
        /// 0.
        /// </summary>
        private int tableNumbers;

        /// <summary>
        /// Wraps the whole editor in a cascading value named "SuggestionVariables" so nested
        /// editors can offer variable suggestions. The list is recomputed on every render from the
        /// solution and this action, with "ParserService" passed as an extra entry.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<List<MonacoSuggestionModel>>>(0);
            builder.AddComponentParameter(1, "Name", "SuggestionVariables");
            builder.AddComponentParameter(2, "Value", actionEditService.GetSuggestions(this.Solution, DataParserAction, new List<string> { "ParserService" }));
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the input row (type dropdown plus an optional source picker) and then, once an
        /// input is set, the parameters card. Sequence numbers restart here because this is a
        /// separate fragment from BuildRenderTree.
        /// </summary>
        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row-flex");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-group w-50");
            builder.AddMarkupContent(6, "<div class=\"card-header\"><label>Input File</label></div>");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-element");
            builder.AddAttribute(9, "title", inUseVariableMessage);
            // The drop-down lists enum names as strings but binds a DataParserInputTypes value.
            // Its OnValueSelect event runs InputTypeSelected, which can cancel the change before
            // the value is committed.
            builder.OpenComponent<SfDropDownList<DataParserInputTypes, string>>(10);
            // CanChangeInputType has a side effect on inUseVariableMessage. The title attribute
            // above is added before this call, so a message set here appears on that element from
            // the next render.
            builder.AddComponentParameter(11, "Enabled", CanChangeInputType());
            builder.AddComponentParameter(12, "DataSource", inputFileTypes);
            builder.AddComponentParameter(13, "Value", DataParserAction.InputType);
            builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<DataParserInputTypes>(this, value => DataParserAction.InputType = value));
            builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<DataParserInputTypes>>)(() => DataParserAction.InputType));
            builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<DropDownListEvents<DataParserInputTypes, string>>(0);
                // The Syncfusion select event args expose Cancel, which InputTypeSelected sets
                // when the user declines the confirmation.
                events.AddComponentParameter(1, "OnValueSelect", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>(this, InputTypeSelected));
                events.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Caster mode picks an incoming variable as the source, and its ID is stored in
            // InputParameter.Value. CasterInputSelect only re-renders the component so the
            // parameters card can appear.
            if (DataParserAction.InputType == DataParserInputTypes.Caster)
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "card-group w-50");
                builder.AddMarkupContent(22, "<div class=\"card-header\"><label>Select Type</label></div>");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "card-element");
                builder.AddAttribute(25, "title", inUseVariableMessage);
                builder.OpenComponent<ActionVariableDropdownList>(26);
                builder.AddComponentParameter(27, "Enabled", CanChangeInputType());
                builder.AddComponentParameter(28, "Action", DataParserAction);
                builder.AddComponentParameter(29, "IsDataSource", true);
                builder.AddComponentParameter(30, "OnInputSelect", EventCallback.Factory.Create<ActionVariableMeta>(this, CasterInputSelect));
                builder.AddComponentParameter(31, "Value", DataParserAction.InputParameter.Value);
                builder.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DataParserAction.InputParameter.Value = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // DataTable mode offers only incomingDataTables. Selecting one runs DataTableSelected,
            // which loads the column names used by Where and Operation settings.
            if (DataParserAction.InputType == DataParserInputTypes.DataTable)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "card-group w-50");
                builder.AddMarkupContent(42, "<div class=\"card-header\"><label>Select incoming Datatable</label></div>");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "card-element");
                builder.AddAttribute(45, "title", inUseVariableMessage);
                builder.OpenComponent<ActionVariableDropdownList>(46);
                builder.AddComponentParameter(47, "Enabled", CanChangeInputType());
                builder.AddComponentParameter(48, "Action", DataParserAction);
                builder.AddComponentParameter(49, "OnInputSelect", EventCallback.Factory.Create<ActionVariableMeta>(this, DataTableSelected));
                builder.AddComponentParameter(50, "DataSource", incomingDataTables);
                builder.AddComponentParameter(51, "Value", DataParserAction.InputParameter.Value);
                builder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DataParserAction.InputParameter.Value = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the row-flex container and the first edit card opened at the top.
            builder.CloseElement();
            builder.CloseElement();

            // Json, Regex and Xml take their source as free text in a variable-aware textbox.
            // Caster and DataTable already got dropdowns above, so they have no case here.
            switch (DataParserAction.InputType)
            {
                case DataParserInputTypes.Json:
                    RenderInputFile(builder, "Json File", DynamicVariableTypes.Json);
                    break;
                case DataParserInputTypes.Regex:
                    RenderInputFile(builder, "Regex File", DynamicVariableTypes.Text);
                    break;
                case DataParserInputTypes.Xml:
                    RenderInputFile(builder, "Xml File", DynamicVariableTypes.Xml);
                    break;
            }

            // The parameters card appears only after a source is chosen. For example, a Json
            // action whose InputParameter.Value is still empty shows no parse table at all.
            if (DataParserAction.InputParameter != null && !string.IsNullOrEmpty(DataParserAction.InputParameter.Value))
            {
                var title = DataParserAction.InputType == DataParserInputTypes.DataTable ? "Outputs :" : "Parse Parameters :";

                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "edit-card");
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "card-header");
                builder.OpenElement(64, "div");
                builder.AddMarkupContent(65, $"<label>{title}</label>");
                builder.OpenElement(66, "span");
                builder.AddAttribute(67, "class", "ms-3");
                builder.OpenElement(68, "button");
                builder.AddAttribute(69, "class", "btn btn-sm");
                // Appends an empty parameter. In DataTable mode the next render of the tabs gives
                // it a default "Output n" name.
                builder.AddAttribute(70, "onclick", EventCallback.Factory.Create(this, () => DataParserAction.ParseParameters.Add(new ParserParameter())));
                builder.AddMarkupContent(71, "<i class=\"fas fa-plus text-success\"></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "card-element");
                // Caster and DataTable each have their own layout; every other input type uses the
                // parse-expression table.
                if (DataParserAction.InputType == DataParserInputTypes.Caster)
                {
                    RenderCasterTable(builder);
                }
                else if (DataParserAction.InputType == DataParserInputTypes.DataTable)
                {
                    RenderDataTableTabs(builder);
                }
                else
                {
                    RenderParserTable(builder);
                }
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Renders a header and a textbox bound to InputParameter.Value. The given variable type is
        /// cascaded under the name "DynamicVariableType" to the textbox inside.
        /// </summary>
        private void RenderInputFile(RenderTreeBuilder builder, string title, DynamicVariableTypes variableType)
        {
            builder.AddMarkupContent(0, $"<div class=\"card-header\"><label>{title}</label></div>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card-element");
            builder.OpenComponent<CascadingValue<DynamicVariableTypes>>(3);
            builder.AddComponentParameter(4, "Name", "DynamicVariableType");
            builder.AddComponentParameter(5, "Value", variableType);
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(textbox =>
            {
                textbox.OpenComponent<PelvevanDynamicVariableTextbox>(0);
                textbox.AddComponentParameter(1, "Text", DataParserAction.InputParameter.Value);
                textbox.AddComponentParameter(2, "TextChanged", EventCallback.Factory.Create<string>(this, value => DataParserAction.InputParameter.Value = value));
                textbox.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// One row per parameter with its name, an output type chosen from ActionDataTypes names,
        /// and a delete button.
        /// </summary>
        private void RenderCasterTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "table table-sm parameter-table");
            builder.AddMarkupContent(2, "<thead><tr><th>Name</th><th>Output file type</th><th></th></tr></thead>");
            builder.OpenElement(3, "tbody");
            foreach (var parameter in DataParserAction.ParseParameters)
            {
                builder.OpenElement(4, "tr");
                builder.OpenElement(5, "td");
                // The name box is disabled once an outgoing variable with this name exists, so a
                // generated variable cannot be renamed away from its parameter.
                RenderTextBox(builder, !ParserGeneratesVariable(parameter), null, parameter.Name, value => parameter.Name = value, () => parameter.Name);
                builder.CloseElement();
                builder.OpenElement(6, "td");
                RenderDropDown(builder, fileCastTypes, parameter.FileCastType, value => parameter.FileCastType = value, () => parameter.FileCastType);
                builder.CloseElement();
                builder.OpenElement(7, "td");
                RenderDeleteButton(builder, parameter);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Shows one tab per parameter. In DataTable mode the parameter's Value is the output table
        /// name and serves as the tab header.
        /// </summary>
        private void RenderDataTableTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfTab>(0);
            builder.AddComponentParameter(1, "SelectedItem", tabNumber);
            builder.AddComponentParameter(2, "SelectedItemChanged", EventCallback.Factory.Create<int>(this, value => tabNumber = value));
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(tab =>
            {
                tab.OpenComponent<TabAnimationSettings>(0);
                tab.AddComponentParameter(1, "ChildContent", (RenderFragment)(animation =>
                {
                    animation.OpenComponent<TabAnimationPrevious>(0);
                    animation.AddComponentParameter(1, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                    animation.CloseComponent();
                    animation.OpenComponent<TabAnimationNext>(2);
                    animation.AddComponentParameter(3, "Effect", Syncfusion.Blazor.AnimationEffect.None);
                    animation.CloseComponent();
                }));
                tab.CloseComponent();
                tab.OpenComponent<TabItems>(2);
                tab.AddComponentParameter(3, "ChildContent", (RenderFragment)(items =>
                {
                    foreach (var parameter in DataParserAction.ParseParameters)
                    {
                        // TableIndex returns the 1-based position of this parameter, which seeds
                        // the default name.
                        var index = TableIndex(parameter);
                        // Fills a default name during render, so a newly added table is never
                        // nameless. For example, the third parameter with an empty Value becomes
                        // "Output 3", or the next free number if that name is taken.
                        if (string.IsNullOrEmpty(parameter.Value))
                        {
                            while (DataParserAction.ParseParameters.Any(p => p.Value == $"Output {index}"))
                            {
                                index++;
                            }
                            // The default is written into the model during render, so it is saved
                            // with the action even if the user never edits it.
                            parameter.Value = $"Output {index}";
                        }

                        items.OpenComponent<TabItem>(0);
                        items.AddComponentParameter(1, "TabIndex", tableNumbers);
                        items.AddComponentParameter(2, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<TabHeader>(0);
                            item.AddComponentParameter(1, "Text", parameter.Value);
                            item.CloseComponent();
                        }));
                        // Each tab's body is the output editor for this parameter: its name, Where
                        // groups and output type.
                        items.AddComponentParameter(3, "ContentTemplate", (RenderFragment)(content => RenderDataTableOutput(content, parameter)));
                        items.CloseComponent();
                    }
                }));
                tab.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws a bordered panel holding an optional delete button, a name textbox bound to
        /// parameter.Value, and an accordion with "Where" and "Output type" sections.
        /// </summary>
        private void RenderDataTableOutput(RenderTreeBuilder builder, ParserParameter parameter)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column w-100");
            builder.AddAttribute(2, "style", "border: 1px solid rgba(0, 0, 0, .125);border-radius: .25rem;margin-top:1rem; margin-bottom:1rem; padding:.5rem; ");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "ms-auto");
            // The delete button is omitted while any outgoing variable named after this table is
            // used by a child action.
            if (CanDeleteParseParameter(parameter))
            {
                builder.OpenElement(5, "button");
                builder.AddAttribute(6, "class", "btn btn-sm");
                builder.AddAttribute(7, "title", "Delete table");
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, () => DeleteParsedParameter(parameter)));
                builder.AddMarkupContent(9, "<i class=\"fas fa-trash text-danger\"></i>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex w-100 align-items-center p-3");
            builder.AddMarkupContent(12, "<div><strong>Name</strong></div>");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "ms-3 w-100");
            // In DataTable mode the variable match is by Value, so the name box locks once this
            // table has produced an outgoing variable.
            RenderTextBox(builder, !ParserGeneratesVariable(parameter), null, parameter.Value, value => parameter.Value = value, () => parameter.Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<SfAccordion>(15);
            // Multiple expand mode lets the Where and Output type sections be open at the same
            // time.
            builder.AddComponentParameter(16, "ExpandMode", ExpandMode.Multiple);
            builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(accordion =>
            {
                accordion.OpenComponent<AccordionItems>(0);
                accordion.AddComponentParameter(1, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<AccordionItem>(0);
                    items.AddComponentParameter(1, "HeaderTemplate", (RenderFragment)(header =>
                        header.AddMarkupContent(0, "<div class=\"d-flex w-100 align-items-center\"><div><strong>Where</strong></div></div>")));
                    items.AddComponentParameter(2, "ContentTemplate", (RenderFragment)(content => RenderWhereConditions(content, parameter)));
                    items.CloseComponent();
                    items.OpenComponent<AccordionItem>(3);
                    items.AddComponentParameter(4, "HeaderTemplate", (RenderFragment)(header =>
                        header.AddMarkupContent(0, "<div><strong>Output type</strong></div>")));
                    items.AddComponentParameter(5, "ContentTemplate", (RenderFragment)(content => RenderOutputType(content, parameter)));
                    items.CloseComponent();
                }));
                accordion.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Each entry in OrConstraint is one group rendered by OrConstraintComponent, with an "Or"
        /// label between consecutive groups. The button adds a new empty group.
        /// </summary>
        private void RenderWhereConditions(RenderTreeBuilder builder, ParserParameter parameter)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex p-3 flex-column");
            builder.OpenElement(2, "div");
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "class", "btn btn-sm btn-success ms-1");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create(this, () => parameter.OrConstraint.Add(new ConstraintsEditModel())));
            // Stops the click from bubbling to the enclosing accordion elements when a group is
            // added.
            builder.AddEventStopPropagationAttribute(6, "onclick", true);
            builder.AddMarkupContent(7, "Add Where Groups");
            builder.CloseElement();
            builder.CloseElement();

            foreach (var cons in parameter.OrConstraint)
            {
                // First() is only reached inside the loop, so the list has at least one element
                // here. ReferenceEquals ensures that only the actual first group skips the "Or"
                // label, even if another group looks equal to it.
                if (parameter.OrConstraint != null && !ReferenceEquals(parameter.OrConstraint.First(), cons))
                {
                    builder.AddMarkupContent(8, "<div class=\"d-flex justify-content-center align-items-center m-2\"><div style=\"font-size:17px;\"><strong>Or</strong></div></div>");
                }

                builder.OpenComponent<OrConstraintComponent>(9);
                builder.AddComponentParameter(10, "Action", DataParserAction);
                builder.AddComponentParameter(11, "DoubleSideCompare", true);
                builder.AddComponentParameter(12, "Constraints", cons);
                // Removing the group from the list takes effect on the next render, after this
                // enumeration has finished.
                builder.AddComponentParameter(13, "OnConstraintDelete", EventCallback.Factory.Create(this, () => parameter.OrConstraint.Remove(cons)));
                builder.AddComponentParameter(14, "Title", "Where condition");
                // This may be null when no lookup columns were loaded for the selected table.
                builder.AddComponentParameter(15, "DataSource", dataTableColumns);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// The result type decides the extra controls. DataRow adds a row selector, plus a
        /// zero-or-greater index when IndexOf is chosen. Operation adds an operation selector, plus
        /// a column selector for any operation other than Count.
        /// </summary>
        private void RenderOutputType(RenderTreeBuilder builder, ParserParameter parameter)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-2 w-100 d-flex");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-2");
            builder.AddAttribute(4, "style", "width:30%");
            // The result type cannot be changed while the table's output variable is in use, so
            // the dropdown's enabled flag reuses CanDeleteParseParameter.
            RenderDropDown(builder, dataTableResultTypes, parameter.DataTableResultTypes, value => parameter.DataTableResultTypes = value, () => parameter.DataTableResultTypes, CanDeleteParseParameter(parameter));
            builder.CloseElement();

            if (parameter.DataTableResultTypes == ParserDataTableResultTypes.DataRow)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "m-2");
                builder.AddAttribute(7, "style", "width:30%");
                RenderDropDown(builder, dataTableRowResults, parameter.DataTableDataRowResults, value => parameter.DataTableDataRowResults = value, () => parameter.DataTableDataRowResults);
                builder.CloseElement();

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "m-2");
                builder.AddAttribute(10, "style", "width:30%");
                // Only IndexOf needs a row number. The numeric box has a minimum of 0, and other
                // row results leave the cell empty.
                if (parameter.DataTableDataRowResults == ParserDataTableDataRowResults.IndexOf)
                {
                    builder.OpenComponent<SfNumericTextBox<int>>(11);
                    builder.AddComponentParameter(12, "Min", 0);
                    builder.AddComponentParameter(13, "Value", parameter.IndexOf);
                    builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<int>(this, value => parameter.IndexOf = value));
                    builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<int>>)(() => parameter.IndexOf));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }

            if (parameter.DataTableResultTypes == ParserDataTableResultTypes.Operation)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "m-2");
                builder.AddAttribute(18, "style", "width:30%");
                RenderDropDown(builder, dataTableOperationResults, parameter.DataTableOperationResults, value => parameter.DataTableOperationResults = value, () => parameter.DataTableOperationResults, CanDeleteParseParameter(parameter));
                builder.CloseElement();

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "m-2");
                builder.AddAttribute(21, "style", "width:30%");
                // Count needs no column; every other operation picks one from dataTableColumns.
                if (parameter.DataTableOperationResults != ParserDataTableOperationResults.Count)
                {
                    RenderDropDown(builder, dataTableColumns, parameter.CalculationColumn, value => parameter.CalculationColumn = value, () => parameter.CalculationColumn);
                }
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Parse table for text inputs. Each row has the output name, the parse expression with a
        /// validity icon, a result type matching the input type, and a delete button.
        /// </summary>
        private void RenderParserTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "table table-sm parameter-table");
            builder.AddMarkupContent(2, "<thead><tr><th>Name</th><th>Parse Parameter</th><th>Parse Result Type</th><th></th></tr></thead>");
            builder.OpenElement(3, "tbody");
            foreach (var parameter in DataParserAction.ParseParameters)
            {
                builder.OpenElement(4, "tr");
                builder.OpenElement(5, "td");
                RenderTextBox(builder, !ParserGeneratesVariable(parameter), null, parameter.Name, value => parameter.Name = value, () => parameter.Name);
                builder.CloseElement();

                // Validity is computed once per row and drives both the textbox CSS class and the
                // icon.
                var isValid = CheckParseParameter(parameter);
                builder.OpenElement(6, "td");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "d-flex");
                // Unlike the name box, the expression box is always enabled, even when its
                // variable is in use.
                RenderTextBox(builder, true, isValid ? "e-success" : "e-error", parameter.Value, value => parameter.Value = value, () => parameter.Value);
                builder.AddMarkupContent(9, isValid
                    ? "<span class=\"ms-1 d-flex align-items-center\"><i class=\"fas fa-check-circle text-success\"></i></span>"
                    : "<span class=\"ms-1 d-flex align-items-center\"><i class=\"fas fa-times-circle text-danger\"></i></span>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(10, "td");
                // Only Json, Regex and Xml have result-type lists. Any other input type that
                // reaches this table leaves the cell empty.
                switch (DataParserAction.InputType)
                {
                    case DataParserInputTypes.Json:
                        RenderDropDown(builder, jsonResultTypes, parameter.JsonResultTypes, value => parameter.JsonResultTypes = value, () => parameter.JsonResultTypes);
                        break;
                    case DataParserInputTypes.Regex:
                        RenderDropDown(builder, regexResultTypes, parameter.RegexResultTypes, value => parameter.RegexResultTypes = value, () => parameter.RegexResultTypes);
                        break;
                    case DataParserInputTypes.Xml:
                        RenderDropDown(builder, xmlResultTypes, parameter.XmlResultTypes, value => parameter.XmlResultTypes = value, () => parameter.XmlResultTypes);
                        break;
                }
                builder.CloseElement();

                builder.OpenElement(11, "td");
                RenderDeleteButton(builder, parameter);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps an SfTextBox. A null cssClass skips the CssClass parameter entirely, so the
        /// component keeps its default styling. The fixed sequence numbers work because every
        /// caller opens its own enclosing element or cell first.
        /// </summary>
        private void RenderTextBox(RenderTreeBuilder builder, bool enabled, string cssClass, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<SfTextBox>(0);
            builder.AddComponentParameter(1, "Enabled", enabled);
            if (cssClass != null)
            {
                builder.AddComponentParameter(2, "CssClass", cssClass);
            }
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Generic dropdown helper. The data source is always a list of strings, while the bound
        /// value is TValue, which callers pass as an enum whose names fill the list. The optional
        /// enabled flag defaults to true.
        /// </summary>
        private void RenderDropDown<TValue>(RenderTreeBuilder builder, IEnumerable<string> dataSource, TValue value, Action<TValue> valueChanged, Expression<Func<TValue>> valueExpression, bool enabled = true)
        {
            builder.OpenComponent<SfDropDownList<TValue, string>>(0);
            builder.AddComponentParameter(1, "Enabled", enabled);
            builder.AddComponentParameter(2, "DataSource", dataSource);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders nothing when the parameter's variable is in use, leaving the cell blank. The
        /// type "button" keeps the click from acting as a form submit.
        /// </summary>
        private void RenderDeleteButton(RenderTreeBuilder builder, ParserParameter parameter)
        {
            if (CanDeleteParseParameter(parameter))
            {
                builder.OpenElement(0, "button");
                builder.AddAttribute(1, "class", "btn");
                builder.AddAttribute(2, "onclick", EventCallback.Factory.Create(this, () => DeleteParsedParameter(parameter)));
                builder.AddAttribute(3, "type", "button");
                builder.AddMarkupContent(4, "<i class=\"fas fa-trash text-danger\"></i>");
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Runs before each render that follows new parameters. It makes InputParameter non-null so
        /// render code can read .Value, refreshes all option lists, and reloads table columns for a
        /// stored DataTable source.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (DataParserAction.InputParameter == null)
            {
                DataParserAction.InputParameter = new();
            }

            // Enum.GetNames returns names ordered by their underlying values, which sets the
            // dropdown order.
            jsonResultTypes = Enum.GetNames(typeof(ParserJsonResultType)).ToList();
            xmlResultTypes = Enum.GetNames(typeof(ParserXmlResultTypes)).ToList();
            regexResultTypes = Enum.GetNames(typeof(ParserRegexResultTypes)).ToList();
            fileCastTypes = Enum.GetNames(typeof(ActionDataTypes)).ToList();
            inputFileTypes = Enum.GetNames(typeof(DataParserInputTypes)).ToList();
            dataTableResultTypes = Enum.GetNames(typeof(ParserDataTableResultTypes)).ToList();
            dataTableRowResults = Enum.GetNames(typeof(ParserDataTableDataRowResults)).ToList();
            dataTableOperationResults = Enum.GetNames(typeof(ParserDataTableOperationResults)).ToList();
            incomingDataTables = DataParserAction.GetActionVariables().Where(av => av.Type == ActionVariableTypes.DataTable).ToList();

            // For example, reopening a saved DataTable action whose InputParameter.Value is an
            // incoming table's ID reloads that table's columns. If no incoming table has that ID,
            // dataTableColumns keeps its previous value.
            if (!string.IsNullOrEmpty(DataParserAction.InputParameter.Value))
            {
                var av = incomingDataTables.FirstOrDefault(x => x.ID == DataParserAction.InputParameter.Value);
                if (av != null)
                {
                    DataTableSelected(av);

                }
            }
        }

        private bool DeleteCondition()
        {
            return false;
        }


        private List<ActionVariableMeta> GetIncomingFiles()
        {
            List<ActionVariableMeta> avs = DataParserAction.GetActionVariables().Where(av => av.Type == ActionVariableTypes.File).ToList();
            return avs;
        }

        /// <summary>
        /// Selection needs no extra work beyond re-rendering, which makes the parameters card
        /// appear once a value is set.
        /// </summary>
        private async void CasterInputSelect(ActionVariableMeta av)
        {
            await InvokeAsync(StateHasChanged);
        }

        //finds the datatable from the incoming and populates the dropdown with its' columns
        private void DataTableSelected(ActionVariableMeta av)
        {
            // Variables of other types, and DataTable variables without a LookupName, leave
            // dataTableColumns unchanged.
            if (av.Type == ActionVariableTypes.DataTable)
            {
                
                if (av.LookupName != null)
                {
                    // The lookup is resolved by name within the current solution, and its column
                    // names become the options for Where and calculation dropdowns.
                    LookUpEditModel lookup = lookupEditService.GetLookup(this.Solution, av.LookupName);
                    dataTableColumns = lookup.GetColumns();
                }

            }

        }
        private void FindDataTableColumnsById(string id)
        {
        }

        /// <summary>
        /// Returns the parameter's 1-based position. If it is not in the list, FindIndex gives -1
        /// and the result is 0; the first parameter gives 1.
        /// </summary>
        private int TableIndex(ParserParameter parameter)
        {
            var index = DataParserAction.ParseParameters.FindIndex((ParserParameter p) => p == parameter);

            return index + 1;
        }
        /// <summary>
        /// Decides whether a parse expression is valid for the current input type. Json and Regex
        /// treat an empty value as valid, while Xml treats it as invalid.
        /// </summary>
        private bool CheckParseParameter(ParserParameter parameter)
        {
            var value = parameter.Value;
            switch (DataParserAction.InputType)
            {
                case DataParserInputTypes.Xml:
                    // Xml needs the whole value to be a well-formed XML document. For example,
                    // "<root/>" passes while "a/b" fails in XDocument.Parse.
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        return false;
                    }
                    else
                    {
                        try
                        {
                            var xDocument = XDocument.Parse(value);
                            return true;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                case DataParserInputTypes.Regex:
                    // An empty pattern counts as valid. The Regex constructor throws
                    // ArgumentException for a malformed pattern such as "(", which marks the row
                    // invalid.
                    if (string.IsNullOrEmpty(value))
                    {
                        return true;
                    }
                    try
                    {
                        var regex = new Regex(value);
                        return true;
                    }
                    catch (ArgumentException)
                    {
                        return false;
                    }


                case DataParserInputTypes.Json:
                    // Whitespace-only input counts as valid. JsonDocument.Parse throws a
                    // JsonException-derived error for malformed text such as "{".
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        return true;
                    }
                    try
                    {
                        var document = JsonDocument.Parse(value);
                        return true;
                    }
                    catch (JsonException)
                    {
                        return false;
                    }
                case DataParserInputTypes.DataTable:
                case DataParserInputTypes.Caster:
                // Caster, DataTable and any other types have no expression to check.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Runs when a new input type is selected, before the dropdown commits the value. Declining
        /// leaves the old type and all parameters untouched. Otherwise, and also when there are no
        /// parameters, it resets everything tied to the old type.
        /// </summary>
        private async Task InputTypeSelected(Syncfusion.Blazor.DropDowns.SelectEventArgs<string> args)
        {
            //if there are atable names , ask user to delete table names or else cancel the event 
            if (DataParserAction.ParseParameters.Count > 0)
            {
                var confirmed = await dialogService.ConfirmAsync(
                    $"There are parser parameters set for current input type. by changing it the parser parameters will be removed.");

                if (!confirmed)
                {
                    args.Cancel = true;
                    return;
                }
            }

            // All three are replaced together so no outgoing variable, parameter or source ID from
            // the previous type survives under the new one.
            DataParserAction.OutgoingCascadedVariablesMeta = new List<ActionVariableMeta>();
            DataParserAction.ParseParameters = new List<ParserParameter>();
            DataParserAction.InputParameter = new();
        }

        /// <summary>
        /// Returns true when there are no parameters. In DataTable mode it also returns true when
        /// the stored table ID is no longer among the incoming cascaded variables. Otherwise the
        /// type can change only if every parameter is deletable; for example, two tables where one
        /// output is used by a child action gives false.
        /// </summary>
        private bool CanChangeInputType()
        {
            if (DataParserAction.ParseParameters.Count > 0)
            {
                if (DataParserAction.InputType == DataParserInputTypes.DataTable)
                {
                    string lookupId = DataParserAction.InputParameter.Value;
                    if (!DataParserAction.IncomingCascadedVariablesMeta.Any(x=> x.ID== lookupId))
                    {
                        return true;
                    }
                    
                    
                }
                var canBeChanged= !DataParserAction.ParseParameters.Any(x => !CanDeleteParseParameter(x));
                // This is set whenever parameters exist and the DataTable shortcut did not return,
                // even when the result is true.
                inUseVariableMessage = "Cannot be changed because one or more action variables are used in a child action";
                return  canBeChanged;
            }

            return true;
        }

        /// <summary>
        /// A parameter is keyed by its Name, or by its Value in DataTable mode. It returns true
        /// when any outgoing cascaded variable has that LocalName.
        /// </summary>
        private bool ParserGeneratesVariable(ParserParameter parserParameter)
        {
            var localName = parserParameter.Name;
            if (DataParserAction.InputType == DataParserInputTypes.DataTable)
            {
                localName = parserParameter.Value;
            }

            return DataParserAction.OutgoingCascadedVariablesMeta.Any(x => x.LocalName == localName);
        }

        /// <summary>
        /// Uses the same name-or-value key as ParserGeneratesVariable. It returns false as soon as
        /// a matching outgoing variable reports in-use entries from VariableIsInUse, and true when
        /// none match or none are used.
        /// </summary>
        private bool CanDeleteParseParameter(ParserParameter parserParameter)
        {
            var localName = parserParameter.Name;
            if (DataParserAction.InputType == DataParserInputTypes.DataTable)
            {
                localName = parserParameter.Value;
            }

            foreach (var av in DataParserAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName == localName))
            {
                var logs = DataParserAction.VariableIsInUse(av);
                if (logs.Count > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes the outgoing variables with the same key, then the parameter itself. Because
        /// matching is by name, parameters that share a name share these variables, and deleting
        /// either removes all of them.
        /// </summary>
        private void DeleteParsedParameter(ParserParameter parserParameter)
        {
            var localName = parserParameter.Name;
            if (DataParserAction.InputType == DataParserInputTypes.DataTable)
            {
                localName = parserParameter.Value;
            }

            DataParserAction.OutgoingCascadedVariablesMeta.RemoveAll(x => x.LocalName == localName);
            DataParserAction.ParseParameters.Remove(parserParameter);
        }
    }
}
