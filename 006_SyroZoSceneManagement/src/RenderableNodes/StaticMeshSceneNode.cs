/*
 * Draws an IStaticMesh at the node's world transformation and keeps a world-space bounding box for
 * it. Render brackets the mesh draw with the base class's shared-parameter setup and reset, and
 * returns the number of faces drawn.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.EffectManagement;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.RenderableNodes
{
    public class StaticMeshSceneNode : Object3DSceneNode
    {
        public StaticMeshSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
        }

        IStaticMesh staticMesh;
        public IStaticMesh StaticMesh
        {
            get { return staticMesh; }
            set
            {
                staticMesh = value;
                // The mesh's own material becomes the node's starting override, so per-node
                // changes begin from it; the bounds are recomputed for the new mesh, or cleared
                // for null.
                if (staticMesh != null)
                    OverrideMaterial = staticMesh.Material;
                UpdateBoundingVolume();
            }
        }

        public override int Render(IRenderWorkingSet renderingSet)
        {
            if (!CanBeRendered)
                return 0;

            SetSharedParameters(renderingSet);

            // The shadow pass draws without an override material.
            if (renderingSet.CurrentRenderPass == RenderPass.Shadow)
                staticMesh.Render(renderingSet, WorldTransformation, null);
            else
                staticMesh.Render(renderingSet, WorldTransformation, OverrideMaterial);

            ResetParameters(renderingSet);

            return staticMesh.NumberOfFaces;
        }

        AxisAlignedBoundingBoxVolume boundingVolume;

        protected override void UpdateBoundingVolume()
        {
            if (staticMesh == null)
            {
                SetBoundingVolume(null);
                return;
            }

            // The mesh's box is transformed by the world transformation; the volume instance is
            // created once and then updated in place.
            Microsoft.Xna.Framework.BoundingBox boundingBox = ((AxisAlignedBoundingBoxVolume)staticMesh.BoundingVolume).BoundingBox;
            boundingBox = boundingBox.Transform(WorldTransformation);
            if (boundingVolume == null)
            {
                boundingVolume = new AxisAlignedBoundingBoxVolume(boundingBox);
            }
            else
            {
                boundingVolume.BoundingBox = boundingBox;
            }

            SetBoundingVolume(boundingVolume);
        }

        const String effectName = "StaticMesh";

        protected override String EffectName
        {
            get { return effectName; }
        }

        protected override bool CanBeRendered
        {
            get { return (staticMesh != null); }
        }
    }
}
