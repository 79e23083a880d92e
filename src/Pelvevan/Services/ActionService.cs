/*
 * Manages the actions stored in a solution's configuration: saving and copying them, checking them
 * against the rest of the solution, listing group names and method actions, and packing them into
 * or reading them from zip archives of JSON. Saves rewrite the configurations part of the solution
 * document through SolutionFileStore.Update, while reads come from
 * ISolutionService.GetSolutionConfigurations. SaveAs chains CopyWithNewIds and SaveAction. Export
 * and import pair ConvertToJsonListData with ExtractJsonFiles and then ConvertJsonFilesToAction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelvevan.Application;
using Pelvevan.Core;
using Pelvevan.Core.BusinessControllers.Actions;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.ViewModels;

namespace Pelvevan.Services;

public class ActionService : IActionService
{
    private readonly ISolutionService solutionService;
    private readonly SolutionFileStore store;
    /// <summary>
    /// Passed to each ActionHandler that GetNewActionHandler builds.
    /// </summary>
    private readonly IServiceProvider serviceProvider;

    public ActionService(ISolutionService solutionService, SolutionFileStore store, IServiceProvider serviceProvider)
    {
        this.solutionService = solutionService;
        this.store = store;
        this.serviceProvider = serviceProvider;
    }

    public Task SaveAction(PelvevanSolution solution, IAction action)
    {
        // Read, changed and written under the store's lock, so two saves never lose each other.
        store.Update(solution.Configuration.ID, document =>
        {
            // A document without a configurations part starts from an empty
            // SolutionConfigurations, so the first save creates that part.
            var configurations = document[SolutionFileStore.ConfigurationsPart]?.ToObject<SolutionConfigurations>(store.Serializer) ?? new SolutionConfigurations();
            configurations.Actions ??= new();
            // Matching on ActionId replaces an existing action at its position in the list. An
            // unknown id is appended at the end.
            var index = configurations.Actions.FindIndex(a => a.ActionId == action.ActionId);
            if (index < 0) configurations.Actions.Add(action);
            else configurations.Actions[index] = action;
            document[SolutionFileStore.ConfigurationsPart] = JToken.FromObject(configurations, store.Serializer);
        });
        return Task.CompletedTask;
    }

    public async Task<IAction> SaveAs(PelvevanSolution solution, IAction action, string newName)
    {
        // A blank name gives null and saves nothing. So does a name already used by an action of
        // the same class, compared ignoring case and outer spaces (for example, "Order Check" and
        // " order check ").
        if (string.IsNullOrWhiteSpace(newName)) return null;
        var actions = solutionService.GetSolutionConfigurations(solution).Actions;
        if (actions.Any(a => a.GetType() == action.GetType() && SameName(a.Name, newName))) return null;

        // Fresh ids keep SaveAction from matching, and so overwriting, the original.
        var copy = CopyWithNewIds(action);
        copy.SetName(newName);
        await SaveAction(solution, copy);
        return copy;
    }

    public List<PelvevanActionResult> ValidateAction(PelvevanSolution solution, IAction action)
    {
        // Starts from the action's own step checks. The solution-level checks below are gathered
        // into one extra Failed result, which is appended only when at least one of them fires.
        var results = action.ValidateAll() ?? new List<PelvevanActionResult>();

        var errors = new List<Error>();
        var actions = solutionService.GetSolutionConfigurations(solution).Actions;
        // A missing name is reported instead of the duplicate check. The duplicate check covers
        // only starting actions of the same class, and it excludes the action itself by id.
        if (string.IsNullOrWhiteSpace(action.Name))
        {
            errors.Add(new Error { ErrorType = ErrorType.Validation, Message = "The action has no name." });
        }
        else if (action is IStartingAction && actions.Any(a => a.GetType() == action.GetType() && a.ActionId != action.ActionId && SameName(a.Name, action.Name)))
        {
            errors.Add(new Error { ErrorType = ErrorType.Validation, Message = $"Another {action.DisplayName} is named {action.Name}." });
        }

        // Ids of all method actions in the solution, published or not, used to check each method
        // caller in the graph.
        var methodIds = actions.OfType<MethodAction>().Select(m => m.ActionId).ToHashSet();
        foreach (var caller in action.GetChildrenOfType<MethodCallerAction>())
        {
            if (string.IsNullOrEmpty(caller.MethodId))
            {
                errors.Add(new Error { ErrorType = ErrorType.Validation, Message = $"{caller.Name} calls no method." });
            }
            else if (!methodIds.Contains(caller.MethodId))
            {
                // An unset method id is a Validation error, while an id with no matching method is
                // an Error.
                errors.Add(new Error { ErrorType = ErrorType.Error, Message = $"{caller.Name} calls the method {caller.MethodName}, which the solution does not have." });
            }
        }

        if (errors.Count > 0)
        {
            results.Add(new PelvevanActionResult
            {
                Result = PelvevanActionResult.PelvevanActionsResults.Failed,
                ResultObject = action,
                Errors = errors
            });
        }
        return results;
    }

    public List<PelvevanComboBoxModel> GetActionsGroupNames(List<IAction> actions)
    {
        // Actions without a group key fall into the empty-string group. Distinct compares exact
        // text while sorting ignores case, so "Sales" and "sales" both appear.
        return (actions ?? new List<IAction>())
            .Select(GroupKey)
            .Select(key => key ?? "")
            .Distinct()
            .OrderBy(key => key, StringComparer.OrdinalIgnoreCase)
            .Select(key => new PelvevanComboBoxModel { StringValue = key, Text = key })
            .ToList();
    }

    public IEnumerable<string> GetMethodActionsGroupList(PelvevanSolution solution)
    {
        // Unlike GetActionsGroupNames, blank group names are dropped here.
        return solutionService.GetSolutionConfigurations(solution).Actions
            .OfType<MethodAction>()
            .Select(m => m.GroupName)
            .Where(group => !string.IsNullOrWhiteSpace(group))
            .Distinct()
            .OrderBy(group => group, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    public MethodAction GetMethodAction(PelvevanSolution solution, string methodId, bool includeUnpublished)
    {
        // Unpublished methods are found only when includeUnpublished is set. The method returns
        // null when nothing matches.
        return solutionService.GetSolutionConfigurations(solution).Actions
            .OfType<MethodAction>()
            .FirstOrDefault(m => m.ActionId == methodId && (includeUnpublished || m.Published));
    }

    public Task<byte[]> ConvertToJsonListData(List<IAction> actions)
    {
        using var stream = new MemoryStream();
        // leaveOpen keeps the memory stream usable after the archive is disposed. Disposing the
        // archive writes its central directory, so ToArray must run after this block.
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            foreach (var action in actions)
            {
                var entry = archive.CreateEntry(action.ActionId + ".json");
                // UTF-8 without a byte order mark.
                using var writer = new StreamWriter(entry.Open(), new UTF8Encoding(false));
                writer.Write(ToToken(action).ToString(Formatting.Indented));
            }
        }
        return Task.FromResult(stream.ToArray());
    }

    public IEnumerable<string> ExtractJsonFiles(string filePath)
    {
        var texts = new List<string>();
        using var archive = ZipFile.OpenRead(filePath);
        // Only entries whose names end in .json, in any case, are read. Other entries are skipped.
        foreach (var entry in archive.Entries.Where(e => e.FullName.EndsWith(".json", StringComparison.OrdinalIgnoreCase)))
        {
            using var reader = new StreamReader(entry.Open());
            texts.Add(reader.ReadToEnd());
        }
        return texts;
    }

    public IEnumerable<IAction> ConvertJsonFilesToAction(List<string> jsonFiles)
    {
        // ToList deserializes every text right here, so unreadable JSON throws from this call
        // rather than later.
        return jsonFiles.Select(json => JsonConvert.DeserializeObject<IAction>(json, store.Settings)).ToList();
    }

    public ActionHandler GetNewActionHandler(Guid handlerId)
    {
        return new ActionHandler(handlerId, serviceProvider);
    }

    /// <summary>
    /// The action as stored: with the type names of the action classes (also at the top).
    /// </summary>
    private JToken ToToken(IAction action)
    {
        return JToken.Parse(JsonConvert.SerializeObject(action, typeof(IAction), store.Settings));
    }

    /// <summary>
    /// A copy of the action graph in which every step has a new id; whatever in the copy referred
    /// to a step by its id (variables, loop targets) refers to the new one.
    /// </summary>
    private IAction CopyWithNewIds(IAction action)
    {
        // Maps each distinct non-empty step id in the graph to a new GUID.
        var ids = action.GetAllChildActions()
            .Select(a => a.ActionId)
            .Where(id => !string.IsNullOrEmpty(id))
            .Distinct()
            .ToDictionary(id => id, _ => Guid.NewGuid().ToString());

        var token = ToToken(action);
        // Every string value anywhere in the JSON that equals an old id is swapped. For example, a
        // loop target "a1" becomes the GUID given to step a1. ToList takes the values before any
        // are changed.
        foreach (var value in token.SelectTokens("$..*").OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
        {
            if (ids.TryGetValue((string)value.Value, out var newId)) value.Value = newId;
        }
        // Reading back with the store's serializer gives a new object graph, apart from the
        // original.
        return token.ToObject<IAction>(store.Serializer);
    }

    /// <summary>
    /// UserAction and EventAction are matched before IStartingAction, so they group by target
    /// controller rather than GroupName. Any other action gives null.
    /// </summary>
    private static string GroupKey(IAction action) => action switch
    {
        UserAction userAction => userAction.TargetController,
        EventAction eventAction => eventAction.TargetController,
        IStartingAction startingAction => startingAction.GroupName,
        _ => null
    };

    /// <summary>
    /// Ignores case and leading or trailing spaces. A null name matches only another null, not an
    /// empty or blank one.
    /// </summary>
    private static bool SameName(string name, string other) =>
        string.Equals(name?.Trim(), other?.Trim(), StringComparison.OrdinalIgnoreCase);
}
