/*
 * Renders the debug view of a data-parser action's settings: a row naming the input type, then a
 * detail section chosen by that type. Json, Xml and Regex share the parse-parameter section.
 * DataTable gets an outputs section with constraints and result chains, and File gets a list of
 * output names with cast types. The DataTable and File sections both begin with an Incoming File
 * row, whose text GetIncomingFileName looks up in the action's cascaded variable metadata. Every
 * section reads only the DataParserAction parameter and loops over its ParseParameters list, and
 * no state is kept between renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Constraint;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Enums;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class DataParserActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    /// <summary>
    /// Supplied by the parent; every render method dereferences it and its ParseParameters list
    /// directly, so it must be set before the first render.
    /// </summary>
    [Parameter] public DataParserAction DataParserAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // This input-type row is written before the switch, so for an InputType the switch has no
        // case for, this row is all that renders.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row-item");
        builder.AddMarkupContent(2, "<div class=\"name\">\n        Input File\n    </div>\n    ");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "value");
        // An enum passed to AddContent goes through the object overload, so the cell shows the
        // member name, for example Json.
        builder.AddContent(5, DataParserAction.InputType);
        builder.CloseElement();
        builder.CloseElement();

        // Json, Xml and Regex fall through to one shared section; RenderParseParameters checks
        // InputType again to pick the matching result-type property.
        switch (DataParserAction.InputType)
        {
            case DataParserInputTypes.Json:
            case DataParserInputTypes.Xml:
            case DataParserInputTypes.Regex:
                RenderParseParameters(builder);
                break;
            case DataParserInputTypes.DataTable:
                RenderDataTableOutputs(builder);
                break;
            case DataParserInputTypes.File:
                RenderFileOutputs(builder);
                break;
        }
    }

    /// <summary>
    /// Builds the input parameter viewer, then one item per ParserParameter with its name, its
    /// parameter value and its result type. The sequence numbers continue from BuildRenderTree,
    /// starting at 6, so each call site has its own literal number. Inside the loop the same
    /// numbers repeat on every pass, which Blazor's diff accepts because they mark source
    /// positions, not items.
    /// </summary>
    private void RenderParseParameters(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DebugPelvevanParameterViewerComponent>(6);
        builder.AddComponentParameter(7, "Parameter", DataParserAction.InputParameter);
        builder.AddComponentParameter(8, "ParameterName", "Json File");
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\n        ");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "parse-parameter");
        builder.AddMarkupContent(12, "<div class=\"header\">\n                Parse Parameters\n            </div>");

        // An empty ParseParameters list leaves only the header inside the parse-parameter div.
        foreach (ParserParameter parameter in DataParserAction.ParseParameters)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "item");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "name");
            builder.AddContent(17, parameter.Name);
            builder.CloseElement();
            builder.AddMarkupContent(18, "\n                    ");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "value");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "parameter");
            builder.AddMarkupContent(23, "<div class=\"left\">\n                                Parameter:\n                            </div>\n                            ");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "right");
            builder.AddContent(26, parameter.Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(27, "\n                        ");

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "result");
            builder.AddMarkupContent(30, "<div class=\"left\">\n                                Result Type:\n\n                            </div>\n                            ");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "right type");

            // This method is only reached for Json, Xml or Regex, so exactly one of these three
            // blocks adds a span. Each block has its own sequence numbers, so the diff can tell
            // them apart if the type changes between renders.
            if (DataParserAction.InputType == DataParserInputTypes.Json)
            {
                builder.OpenElement(33, "span");
                builder.AddContent(34, parameter.JsonResultTypes);
                builder.CloseElement();
            }

            if (DataParserAction.InputType == DataParserInputTypes.Xml)
            {
                builder.OpenElement(35, "span");
                builder.AddContent(36, parameter.XmlResultTypes);
                builder.CloseElement();
            }

            if (DataParserAction.InputType == DataParserInputTypes.Regex)
            {
                builder.OpenElement(37, "span");
                builder.AddContent(38, parameter.RegexResultTypes);
                builder.CloseElement();
            }

            // Closes, in order, the right type, result, value and item divs opened in this pass;
            // the closes must match the opens or every later sibling lands inside the wrong
            // element.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // Closes the parse-parameter div opened before the loop.
        builder.CloseElement();
    }

    /// <summary>
    /// For DataTable input, shows the incoming file name, then one output per ParserParameter with
    /// an optional constraint block and a chain of result settings, each link separated by an arrow
    /// cell.
    /// </summary>
    private void RenderDataTableOutputs(RenderTreeBuilder builder)
    {
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "row-item");
        builder.AddMarkupContent(41, "<div class=\"name\">\n                Incoming File\n            </div>\n            ");
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "value");
        builder.AddContent(44, GetIncomingFileName());
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(45, "\n        ");

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "parse-parameter");
        builder.AddMarkupContent(48, "<div class=\"header\">\n                Outputs\n            </div>");

        foreach (ParserParameter parameter in DataParserAction.ParseParameters)
        {
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "item");

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "name");
            // The label here is the parameter's Value followed by a colon, not its Name as in the
            // other two sections.
            builder.AddContent(53, parameter.Value);
            builder.AddMarkupContent(54, " :\n                    ");
            builder.CloseElement();
            builder.AddMarkupContent(55, "\n                    ");

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "value column");

            // A null or empty OrConstraint list skips the whole Constraint block, so
            // DebugOrConstraintComponent only ever receives a non-empty list.
            if (parameter.OrConstraint != null && parameter.OrConstraint.Count > 0)
            {
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "mb-2");
                builder.AddMarkupContent(60, "<div style=\"font-style:italic;font-weight:700;\">\n                                    Constraint\n                                </div>\n                                ");
                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "class", "constraint");
                builder.OpenComponent<DebugOrConstraintComponent>(63);
                builder.AddComponentParameter(64, "OrConstraints", parameter.OrConstraint);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "operation");
            builder.AddMarkupContent(67, "<div class=\"left\">\n                                Output Type\n                            </div>\n                            ");
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "right");
            builder.AddContent(70, parameter.DataTableResultTypes);
            builder.CloseElement();

            // The chain grows with the chosen settings. Operation adds the operation result, plus
            // the calculation column unless that result is Count. DataRow adds the row result,
            // plus the IndexOf value only when the row result is IndexOf. For example, Operation
            // with Count shows Output Type, Operation, Count, with an arrow before each added
            // cell, while a result type that is neither Operation nor DataRow shows only its own
            // cell.
            if (parameter.DataTableResultTypes == ParserDataTableResultTypes.Operation)
            {
                builder.AddMarkupContent(71, "<div class=\"right\">\n                                    ->\n                                </div>\n                                ");
                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "right");
                builder.AddContent(74, parameter.DataTableOperationResults);
                builder.CloseElement();

                if (parameter.DataTableOperationResults != ParserDataTableOperationResults.Count)
                {
                    builder.AddMarkupContent(75, "<div class=\"right\">\n                                        ->\n                                    </div>\n                                    ");
                    builder.OpenElement(76, "div");
                    builder.AddAttribute(77, "class", "right");
                    builder.AddContent(78, parameter.CalculationColumn);
                    builder.CloseElement();
                }
            }
            else if (parameter.DataTableResultTypes == ParserDataTableResultTypes.DataRow)
            {
                builder.AddMarkupContent(79, "<div class=\"right\">\n                                    ->\n                                </div>\n                                ");
                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "right");
                builder.AddContent(82, parameter.DataTableDataRowResults);
                builder.CloseElement();

                if (parameter.DataTableDataRowResults == ParserDataTableDataRowResults.IndexOf)
                {
                    builder.AddMarkupContent(83, "<div class=\"right\">\n                                        ->\n                                    </div>\n                                    ");
                    builder.OpenElement(84, "div");
                    builder.AddAttribute(85, "class", "right");
                    builder.AddContent(86, parameter.IndexOf);
                    builder.CloseElement();
                }
            }

            // Closes the operation, value column and item divs; the constraint block above already
            // closed its own two divs.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// For File input, lists the incoming file name, then each ParserParameter's Name beside its
    /// FileCastType, with no constraint or result-type details.
    /// </summary>
    private void RenderFileOutputs(RenderTreeBuilder builder)
    {
        builder.OpenElement(87, "div");
        builder.AddAttribute(88, "class", "row-item");
        builder.AddMarkupContent(89, "<div class=\"name\">\n                Incoming File\n            </div>\n            ");
        builder.OpenElement(90, "div");
        builder.AddAttribute(91, "class", "value");
        builder.AddContent(92, GetIncomingFileName());
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(93, "\n        ");

        builder.OpenElement(94, "div");
        builder.AddAttribute(95, "class", "parse-parameter");
        builder.AddMarkupContent(96, "<div class=\"header\">\n                Output Parameters\n            </div>");

        foreach (ParserParameter parameter in DataParserAction.ParseParameters)
        {
            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "class", "item");
            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "value");

            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "left");
            builder.AddContent(103, parameter.Name);
            builder.CloseElement();
            builder.AddMarkupContent(104, "\n                        ");

            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "right");
            builder.AddContent(107, parameter.FileCastType);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Takes the first metadata entry whose ID equals InputParameter.Value and returns its Name.
    /// When nothing matches it returns an empty string, so the Incoming File row is blank instead
    /// of showing the raw ID.
    /// </summary>
    private string GetIncomingFileName()
    {
        string name = "";

        ActionVariableMeta? meta = DataParserAction.IncomingCascadedVariablesMeta.FirstOrDefault(x => x.ID == DataParserAction.InputParameter.Value);

        if (meta is not null)
        {
            name = meta.Name;
        }

        return name;
    }
}
