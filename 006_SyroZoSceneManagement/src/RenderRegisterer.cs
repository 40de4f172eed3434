/*
 * Collects the render instances of one working set into per-pass lists, culls them as they arrive
 * and orders them before drawing. RegisterForRendering drops shadow and UI items for a non-primary
 * owner, applies the pass-specific cull and appends to a list created on first use. PreProcess
 * sorts the background UI, solid, transparent and UI lists, GetObjectsInPass hands out the live
 * lists, and Clear empties them for the next frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SyroZo.Utilities;

namespace SyroZo.SceneManagement
{
    /// <summary>
    /// Register all rendering objects with their rendering parameters at specific RenderPases.
    /// </summary>
    class RenderRegisterer
    {
        #region Fields

        PrimaryRenderWorkingSet owner;
        /// <summary>
        /// Keyed by the integer value of RenderPass; a pass gets an entry only after its first
        /// accepted instance.
        /// </summary>
        Dictionary<int, List<RenderInstance>> renderableObjects = new Dictionary<int, List<RenderInstance>>();

        #endregion

        #region Constructor

        public RenderRegisterer(PrimaryRenderWorkingSet owner)
        {
            this.owner = owner;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shadow items are culled by IsCulled anyway; the early exit additionally keeps UI items
        /// out of a non-primary set.
        /// </summary>
        public void RegisterForRendering( RenderInstance renderParameters )
        {
            // If this is a secondary render, ignore shadow casters and UI
            if (!owner.IsPrimary )
                if (renderParameters.RenderPass == RenderPass.Shadow ||
                    renderParameters.RenderPass == RenderPass.UI)
                    return;

            if (IsCulled(renderParameters))
                return;

            List<RenderInstance> renderList = null;
            // TryGetValue leaves renderList null on a miss, which triggers creation of the list.
            renderableObjects.TryGetValue((int)renderParameters.RenderPass, out renderList);

            if (renderList == null)
            {
                renderList = new List<RenderInstance>();
                renderableObjects[(int)renderParameters.RenderPass] = renderList;
            }

            renderList.Add(renderParameters);
        }

        /// <summary>
        /// Each sort skips a missing or too short list.
        /// </summary>
        public void PreProcess()
        {
            SortBackgroundUIObjects();
            SortSolidObjects();
            SortTransparentObjects();
            SortUIObjects();
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, or null when nothing was ever accepted for
        /// that pass.
        /// </summary>
        public List<RenderInstance> GetObjectsInPass(RenderPass pass)
        {
            List<RenderInstance> result = null;
            renderableObjects.TryGetValue((int)pass, out result);
            return result;
        }

        /// <summary>
        /// Lists and keys remain, so later frames reuse the same list objects and passes seen
        /// before return an empty list rather than null.
        /// </summary>
        public void Clear()
        {
            foreach (var p in renderableObjects)
                p.Value.Clear();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sky, Debug, BackgroundUI and UI are never culled; Solid, Transparent and Particle are
        /// tested against the camera view; Shadow is always culled. Any other pass value raises an
        /// exception.
        /// </summary>
        private bool IsCulled(RenderInstance renderParameters)
        {
            switch (renderParameters.RenderPass)
            {
                case RenderPass.Sky:
                    return false;
                case RenderPass.Shadow:
                    return true; //When rendering a scene it'll register shadow objects, but this is an actor objects so for now we ignore 'em
                case RenderPass.Solid:
                    return Is3DObjectCulled( renderParameters.RenderableObject );
                case RenderPass.Transparent:
                    return Is3DObjectCulled(renderParameters.RenderableObject);
                case RenderPass.Debug:
                    return false;
                case RenderPass.Particle:
                    return Is3DObjectCulled(renderParameters.RenderableObject);
                case RenderPass.BackgroundUI:
                    return false;
                case RenderPass.UI:
                    return false;
            }
            throw new ApplicationException("Invalid render pass.");
        }

        private bool Is3DObjectCulled(IRenderable renderableObject)
        {
            SceneNode renderableObjectNode = renderableObject as SceneNode;
            
            if (renderableObjectNode == null)
                return true; // We only accept SceneNode derived objects

            // Culled when the bounding volume is not inside the owner's camera view; non-SceneNode
            // renderables are always culled.
            return !renderableObjectNode.BoundingVolume.IsInsideView(owner.Camera);
        }

        private void SortBackgroundUIObjects()
        {
            List<RenderInstance> uiObjects = GetObjectsInPass(RenderPass.BackgroundUI);

            if (uiObjects == null || uiObjects.Count < 2)
                return;

            uiObjects.Sort(new UIObjectComparer());
        }

        private void SortSolidObjects()
        {
            List<RenderInstance> solidObjects = GetObjectsInPass(RenderPass.Solid);

            if (solidObjects == null || solidObjects.Count < 2)
                return;

            solidObjects.Sort(new SolidObjectComparer());
        }

        private void SortTransparentObjects()
        {
            List<RenderInstance> transparentObjects = GetObjectsInPass(RenderPass.Transparent);

            // Unlike the other sorts this also runs for a single item, so its
            // DistanceSquareToCamera is still filled in.
            if (transparentObjects == null || transparentObjects.Count == 0)
                return;

            // calculate distance to observer.
            for (int i = 0; i < transparentObjects.Count; i++)
            {
                // The cast holds because Is3DObjectCulled already rejected any non-SceneNode in
                // this pass.
                Vector3 middlePoint = ( transparentObjects[i].RenderableObject as SceneNode ).BoundingVolume.Center;
                transparentObjects[i].DistanceSquareToCamera = ( owner.Camera.Position - middlePoint ).LengthSquared();
            }

            // sort
            if (transparentObjects.Count > 1)
                transparentObjects.Sort(new TransparentObjectComparer());
        }

        private void SortUIObjects()
        {
            List<RenderInstance> uiObjects = GetObjectsInPass(RenderPass.UI);

            if (uiObjects == null || uiObjects.Count < 2)
                return;

            uiObjects.Sort(new UIObjectComparer());
        }

        #endregion

        #region Sort Routines

        /// <summary>
        /// Case-insensitive, so effect names differing only in case compare as equal here.
        /// </summary>
        private static int CompareEffects(string effectName1, string effectName2)
        {
            return String.Compare(effectName1, effectName2, true);
        }

        /// <summary>
        /// Groups by effect name first, then orders by descending squared distance, so the farthest
        /// objects come first within an effect.
        /// </summary>
        public class TransparentObjectComparer : IComparer<RenderInstance>
        {
            /// <summary>
            /// Example within one effect: x at squared distance 9 and y at 4 gives 4.CompareTo(9) =
            /// -1, so x sorts first. Pairs where either renderable is not IComparable compare as
            /// equal and get no distance order.
            /// </summary>
            public int Compare(RenderInstance x, RenderInstance y)
            {
                // Are they the same ? probably not possible to have in a transparent list, but still
                if (x.RenderableObject == y.RenderableObject)
                    return 0;

                // Are of them effects different ?
                if (x.EffectName != y.EffectName)
                {
                    return CompareEffects(x.EffectName, y.EffectName); // we can't make assumtions here
                }
                
                // Check if they are comparables
                // In the transparent list, we can order everything using distances.
                if (!(x.RenderableObject is IComparable) || !(y.RenderableObject is IComparable))
                {
                    return 0;
                }

                // Finally order them based on distance to camera
                return y.DistanceSquareToCamera.CompareTo(x.DistanceSquareToCamera);
            }
        }

        public class SolidObjectComparer : IComparer<RenderInstance>
        {
            /// <summary>
            /// Groups solids by effect name only; within one effect the order is left to the sort.
            /// </summary>
            public int Compare(RenderInstance x, RenderInstance y)
            {
                if (x.RenderableObject == y.RenderableObject)
                    return 0;

                // Effect are in the order of speed so set by them
                if (x.EffectName != y.EffectName)
                {
                    return CompareEffects(x.EffectName, y.EffectName);
                }

                return 0;
            }
        }

        /// <summary>
        /// Sorts by ascending ZOrder; if either instance is not a UISceneNode the pair compares as
        /// equal.
        /// </summary>
        public class UIObjectComparer : IComparer<RenderInstance>
        {
            public int Compare(RenderInstance x, RenderInstance y)
            {
                // Are they the same ?
                if (x.RenderableObject == y.RenderableObject)
                    return 0;

                // Compare their zOrders
                RenderableNodes.UISceneNode renderableObjectUIX = x.RenderableObject as RenderableNodes.UISceneNode;
                RenderableNodes.UISceneNode renderableObjectUIY = y.RenderableObject as RenderableNodes.UISceneNode;
                
                if (renderableObjectUIX == null)
                    return 0;

                if (renderableObjectUIY == null)
                    return 0;

                return renderableObjectUIX.ZOrder.CompareTo(renderableObjectUIY.ZOrder);
            }
        }

        #endregion
    }
}
