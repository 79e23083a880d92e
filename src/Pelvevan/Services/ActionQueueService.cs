using System.Collections.Concurrent;
using Pelvevan.Models.Actions;

namespace Pelvevan.Services;

/// <summary>
/// Keeps the queued background actions in memory for as long as the application runs.
/// </summary>
public class ActionQueueService : IActionQueueService
{
    public ConcurrentDictionary<string, IAction> InQueueActions { get; } = new();
}
