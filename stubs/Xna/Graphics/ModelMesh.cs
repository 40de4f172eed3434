// Stand-in for XNA 3.1: ModelMesh, a mesh of a model: buffers, parts and effects.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A mesh: its vertex and index buffers, parts, the parts' effects and its parent bone.</summary>
    public sealed class ModelMesh
    {
        /// <summary>Stand-in only: lets a test build a mesh (the name is not kept). Effects are the parts' effects.</summary>
        public ModelMesh(string name, ModelBone parentBone, VertexBuffer vertexBuffer, IndexBuffer indexBuffer, IList<ModelMeshPart> meshParts)
        {
            ParentBone = parentBone;
            VertexBuffer = vertexBuffer;
            IndexBuffer = indexBuffer;
            MeshParts = new ModelMeshPartCollection(new List<ModelMeshPart>(meshParts));
            List<Effect> effects = new List<Effect>();
            foreach (ModelMeshPart part in meshParts)
                if (part.Effect != null && !effects.Contains(part.Effect))
                    effects.Add(part.Effect);
            Effects = new ModelEffectCollection(effects);
        }

        public ModelBone ParentBone { get; private set; }
        public VertexBuffer VertexBuffer { get; private set; }
        public IndexBuffer IndexBuffer { get; private set; }
        public ModelMeshPartCollection MeshParts { get; private set; }
        public ModelEffectCollection Effects { get; private set; }
    }
}
