/*
 * Fades an item's model in over one second each time the item is enabled, writing the growing
 * opacity into the diffuse colour of every child node's override material.
 */
using System;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using Tools.ContentObjects.GameObjectsPipeline;

namespace FreedomQuest.Episode101.Items
{
    class PortalMap : Item
    {
        #region Fields
        private float opacity;
        #endregion
        #region Constructors
        public PortalMap(GameObjectData data, GameServices gameServices) : base(data, gameServices)
        {
            EnabledChanged += new EventHandler(OnEnabledChanged);
        }
        #endregion
        #region Methods
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            opacity += elapsedTime;
            if (opacity >= 1.0f) return;
            // Updates stop once opacity reaches 1, so the materials keep the value written on the
            // last frame before that.
            foreach(Object3DSceneNode node in this.GraphicalObject.ModelSceneNode.Children)
            {
                // MaterialProperties sits inside a nullable, so it is a struct: it is copied,
                // changed and written back, since changing the copy alone would not reach the
                // node.
                MaterialProperties materialProperties = node.OverrideMaterial.Value;
                materialProperties.MaterialDiffuse = new Vector4(opacity);
                node.OverrideMaterial = materialProperties;
            }
        }
        private void OnEnabledChanged(object sender, EventArgs e)
        {
            if (Enabled) opacity = 0.0f;
        }
        #endregion
    }
}
