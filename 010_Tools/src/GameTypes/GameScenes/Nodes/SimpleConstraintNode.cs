namespace Tools.GameTypes.GameScenes.Nodes
{
    /// <summary>
    /// A rigid link between two points of two objects.
    /// </summary>
    public class SimpleConstraintNode : ConstraintNode
    {
    }
}
