/*
 * Draws a model's skeleton as yellow line segments joining each bone to its children. Render
 * rebuilds the segment list on every call. UpdateVertices copies the absolute bone transforms,
 * then walks the hierarchy from each root bone through AddLineToChildren, which appends one pair
 * of points per parent-child link.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.Utilities;

namespace SyroZo.SceneManagement.DebugDrawers
{
    public class ModelDebugSceneNode : SceneNode, IRenderable
    {
        public ModelDebugSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
        }

        ModelSceneNode model;
        public ModelSceneNode Model
        {
            get { return model; }
            set 
            { 
                model = value;
            }
        }

        RenderInstance request;

        List<Vector3> vertices;
        Matrix[] pose;

        bool renderEnabled = true;
        public bool RenderEnabled
        {
            get { return renderEnabled; }
            set { renderEnabled = value; }
        }

        public void RegisterForRendering(IRenderWorkingSet renderingSet)
        {
            // No request is queued while no model is assigned.
            if (model == null)
                return;

            if (request == null)
                request = new RenderInstance(this, RenderPass.Debug, "Line", null);
            renderingSet.RegisterForRendering(request);
        }

        public int Render(IRenderWorkingSet renderingSet)
        {
            if (model == null)
                return 0;

            UpdateVertices();

            SceneManager.RenderServices.LineRenderer.DrawLine(vertices, vertices.Count, Color.Yellow, false);

            return 0;
        }

        private void UpdateVertices()
        {
            if (model == null)
                return;

            // A new pose array and vertex list are allocated on each call, so a change in bone
            // count between frames is picked up.
            pose = new Matrix[model.BonePoses.Count];
            model.BonePoses.CopyAbsoluteTransformsTo(pose);

            this.vertices = new List<Vector3>();
            foreach (BonePose bonePose in model.BonePoses)
            {
                // Only root bones start a walk; every other bone is reached through its parent's
                // Children.
                if (bonePose.Parent == null)
                    AddLineToChildren(bonePose);
            }
        }

        private void AddLineToChildren(BonePose bonePose)
        {
            Vector3 boneTranslation = pose[bonePose.Index].Translation;

            // Appends a line-list pair per child and recurses: a root A with child B, and B with
            // child C, gives [A, B, B, C], which is two segments.
            foreach (BonePose child in bonePose.Children)
            {
                vertices.Add(boneTranslation);
                vertices.Add(pose[child.Index].Translation);

                AddLineToChildren(child);
            }
        }
    }
}
