/*
 * Keeps a boulder piece item fully visible for five units of elapsed time, fades it out linearly
 * over the next two, then disables it and removes it from the current scene's item list. After the
 * base update, OnUpdate adds to a running time each frame. Once fading has started, it rewrites
 * the diffuse colour in the override material of every child model node.
 */
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.Utilities.Core;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Items;

namespace FreedomQuest.Episode101.Items
{
    /// <summary>
    /// This class represents boulder pieces.
    /// </summary>
    internal class BoulderPiece : Item
    {
        private const float opaqueDuration = 5;
        private const float fadeOutDuration = 2;

        private GameStateManager gameStateManager;
        private GameServices gameServices;
        /// <summary>
        /// Running sum of elapsedTime over every OnUpdate call; it is never reset.
        /// </summary>
        private float time;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoulderPiece"/> class.
        /// </summary>
        /// <param name="data">Element data.</param>
        /// <param name="gameServices">Game services.</param>
        /// <param name="gameStateManager">Game state manager.</param>
        public BoulderPiece(GameObjectData data, GameServices gameServices, GameStateManager gameStateManager) : base(data, gameServices)  
        {
            this.gameStateManager = gameStateManager;
            this.gameServices = gameServices;
        }

        /// <inheritdoc/>
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // After a few seconds, the boulder piece is going to fade away and disappear.
            this.time += elapsedTime;
            float opacity = 1;
            if (this.time < 5)
            {
                opacity = 1;
            }
            else if (this.time < 7)
            {
                // Linear fade over the two units after time 5. For example, at time 6 the opacity
                // is 1 - (1 / 2) = 0.5.
                opacity = 1 - MathHelper.Clamp((this.time - 5) / 2, 0, 1);
            }
            else
            {
                opacity = 0;
            }

            // While the piece is still opaque, the materials are left untouched.
            if (opacity >= 1f)
            {
                return;
            }

            if (opacity > 0)
            {
                foreach (Object3DSceneNode childSceneNode in this.GraphicalObject.ModelSceneNode.Children)
                {
                    // The material is changed on a local value and then assigned back to the node.
                    MaterialProperties materialProperties = childSceneNode.OverrideMaterial.Value;
                    // All four components, alpha included, take the opacity value. Alpha blending
                    // is switched on so the reduced alpha shows.
                    materialProperties.MaterialDiffuse = new Microsoft.Xna.Framework.Vector4(opacity);
                    childSceneNode.OverrideMaterial = materialProperties;
                    childSceneNode.NeedsAlphaBlending = true;
                }
            }
            else
            {
                // At zero opacity the piece is disabled and removed from the scene's items instead
                // of being drawn invisible.
                this.ThisEnabled = false;
                this.gameStateManager.CurrentScene.Items.Remove(this);
            }
        }
    }
}
