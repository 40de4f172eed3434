using Tools.GameTypes.GameScenes.Nodes;

namespace Tools.ContentObjects.GameScenesPipeline
{
    /// <summary>
    /// A rope between two objects of a scene.
    /// </summary>
    public class RopeConstraintNodeData : ConstraintNode
    {
    }
}
