/*
 * Answers editor questions about actions from the solution model: which variable tokens an
 * action's fields can insert, which method actions an action calls, and where a method action is
 * called from. Call detection works the same way everywhere. Each candidate (action,
 * sub-controller, menu, entity property or member, stored dashboard) is serialized to JSON with
 * the store's serializer, and MethodReferences collects the "MethodId" and "MethodIds" values
 * inside it. Entity definitions come from IBusinessEntityEditService and starting actions from
 * ISolutionService.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Pelvevan.Application;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Dashboard.Grid;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.Controller;
using Pelvevan.Models.PelvevanMenus;

namespace Pelvevan.Services.EditorServices;

public class ActionEditService : IActionEditService
{
    private readonly SolutionFileStore store;
    private readonly ISolutionService solutionService;
    private readonly IBusinessEntityEditService businessEntityEditService;

    public ActionEditService(SolutionFileStore store, ISolutionService solutionService, IBusinessEntityEditService businessEntityEditService)
    {
        this.store = store;
        this.solutionService = solutionService;
        this.businessEntityEditService = businessEntityEditService;
    }

    /// <summary>
    /// Every field of an action sees the same variables, so keys (the field asking) picks nothing;
    /// each call returns a list of its own.
    /// </summary>
    public List<MonacoSuggestionModel> GetSuggestions(PelvevanSolution solution, IAction action, List<string> keys = null)
    {
        // The order of collection matters because the first token seen wins: incoming, cascaded,
        // index, required method parameters, then locals. A required parameter named like an
        // incoming one yields the same "Parameter:" token and is skipped together with its meta.
        var variables = new List<(string Token, ActionVariableMeta Meta)>();
        variables.AddRange(Tokens(action.IncomingVariableMeta, "Parameter:"));
        variables.AddRange(Tokens(action.IncomingCascadedVariablesMeta, "Cascaded:"));
        variables.AddRange(Tokens(action.IncomingIndexVariablesMeta, "Index:"));
        if (action is MethodAction methodAction)
        {
            variables.AddRange(Tokens(methodAction.RequiredIncomingVariablesMeta, "Parameter:"));
        }
        // Local variables use VariableName as their token, with no prefix, while only Name is
        // checked for being non-empty.
        variables.AddRange((action.GetLocalVariables() ?? new List<ActionVariableMeta>())
            .Where(meta => !string.IsNullOrEmpty(meta?.Name))
            .Select(meta => (meta.VariableName, meta)));

        // Entities are loaded lazily, at most once per call, and only when some variable is
        // entity-typed and has an entity name.
        List<BusinessEntityEditModel> entities = null;
        var suggestions = new List<MonacoSuggestionModel>();
        foreach (var (token, meta) in variables)
        {
            // A token already suggested, as a variable or as a field path, is skipped along with
            // its fields, so a repeated entity variable adds its fields only once.
            if (suggestions.Any(s => s.Name == token)) continue;
            suggestions.Add(Suggestion(token));

            // A single record offers its fields too, e.g. "Parameter:customer.Name".
            if ((meta.Type == ActionVariableTypes.BusinessEntity || meta.Type == ActionVariableTypes.ShortBusinessEntity)
                && !string.IsNullOrEmpty(meta.BusinessEntityName))
            {
                entities ??= businessEntityEditService.GetList(solution);
                // An entity name with no definition gives null, which Properties turns into no
                // field suggestions; the variable's own suggestion stays.
                var entity = entities.FirstOrDefault(e => e.Name == meta.BusinessEntityName);
                foreach (var property in Properties(entity))
                {
                    suggestions.Add(Suggestion($"{token}.{property}"));
                }
            }
        }
        return suggestions;
    }

    public IEnumerable<ActionVariableMeta> GetIncomingVariableMetasByType(IAction action, ActionVariableTypes type)
    {
        // Unlike GetSuggestions, required method parameters and local variables are not
        // considered. Null lists and null entries are skipped, and ToList fixes the result at call
        // time.
        return new[] { action.IncomingVariableMeta, action.IncomingCascadedVariablesMeta, action.IncomingIndexVariablesMeta }
            .Where(list => list != null)
            .SelectMany(list => list)
            .Where(meta => meta != null && meta.Type == type)
            .ToList();
    }

    public IEnumerable<ReturnAction> FindReturnActions(MethodAction methodAction)
    {
        return methodAction.GetChildrenOfType<ReturnAction>().ToList();
    }

    public IEnumerable<IAction> GetUsedInMethodActions(IAction action, List<IAction> allActions)
    {
        // Method actions are indexed by ActionId; when several share an id, the first in
        // allActions is used.
        var methods = allActions.OfType<MethodAction>().GroupBy(m => m.ActionId).ToDictionary(g => g.Key, g => g.First());
        var found = new List<IAction>();
        // This is a breadth-first search over calls: the starting action's JSON is scanned for
        // method ids, then each newly found method is scanned in turn. For example, if A calls M1
        // and M1 calls M2 and A, the result is [M1, M2].
        var pending = new Queue<IAction>(new[] { action });
        // Seeding visited with the action's own id keeps the action out of the result when a call
        // cycles back to it, and the loop ends because no id is queued twice.
        var visited = new HashSet<string> { action.ActionId };
        while (pending.Count > 0)
        {
            var current = pending.Dequeue();
            foreach (var methodId in MethodReferences.MethodIds(MethodReferences.ToToken(current, store.Serializer)))
            {
                // Ids that name no method in allActions are still marked visited and then ignored.
                if (visited.Add(methodId) && methods.TryGetValue(methodId, out var method))
                {
                    found.Add(method);
                    pending.Enqueue(method);
                }
            }
        }
        return found;
    }

    public IAction GetParentMainAction(PelvevanSolution solution, string actionId)
    {
        // A starting action matches by its own id or because GetActionById finds the id inside it;
        // the first match in configuration order wins.
        return solutionService.GetSolutionConfigurations(solution).Actions
            .FirstOrDefault(action => action.ActionId == actionId || action.GetActionById(actionId) != null);
    }

    public List<IAction> MethodActionUsedInActions(MethodAction methodAction, List<IAction> actions)
    {
        // Only direct calls count here; a call made through another method is not followed, unlike
        // in GetUsedInMethodActions.
        return actions
            .Where(action => action.ActionId != methodAction.ActionId)
            .Where(action => MethodReferences.Refers(MethodReferences.ToToken(action, store.Serializer), methodAction.ActionId))
            .ToList();
    }

    public Dictionary<string, List<string>> MethodActionUsedInSubcontrollers(MethodAction methodAction, List<BusinessControllerEditModel> controllers)
    {
        var result = new Dictionary<string, List<string>>();
        foreach (var controller in controllers ?? new List<BusinessControllerEditModel>())
        {
            var subControllerIds = (controller.SubControllers ?? new List<SubController>())
                .Where(sub => MethodReferences.Refers(MethodReferences.ToToken(sub, store.Serializer), methodAction.ActionId))
                .Select(sub => sub.Id)
                .ToList();
            // Controllers with no calling sub-controller are left out rather than mapped to an
            // empty list; a null controller list gives an empty dictionary.
            if (subControllerIds.Count > 0) result[controller.Name] = subControllerIds;
        }
        return result;
    }

    public List<string> MethodActionUsedInDynamicMenu(MethodAction methodAction, PelvevanDynamicMenus dynamicMenus)
    {
        // A null menus object, or one without menus, gives an empty list.
        return (dynamicMenus?.Menus ?? new List<PelvevanDynamicMenu>())
            .Where(menu => MethodReferences.Refers(MethodReferences.ToToken(menu, store.Serializer), methodAction.ActionId))
            .Select(menu => menu.Name)
            .ToList();
    }

    public Dictionary<string, List<string>> MethodActionUsedInBusinessProperty(MethodAction methodAction, List<BusinessEntityEditModel> businessEntities)
    {
        var result = new Dictionary<string, List<string>>();
        foreach (var entity in businessEntities ?? new List<BusinessEntityEditModel>())
        {
            var places = new List<string>();
            foreach (var property in entity.AllProperties())
            {
                // Each property is serialized on its own so a hit can be reported under that
                // property's name.
                if (MethodReferences.Refers(MethodReferences.ToToken(property, store.Serializer), methodAction.ActionId))
                    places.Add("Properties/" + property.Name);
            }

            // Any other part of the entity that calls the method shows as "{member}/{name}".
            var entityToken = (JObject)MethodReferences.ToToken(entity, store.Serializer);
            // BaseEntities is excluded from this scan, so method ids found only inside it are not
            // reported.
            foreach (var member in entityToken.Properties().Where(p => p.Name != nameof(BusinessEntityEditModel.BaseEntities)))
            {
                // Array members are checked item by item so that each calling item is reported;
                // any other member value, object or scalar, counts as a single item.
                IEnumerable<JToken> items = member.Value is JArray array ? array.Children().ToList() : new List<JToken> { member.Value };
                foreach (var item in items.Where(item => MethodReferences.Refers(item, methodAction.ActionId)))
                {
                    // An item is labelled by its "Name" value. An item without one, or a
                    // non-object member, is labelled with the member name, giving
                    // "{member}/{member}".
                    places.Add(member.Name + "/" + ((item as JObject)?["Name"]?.ToString() ?? member.Name));
                }
            }

            // Entities with no hit are left out of the dictionary.
            if (places.Count > 0) result[entity.Name] = places;
        }
        return result;
    }

    public List<GridLayoutModel> MethodActionUsedInDashboards(PelvevanSolution solution, MethodAction methodAction)
    {
        // The stored dashboards are searched as written, with whatever parts of them call methods.
        var dashboards = store.ReadPartToken(solution.Configuration.ID, SolutionFileStore.DashboardsPart) as JArray;
        return (dashboards ?? new JArray())
            .Where(dashboard => MethodReferences.Refers(dashboard, methodAction.ActionId))
            .Select(dashboard => dashboard.ToObject<GridLayoutModel>(store.Serializer))
            .ToList();
    }

    private static IEnumerable<(string Token, ActionVariableMeta Meta)> Tokens(IEnumerable<ActionVariableMeta> metas, string prefix)
    {
        // A null list gives nothing, and entries with a null meta or empty name are dropped. The
        // prefix is joined with no separator, so "Cascaded:" plus "total" gives "Cascaded:total".
        return (metas ?? Enumerable.Empty<ActionVariableMeta>())
            .Where(meta => !string.IsNullOrEmpty(meta?.Name))
            .Select(meta => (prefix + meta.Name, meta));
    }

    private static IEnumerable<string> Properties(BusinessEntityEditModel entity)
    {
        // Empty property names are dropped and repeats collapsed, so a name listed twice by
        // AllProperties offers one field token.
        return (entity?.AllProperties() ?? Enumerable.Empty<Pelvevan.Models.EditModel.Property>())
            .Select(p => p.Name)
            .Where(name => !string.IsNullOrEmpty(name))
            .Distinct();
    }

    /// <summary>
    /// InsertText wraps the token in "$$" markers, for example "$$Parameter:x$$", while Name and
    /// Label show it bare.
    /// </summary>
    private static MonacoSuggestionModel Suggestion(string token) => new()
    {
        Name = token,
        Label = token,
        InsertText = "$$" + token + "$$"
    };
}
