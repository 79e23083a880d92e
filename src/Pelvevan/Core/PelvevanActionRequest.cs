using System.Collections.Generic;

namespace Pelvevan.Core;

/// <summary>
/// A request the action runtime hands to the UI (e.g. an entity form to submit); Parameters holds
/// the named objects it carries, such as "PelvevanBusinessController" or "PelvevanBusinessEntity".
/// </summary>
public class PelvevanActionRequest
{
    public IDictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>();
}
