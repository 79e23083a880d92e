using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelvevan.Models.Actions;
using YamlDotNet.Serialization;

namespace Pelvevan.Services.ActionFlow;

/// <summary>
/// Writes an action graph as canonical YAML: each step as a map that starts with its kind (the
/// action class), then its settings in name order, then the next steps nested under their exits
/// (Action, SecondAction, ThirdAction). Empty settings, the variables a step receives (they follow
/// from the steps before it) and what only the editor or the debugger uses (node positions,
/// breakpoints, debug runs) are left out, so the same flow always gives the same text.
/// </summary>
public class ActionFlowCompiler : IActionFlowCompiler
{
    private static readonly HashSet<string> EditorOnly = new(StringComparer.Ordinal)
    {
        "Position", "IsGlowing", "MarkAsDelete", "NeedsLineDrawing",
        "PreActionBreakpoint", "PostActionBreakpoint", "PreSetupBreakpoint", "PostSetupBreakpoint",
        "DebugConfiguration",
        "IncomingVariableMeta", "IncomingCascadedVariablesMeta", "IncomingIndexVariablesMeta",
        "LocalVariables", "IncomingCascadedVariables", "OutgoingCascadedVariables", "IncomingIndexVariables", "OutgoingIndexVariables"
    };

    // Settings first (-1), then the exits in order.
    private static readonly string[] Exits = { "Action", "SecondAction", "ThirdAction" };

    private readonly JsonSerializerSettings settings;
    private readonly ISerializer yaml = new SerializerBuilder().WithQuotingNecessaryStrings().Build();

    public ActionFlowCompiler(JsonSerializerSettings settings)
    {
        this.settings = settings;
    }

    public ActionFlowSpecification Decompile(IAction action)
    {
        if (action == null) throw new ArgumentNullException(nameof(action));
        var token = JToken.Parse(JsonConvert.SerializeObject(action, typeof(IAction), settings));
        return new ActionFlowSpecification { CanonicalYaml = yaml.Serialize(Canonical(token)) };
    }

    private static object Canonical(JToken token)
    {
        switch (token)
        {
            case JObject map:
                var result = new OrderedDictionary<string, object>(StringComparer.Ordinal);
                if (map["$type"] is JValue typeName)
                {
                    // "Pelvevan.Models.Actions.UserAction, Assembly" gives "UserAction".
                    var typeNameText = ((string)typeName).Split(',')[0];
                    result["kind"] = typeNameText[(typeNameText.LastIndexOf('.') + 1)..];
                }
                foreach (var property in map.Properties()
                    .Where(p => p.Name != "$type" && !EditorOnly.Contains(p.Name))
                    .OrderBy(p => Array.IndexOf(Exits, p.Name))
                    .ThenBy(p => p.Name, StringComparer.Ordinal))
                {
                    var value = Canonical(property.Value);
                    if (value != null) result[property.Name] = value;
                }
                return result.Count == 0 ? null : result;
            case JArray list:
                var items = list.Select(Canonical).Where(item => item != null).ToList();
                return items.Count == 0 ? null : items;
            case JValue value:
                return value.Value is string text && text.Length == 0 ? null : value.Value;
            default:
                return null;
        }
    }
}
