namespace Pelvevan.Core.BusinessControllers.Actions;

/// <summary>
/// How a step or a chain of steps ended.
/// </summary>
internal enum FlowKind
{
    /// <summary>The step ran; the run goes on with FlowResult.Next.</summary>
    Next,
    /// <summary>The chain ran out of steps.</summary>
    End,
    /// <summary>A step ended the run, e.g. an input form was discarded.</summary>
    Stop,
    /// <summary>A Break Loop step left the loop FlowResult.LoopTarget.</summary>
    Break,
    /// <summary>A Continue Loop step goes on with the next item of the loop FlowResult.LoopTarget.</summary>
    Continue,
    /// <summary>A Return step ended the method with FlowResult.ReturnAction.</summary>
    Return
}
