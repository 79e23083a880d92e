using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Pelvevan.Models.Actions;

namespace Pelvevan.Services.ActionFlow;

/// <summary>
/// Keeps each submitted flow as a JSON file in the data folder:
/// ActionFlows/{action id}/{UTC time}.json.
/// </summary>
public class ActionFlowDataCollectionService : IActionFlowDataCollectionService
{
    private readonly SolutionFileStore store;

    public ActionFlowDataCollectionService(SolutionFileStore store)
    {
        this.store = store;
    }

    public Task SubmitAsync(IAction action)
    {
        var file = Path.Combine(store.ActionFlowsFolder, action.ActionId, DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmssfff'Z'") + ".json");
        store.WriteFile(file, JsonConvert.SerializeObject(action, typeof(IAction), new JsonSerializerSettings(store.Settings) { Formatting = Formatting.Indented }));
        return Task.CompletedTask;
    }
}
