namespace Pelvevan.Blazor.Editor.Data;

/// <summary>
/// Selects which node connector, or a new item, a drag gesture is operating on.
/// </summary>
public enum NodeGraphDragMode
{
    /// <summary>
    /// Input node dragging mode
    /// </summary>
    Input,

    /// <summary>
    /// Output node dragging mode
    /// </summary>
    Output,

    /// <summary>
    /// OutputSecond node dragging mode
    /// </summary>
    OutputSecond,

    /// <summary>
    /// OutputThird node dragging mode
    /// </summary>
    OutputThird,

    /// <summary>
    /// NewItem node dragging mode
    /// </summary>
    NewItem
}
