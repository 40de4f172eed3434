// Stand-in for XNA 3.1: Model, bones and meshes loaded as one piece of art.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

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

        /// <summary>
        /// Stand-in only: a blank model (no meshes) from a plain XML file: &lt;Model&gt; holds &lt;Bones&gt;
        /// with nested &lt;Bone Name=".."&gt; elements, each with an optional &lt;Matrix&gt; (identity if none), and an
        /// optional &lt;Tag&gt; of &lt;Entry Key=".." Type=".."&gt; elements, each holding the
        /// XmlSerializer XML of its type (an empty entry: an empty array, or null). Tag becomes a
        /// Dictionary&lt;string, object&gt; as a content processor stores it.
        /// </summary>
        internal static Model FromFile(string file)
        {
            XElement root = XElement.Load(file);
            Dictionary<XElement, ModelBone> byElement = new Dictionary<XElement, ModelBone>();
            List<ModelBone> bones = new List<ModelBone>();
            foreach (XElement element in root.Element("Bones").Descendants("Bone"))
            {
                ModelBone parent;
                byElement.TryGetValue(element.Parent, out parent);
                XElement matrix = element.Element("Matrix");
                byElement[element] = new ModelBone((string)element.Attribute("Name"), parent,
                    matrix == null ? Matrix.Identity : (Matrix)new XmlSerializer(typeof(Matrix)).Deserialize(matrix.CreateReader()));
                bones.Add(byElement[element]);
            }
            Model model = new Model(bones, new ModelMesh[0]);
            if (root.Element("Tag") != null)
            {
                Dictionary<string, object> tag = new Dictionary<string, object>();
                foreach (XElement entry in root.Element("Tag").Elements("Entry"))
                {
                    string typeName = (string)entry.Attribute("Type");
                    Type type = Type.GetType(typeName) ?? AppDomain.CurrentDomain.GetAssemblies()
                        .Select(assembly => assembly.GetType(typeName)).First(found => found != null);
                    XElement value = entry.Elements().FirstOrDefault();
                    tag[(string)entry.Attribute("Key")] = value != null ? new XmlSerializer(type).Deserialize(value.CreateReader())
                        : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : null;
                }
                model.Tag = tag;
            }
            return model;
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
