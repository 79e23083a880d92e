using System.Threading.Tasks;
using Pelvevan.Models.Actions;

namespace Pelvevan.Services.ActionFlow;

/// <summary>
/// Collects the flows of published actions.
/// </summary>
public interface IActionFlowDataCollectionService
{
    /// <summary>
    /// Keeps a copy of the action graph as submitted.
    /// </summary>
    Task SubmitAsync(IAction action);
}
