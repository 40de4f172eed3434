/*
 * Acts as a placeholder item. Whenever it is enabled or disabled, and on every update, it detaches
 * its scene node and takes its rigid body out of the physics world, so it is neither drawn nor
 * collided with.
 */
using System;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Services;
using Tools.ContentObjects.GameObjectsPipeline;

namespace FreedomQuest.Episode101.Items
{
    internal class PortalConnectorPlaceHolder : Item
    {
        private GameServices gameServices;

        public PortalConnectorPlaceHolder(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            this.gameServices = gameServices;
            EnabledChanged += OnEnabledChanged;
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            GraphicalObject.SceneNode.RemoveFromParent();
            if (rigidBody != null)
                gameServices.PhysicsServices.World.RigidBodies.Remove(rigidBody);
        }

        protected override void OnUpdate(float elapsedTime)
        {
            // This repeats every frame, so the node and body are removed again even if something
            // re-adds them.
            GraphicalObject.SceneNode.RemoveFromParent();
            if (rigidBody != null)
                gameServices.PhysicsServices.World.RigidBodies.Remove(rigidBody);

            base.OnUpdate(elapsedTime);
        }
    }
} // FreedomQuest.Episode101.Items
