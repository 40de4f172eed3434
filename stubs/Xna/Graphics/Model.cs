// Stand-in for XNA 3.1: Model, bones and meshes loaded as one piece of art.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A model: a bone tree, meshes hanging from bones, and a Tag from the content processor.</summary>
    public sealed class Model
    {
        /// <summary>Stand-in only: lets a test or BlankArt build a model. Each bone's Index becomes its place in <paramref name="bones"/>.</summary>
        public Model(IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            for (int i = 0; i < bones.Count; i++)
                bones[i].Index = i;
            Bones = new ModelBoneCollection(new List<ModelBone>(bones));
            Meshes = new ModelMeshCollection(new List<ModelMesh>(meshes));
        }

        public ModelBoneCollection Bones { get; private set; }
        public ModelMeshCollection Meshes { get; private set; }
        public object Tag { get; set; }

        /// <summary>Each bone's transform times those of all its ancestors, by bone index.</summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            foreach (ModelBone bone in Bones)
            {
                Matrix transform = bone.Transform;
                for (ModelBone parent = bone.Parent; parent != null; parent = parent.Parent)
                    transform = transform * parent.Transform;
                destinationBoneTransforms[bone.Index] = transform;
            }
        }
    }
}
