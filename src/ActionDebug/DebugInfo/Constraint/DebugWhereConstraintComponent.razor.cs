/*
 * Renders one constraint group for debugging, turning each constraint's sides and operator code
 * into display strings. Raw methods show the configured source, while render methods show the
 * value that was compared.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.EditModel.CopyAction;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Constraint;

public partial class DebugWhereConstraintComponent
{
    [Parameter] public ConstraintsEditModel Constraints { get; set; }

    /// <summary>
    /// A non-empty PropertyName wins over PropertyParameter, so a constraint with both shows
    /// "Property:Name"; with neither, the result is empty.
    /// </summary>
    private string LeftSideRawCondition(ConstraintEditModel constraint)
    {
        if (!string.IsNullOrEmpty(constraint.PropertyName))
        {
            return "Property:" + constraint.PropertyName;
        }
        else if (constraint.PropertyParameter != null)
        {
            return constraint.PropertyParameter.ParameterType + ":" + constraint.PropertyParameter.Value;
        }
        else
        {
            return "";
        }
    }

    private string RightSideRawCondition(ConstraintEditModel constraint)
    {
        if (constraint.PropertyValueParameter != null)
        {
            return constraint.PropertyValueParameter.ParameterType + ":" + constraint.PropertyValueParameter.Value;
        }
        else return "";
    }

    /// <summary>
    /// "NR" replaces a missing value; for a property only null counts as missing, so an empty
    /// PropertyValue stays empty.
    /// </summary>
    private string LeftSideRenderCondition(ConstraintEditModel constraint)
    {
        if (!string.IsNullOrEmpty(constraint.PropertyName))
        {
            if (constraint.PropertyValue == null)
            {
                return "NR";
            }
            else
            {
                return constraint.PropertyValue;
            }
        }
        else
        {
            if (string.IsNullOrEmpty(constraint.ParamValue))
            {
                return "NR";
            }
            else
            {
                return constraint.ParamValue;
            }
        }
    }

    private string RightSideRenderCondition(ConstraintEditModel constraint)
    {
        // This takes whichever value the left side did not use: PropertyValue when PropertyName is
        // empty, otherwise ParamValue.
        var value = string.IsNullOrEmpty(constraint.PropertyName) ? constraint.PropertyValue : constraint.ParamValue;
        if (string.IsNullOrEmpty(value))
        {
            return "NR";
        }
        else
        {
            return value;
        }
    }

    /// <summary>
    /// Maps operator codes to symbols, for example "GE" gives "&gt;=". Unknown codes and null match
    /// no case and fall back to "==".
    /// </summary>
    private string CheckOperator(string op)
    {
        string newOp = "==";

        switch (op)
        {
            case "EQ":
                return "==";
            case "NotContains":
                return "NotContains";
            case "IsNull":
                return "== null";
            case "IsNotNull":
                return "!=null";
            case "In":
                return "In";
            case "NE":
                return "!=";
            case "Contains":
                return "Contains";
            case "StartsWith":
                return "StartsWith";
            case "GT":
                return ">";
            case "GE":
                return ">=";
            case "LT":
                return "<";
            case "LE":
                return "<=";
        }

        return newOp;
    }
}
