using System.Collections.Generic;

namespace Pelvevan.Models.Actions.Graph;

/// <summary>
/// A node of the action graph. ChildGraph is the node behind the first exit, Parent the node whose
/// exit leads here.
/// </summary>
public interface INodeGraph
{
    string Id { get; }
    string Name { get; set; }
    bool IsGlowing { get; set; }
    bool MarkAsDelete { get; set; }
    bool NeedsLineDrawing { get; set; }
    GraphPosition Position { get; set; }
    INodeGraph Parent { get; }
    INodeGraph ChildGraph { get; }

    /// <summary>
    /// True when the node is reached from this node through any exit (this node excluded).
    /// </summary>
    bool IsChildInChain(INodeGraph other);

    /// <summary>
    /// This node and every node below it (all exits), each once, that is of type T.
    /// </summary>
    IEnumerable<T> GetChildrenOfType<T>();

    /// <summary>
    /// Places this node at the given pixel position and its children below it, one row per
    /// level, the exits side by side.
    /// </summary>
    void SetChildPosition(int x, int y);

    /// <summary>
    /// Moves nodes that overlap an already placed node to the right; processed holds the nodes
    /// placed so far.
    /// </summary>
    void CorrectChildPosition(ref List<INodeGraph> processed);
}
