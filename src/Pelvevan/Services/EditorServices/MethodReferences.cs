using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pelvevan.Services.EditorServices;

/// <summary>
/// Finds calls of method actions in any part of a solution by its JSON: a method is referred to
/// by a "MethodId" value (a method caller) or an entry of a "MethodIds" list.
/// </summary>
internal static class MethodReferences
{
    public static JToken ToToken(object value, JsonSerializer serializer) =>
        value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);

    public static bool Refers(JToken token, string methodId) =>
        !string.IsNullOrEmpty(methodId) && MethodIds(token).Contains(methodId);

    public static HashSet<string> MethodIds(JToken token)
    {
        var ids = new HashSet<string>();
        if (token == null) return ids;
        var tokens = token is JContainer container ? container.DescendantsAndSelf() : new[] { token };
        foreach (var property in tokens.OfType<JProperty>())
        {
            if (property.Name == "MethodId" && property.Value.Type == JTokenType.String)
            {
                ids.Add((string)property.Value);
            }
            else if (property.Name == "MethodIds" && property.Value is JArray list)
            {
                ids.UnionWith(list.Where(item => item.Type == JTokenType.String).Select(item => (string)item));
            }
        }
        ids.Remove("");
        return ids;
    }
}
