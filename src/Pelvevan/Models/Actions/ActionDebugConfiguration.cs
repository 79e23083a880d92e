using System.Collections.Generic;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// How a debug run of a starting action gets its input: a business-entity record (Parameters:
/// the entity name in Value, the record key in Result) or entered start values.
/// </summary>
public class ActionDebugConfiguration
{
    public DebugSourceModes DebugSourceMode { get; set; }
    public Dictionary<string, object> StartingValues { get; set; } = new();
    public List<PelvevanParameter> Parameters { get; set; } = new();
}
