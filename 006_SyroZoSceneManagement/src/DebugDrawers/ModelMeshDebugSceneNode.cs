/*
 * Draws the bounding box of one mesh of a model as yellow lines that follow that mesh's bone.
 * Setting ModelSceneNode resets the mesh index to 0 and sizes the pose buffer. Update looks up the
 * mesh's bone and takes the axis-aligned box of the child node at MeshIndex. It then transforms
 * the box's edge list by that bone's absolute transform, and Render draws the resulting list.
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
    public class ModelMeshDebugSceneNode : SceneNode, IRenderable, IAnimated
    {
        public ModelMeshDebugSceneNode(SceneManager sceneManager)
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

                meshIndex = 0;
                if (modelSceneNode != null)
                    pose = new Matrix[modelSceneNode.BonePoses.Count];
            }
        }

        int meshIndex;
        public int MeshIndex
        {
            get { return meshIndex; }
            set
            {
                // The index addresses the model's Children, so it must lie in 0 to Children.Count
                // - 1.
                if (value < 0 || value >= modelSceneNode.Children.Count)
                    throw new ArgumentOutOfRangeException();
                
                meshIndex = value;
            }
        }

        List<Vector3> linePoints;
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

            modelSceneNode.BonePoses.CopyAbsoluteTransformsTo(pose);
            // GetMeshBoneIndex maps the mesh index to a bone, and that bone's absolute transform
            // positions the box.
            Matrix trackTransform = pose[modelSceneNode.GetMeshBoneIndex(meshIndex)];

            BoundingBox boundingBox;

            // A child that is not a StaticMeshSceneNode is handled as a SkinnedMeshSceneNode; both
            // expose their bounding volume as an axis-aligned box taken before any transform.
            if (modelSceneNode.Children[meshIndex] is StaticMeshSceneNode)
            {
                StaticMeshSceneNode staticMeshSceneNode = modelSceneNode.Children[meshIndex] as StaticMeshSceneNode;
                boundingBox = (staticMeshSceneNode.StaticMesh.BoundingVolume as AxisAlignedBoundingBoxVolume).BoundingBox;
            }
            else
            {
                SkinnedMeshSceneNode skinnedMeshSceneNode = modelSceneNode.Children[meshIndex] as SkinnedMeshSceneNode;
                boundingBox = (skinnedMeshSceneNode.SkinnedMesh.BoundingVolume as AxisAlignedBoundingBoxVolume).BoundingBox;
            }
            
            // A fresh list is built each frame from the box's edge line list, then every point is
            // moved by the bone transform, so the box turns and moves with the bone.
            linePoints = new List<Vector3>(BoundingBoxExtension.GetEdgeLineList(boundingBox));
            for (int i = 0; i < linePoints.Count; i++)
                linePoints[i] = Vector3.Transform(linePoints[i], trackTransform);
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

            renderingSet.RenderServices.LineRenderer.DrawLine(linePoints, linePoints.Count, Color.Yellow, true);

            return 0;
        }
    }
}
