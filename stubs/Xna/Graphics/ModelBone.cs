// Stand-in for XNA 3.1: ModelBone, a node of a model's bone tree.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A bone: name, index in the model, parent, children and transform relative to the parent.</summary>
    public sealed class ModelBone
    {
        private readonly List<ModelBone> children = new List<ModelBone>();

        /// <summary>Stand-in only: a bone under <paramref name="parent"/> (null for a root). The Model sets Index.</summary>
        public ModelBone(string name, ModelBone parent, Matrix transform)
        {
            Name = name;
            Parent = parent;
            Transform = transform;
            Children = new ModelBoneCollection(children);
            if (parent != null)
                parent.children.Add(this);
        }

        public string Name { get; private set; }
        public int Index { get; internal set; }
        public ModelBone Parent { get; private set; }
        public ModelBoneCollection Children { get; private set; }
        public Matrix Transform { get; set; }
    }
}
