/*
 * Draws a small coordinate-axis gizmo at one bone of a model in the debug render pass. Setting
 * ModelSceneNode picks the model and resets the bone to index 0. Update reads that bone's absolute
 * transform and uses it to place three short axis segments, and Render draws them.
 * RegisterForRendering queues one cached RenderInstance for the line effect, so Update has to run
 * before Render for the points to match the current pose.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.Utilities;

namespace SyroZo.SceneManagement.DebugDrawers
{
    public class ModelBoneDebugSceneNode : SceneNode, IRenderable, IAnimated
    {
        public ModelBoneDebugSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
        }

        ModelSceneNode modelSceneNode;
        public ModelSceneNode ModelSceneNode
        {
            get { return modelSceneNode; }
            set 
            { 
                modelSceneNode = value;

                // Resizes the pose buffer to the new model's bone count and resets the index, so
                // an index left over from another model can't exceed it; a null model keeps the
                // old buffer.
                boneIndex = 0;
                if (modelSceneNode != null)
                    pose = new Matrix[modelSceneNode.BonePoses.Count];
            }
        }

        int boneIndex;
        public int BoneIndex
        {
            get { return boneIndex; }
            set
            {
                // Valid indices run from 0 to BonePoses.Count - 1, so a model with 5 bones accepts
                // 0 through 4.
                if (value < 0 || value >= modelSceneNode.BonePoses.Count)
                    throw new ArgumentOutOfRangeException();
                
                boneIndex = value;
            }
        }

        Vector3[] xLinePoints = new Vector3[2];
        Vector3[] yLinePoints = new Vector3[2];
        Vector3[] zLinePoints = new Vector3[2];
        Matrix[] pose;

        RenderInstance request;

        bool renderEnabled = true;

        public bool UpdateEnabled
        {
            get { return true; }
        }

        public void Update(float elapsedTime)
        {
            if (modelSceneNode == null)
                return;

            // Refreshes the absolute bone transforms each frame into the array that was sized when
            // the model was assigned.
            modelSceneNode.BonePoses.CopyAbsoluteTransformsTo(pose);
            Matrix boneTransform = pose[boneIndex];

            // Each axis segment is 0.1 units long before the bone's transform, scale included, is
            // applied.
            float lineLength = 0.1f;

            xLinePoints[0] = Vector3.Zero;
            xLinePoints[1] = new Vector3(lineLength, 0, 0);
            yLinePoints[0] = Vector3.Zero;
            yLinePoints[1] = new Vector3(0, lineLength, 0);
            zLinePoints[0] = Vector3.Zero;
            zLinePoints[1] = new Vector3(0, 0, lineLength);

            // Both endpoints go through the same matrix: the origin lands on the bone position and
            // the tip lies along the bone's local X, Y or Z axis.
            for (int i = 0; i < 2; i++)
            {
                xLinePoints[i] = Vector3.Transform(xLinePoints[i], boneTransform);
                yLinePoints[i] = Vector3.Transform(yLinePoints[i], boneTransform);
                zLinePoints[i] = Vector3.Transform(zLinePoints[i], boneTransform);
            }
        }

        public bool RenderEnabled
        {
            get { return renderEnabled; }
            set { renderEnabled = value; }
        }

        public void RegisterForRendering(IRenderWorkingSet renderingSet)
        {
            if (request == null)
                request = new RenderInstance(this, RenderPass.Debug, "Line", null);
            renderingSet.RegisterForRendering(request);
        }

        public int Render(IRenderWorkingSet renderingSet)
        {
            if (modelSceneNode == null)
                return 0;

            // Each axis is drawn twice: first in a translucent colour (alpha 64) with the last
            // argument false, then in full colour with it true.
            renderingSet.RenderServices.LineRenderer.DrawLine(xLinePoints, xLinePoints.Length, new Color(255, 0, 0, 64), false);
            renderingSet.RenderServices.LineRenderer.DrawLine(yLinePoints, yLinePoints.Length, new Color(0, 255, 0, 64), false);
            renderingSet.RenderServices.LineRenderer.DrawLine(zLinePoints, zLinePoints.Length, new Color(0, 0, 255, 64), false);

            renderingSet.RenderServices.LineRenderer.DrawLine(xLinePoints, xLinePoints.Length, Color.Red, true);
            renderingSet.RenderServices.LineRenderer.DrawLine(yLinePoints, yLinePoints.Length, Color.Green, true);
            renderingSet.RenderServices.LineRenderer.DrawLine(zLinePoints, zLinePoints.Length, Color.Blue, true);
            
            return 0;
        }
    }
}
