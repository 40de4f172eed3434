#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;
using System;
#endregion

namespace SyroZo.SceneManagement.RenderableNodes
{
    /// <summary>
    /// Decomposes a given model into a tree structure according in a SceneManager instance.
    /// </summary>
    public class ModelDecompositor
    {
        #region Public Methods

        /// <summary>
        /// Decomposes the given model into a scene node structure.
        /// </summary>
        /// <param name="model">The model to decompose.</param>
        /// <param name="sceneManager">The scene manager to be used in building the new tree.</param>
        /// <returns>The root node of the decomposited model tree.</returns>
        public static SceneNode Decompose(Model model, SceneManager sceneManager)
        {
            // Absolute bone transforms are copied once, so each mesh gets its full world matrix
            // and not one relative to its parent.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            SceneNode modelNode = new SceneNode(sceneManager);
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                StaticMeshSceneNode meshNode = new StaticMeshSceneNode(sceneManager);
                meshNode.StaticMesh = new StaticMesh(model.Meshes[i]);

                meshNode.WorldTransformation = transforms[model.Meshes[i].ParentBone.Index];

                // The mesh takes the name of the nearest named bone, walking up toward the root.
                // If no bone is named, the node keeps its default name.
                ModelBone bone = model.Meshes[i].ParentBone;
                while (bone != null)
                {
                    if (!string.IsNullOrEmpty(bone.Name))
                    {
                        meshNode.Name = bone.Name;
                        break;
                    }
                    bone = bone.Parent;
                }

                modelNode.Children.Add(meshNode);
            }
            return modelNode;
        } 
        #endregion
    }
}
