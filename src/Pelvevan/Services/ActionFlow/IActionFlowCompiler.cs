using Pelvevan.Models.Actions;

namespace Pelvevan.Services.ActionFlow;

/// <summary>
/// Turns an action graph into its flow specification.
/// </summary>
public interface IActionFlowCompiler
{
    /// <summary>
    /// The action and every step behind it as canonical YAML; throws when the action cannot be
    /// written.
    /// </summary>
    ActionFlowSpecification Decompile(IAction action);
}
