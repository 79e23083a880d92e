using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.EditModel.CopyAction;

/// <summary>
/// One condition "PropertyName Operator value". The left side is PropertyParameter, the right
/// side PropertyValueParameter; Operator is a code such as EQ, NE, GT, GE, LT, LE, Contains,
/// NotContains, StartsWith, In, IsNull or IsNotNull. PropertyValue and ParamValue hold the
/// rendered sides and Result the outcome while debugging.
/// </summary>
public class ConstraintEditModel
{
    public string PropertyName { get; set; }
    public string DataType { get; set; }
    public string Operator { get; set; }
    public PelvevanParameter PropertyParameter { get; set; } = new();
    public PelvevanParameter PropertyValueParameter { get; set; } = new();
    public string PropertyValue { get; set; }
    public string ParamValue { get; set; }
    public bool Result { get; set; }
}
