using System.Collections.Generic;
using System.Linq;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Sets or updates variables, one item per assignment.
/// </summary>
public class SetVariableAction : BaseAction
{
    public SetVariableAction()
    {
        DisplayName = "Set Variable";
    }

    public List<ISetVariableItem> Items { get; set; } = new();

    /// <summary>
    /// Each item that creates a variable declares it as a plain outgoing variable named by its
    /// Input.Name, the name the runtime gives the value to. A variable keeps its ID and type while
    /// an item of that name remains; one whose item is gone or renamed is dropped.
    /// </summary>
    protected override void DeclareVariables()
    {
        var declared = new List<ActionVariableMeta>();
        foreach (var item in Items ?? new List<ISetVariableItem>())
        {
            var name = item?.Input?.Name;
            if (item == null || item.IsUpdate || string.IsNullOrWhiteSpace(name) || declared.Any(m => m.Name == name))
            {
                continue;
            }
            var meta = OutgoingVariablesMeta.FirstOrDefault(m => m.Name == name);
            if (meta == null)
            {
                meta = new ActionVariableMeta(this) { Name = name, AccessType = ActionVariableAccessType.Outgoing };
                meta.Type = item switch
                {
                    SetNumberVaribaleItem => ActionVariableTypes.Number,
                    SetDateTimeVariableItem => ActionVariableTypes.DateTime,
                    SetBooleanVariableItem => ActionVariableTypes.Boolean,
                    SetArrayVariableOperator array => array.SetListVariableType == SetListVariableTypes.Strings ? ActionVariableTypes.StringList : ActionVariableTypes.List,
                    _ => ActionVariableTypes.Text
                };
                meta.TypeString = meta.Type.ToString();
            }
            declared.Add(meta);
        }
        OutgoingVariablesMeta.Clear();
        OutgoingVariablesMeta.AddRange(declared);
    }

    protected override void ValidateAction(List<Error> errors)
    {
        if (Items == null || Items.Count == 0)
        {
            AddError(errors, ErrorType.Warning, "No variable is set.");
            return;
        }
        if (Items.Any(i => i.IsUpdate && string.IsNullOrWhiteSpace(i.TargetVariable)))
        {
            AddError(errors, ErrorType.Error, "An update has no target variable.");
        }
    }
}
