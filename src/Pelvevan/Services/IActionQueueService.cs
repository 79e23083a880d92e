using System.Collections.Concurrent;
using Pelvevan.Models.Actions;

namespace Pelvevan.Services;

/// <summary>
/// The background actions waiting or running, by action name.
/// </summary>
public interface IActionQueueService
{
    ConcurrentDictionary<string, IAction> InQueueActions { get; }
}
