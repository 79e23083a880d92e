using System;
using Newtonsoft.Json;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// The definition of a variable an action declares, receives or passes on. SourceAction and
/// SourceActionId name the action that declares it; ID stays the same while it is passed on.
/// </summary>
public class ActionVariableMeta
{
    public ActionVariableMeta()
    {
    }

    /// <summary>
    /// A new variable declared by the owner action.
    /// </summary>
    public ActionVariableMeta(IAction owner)
    {
        SourceAction = owner?.Name;
        SourceActionId = owner?.ActionId;
    }

    public string ID { get; set; } = Guid.NewGuid().ToString();
    public string Name { get; set; }
    public string LocalName { get; set; }
    public string Description { get; set; }
    public ActionVariableTypes? Type { get; set; }
    public string TypeString { get; set; }
    public ActionVariableAccessType AccessType { get; set; }
    public string Source { get; set; }
    public string SourceAction { get; set; }
    public string SourceActionId { get; set; }
    /// <summary>
    /// The value (or the variable ID or record key) given to the variable, e.g. the start value
    /// of a method input while debugging.
    /// </summary>
    public string Variable { get; set; }
    public string BusinessEntityName { get; set; }
    public string BusinessEntityValue { get; set; }
    public string LookupName { get; set; }
    public string FileType { get; set; }
    public bool IsRequired { get; set; }
    public bool MainValue { get; set; }
    public bool EditMode { get; set; }
    public bool CanEditName { get; set; } = true;
    public bool ParseMode { get; set; }
    public bool RequiresType { get; set; }
    /// <summary>
    /// Default of an optional method input.
    /// </summary>
    public PelvevanParameter DefaultValue { get; set; }

    /// <summary>
    /// The name the variable is referred to by in parameter values ($$VariableName$$): the
    /// prefix of how it reaches the later actions (Parameter:, Cascaded:, Index:) and its Name.
    /// </summary>
    [JsonIgnore]
    public string VariableName => Name == null ? null : VariablePrefix(AccessType) + Name;

    public static string VariablePrefix(ActionVariableAccessType accessType) => accessType switch
    {
        ActionVariableAccessType.OutgoingCascaded => "Cascaded:",
        ActionVariableAccessType.IndexItem => "Index:",
        _ => "Parameter:"
    };

    public static bool IsBusinessEntityType(ActionVariableTypes type) =>
        type is ActionVariableTypes.BusinessEntity or ActionVariableTypes.BusinessEntityList
            or ActionVariableTypes.BusinessEntityPagedList or ActionVariableTypes.ShortBusinessEntity
            or ActionVariableTypes.ModelReference;

    /// <summary>
    /// True for the types an optional method input can have a default value for: plain values,
    /// not entities, data sets, files or collections.
    /// </summary>
    public static bool SupportsMethodInputDefault(ActionVariableTypes? type) => type switch
    {
        ActionVariableTypes.String or ActionVariableTypes.Text or ActionVariableTypes.Integer or ActionVariableTypes.Int
            or ActionVariableTypes.Long or ActionVariableTypes.Decimal or ActionVariableTypes.Double or ActionVariableTypes.Float
            or ActionVariableTypes.Number or ActionVariableTypes.Boolean or ActionVariableTypes.Date or ActionVariableTypes.DateTime
            or ActionVariableTypes.TimeSpan or ActionVariableTypes.Guid or ActionVariableTypes.Byte or ActionVariableTypes.Char
            or ActionVariableTypes.Enum or ActionVariableTypes.Json or ActionVariableTypes.Xml => true,
        _ => false
    };
}
