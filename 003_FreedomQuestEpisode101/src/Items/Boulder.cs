/*
 * A breakable boulder: a hard enough hit during play replaces the scene's Boulder item with five
 * piece items that carry on its motion. The nested collision action holds the state manager and
 * services taken from its owning boulder. The boulder registers that action on its rigid body with
 * the collision action manager whenever Enabled changes.
 */
using System;
using System.Collections.Generic;
using Tools.GameTypes.GameObjects;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Physics;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Scenes;

namespace FreedomQuest.Episode101.Items
{
    class Boulder : Item
    {
        private class CollisionAction : ICollisionAction
        {
            private GameStateManager gameStateManager;
            private GameServices gameServices;
            private DateTime lastTime = DateTime.Now;

            public CollisionAction(Boulder boulder)
            {
                this.gameStateManager = boulder.gameStateManager;
                this.gameServices = boulder.gameServices;
            }

            /// <summary>
            /// Acts only on hit contacts and only during gameplay.
            /// </summary>
            public void Run(ExtendedContactData contact)
            {
                if (contact.CollisionType != ContactType.Hit)
                {
                    return;
                }
                
                if (gameStateManager.CurrentGameState != GameStates.Playing)
                {
                    return;
                }

                Scene scene = gameStateManager.CurrentScene;

                // Looks up the item keyed Boulder in the current scene, not the boulder that owns
                // this action. When the lookup gives null, as after a break has already removed
                // it, the hit is ignored.
                Item boulder = scene.Items["Boulder"];
                if (boulder == null)
                {
                    return;
                }

                // Contact speed must exceed 4.0; a contact velocity of (3, 3, 0) has length about
                // 4.24 and breaks the boulder, while (2, 2, 0), about 2.83, does not.
                if (contact.ContactVelocity.Length() > 4.0f)
                {
                    List<Item> bouldersPieces = new List<Item>();
                    bouldersPieces.Add(gameServices.GameEntityFactory.CreateItem("Boulder_Piece1"));
                    bouldersPieces.Add(gameServices.GameEntityFactory.CreateItem("Boulder_Piece2"));
                    bouldersPieces.Add(gameServices.GameEntityFactory.CreateItem("Boulder_Piece3"));
                    bouldersPieces.Add(gameServices.GameEntityFactory.CreateItem("Boulder_Piece4"));
                    bouldersPieces.Add(gameServices.GameEntityFactory.CreateItem("Boulder_Piece5"));                    
                    foreach (Item item in bouldersPieces)
                    {
                        // Each piece copies the boulder's pose and its linear and angular
                        // velocities, so the pieces carry on the boulder's motion from the point
                        // of impact.
                        item.WorldTransformation = boulder.WorldTransformation;
                        item.RigidBody.LinearVelocity = boulder.RigidBody.LinearVelocity;
                        item.RigidBody.AngularVelocity = boulder.RigidBody.AngularVelocity;
                        item.ThisEnabled = true;
                        scene.Items.Add(item);
                    }
                    
                    // Removed only after all pieces are added, so the boulder and its pieces are
                    // in the scene together until this line runs.
                    gameStateManager.CurrentScene.Items.Remove(boulder);
                }
            }
        }

        private GameStateManager gameStateManager;
        private GameServices gameServices;
        private CollisionAction collisionAction;

        public Boulder(GameObjectData data, GameServices gameServices, GameStateManager gameStateManager)
            : base(data, gameServices)
        {
            this.gameStateManager = gameStateManager;
            this.gameServices = gameServices;

            collisionAction = new CollisionAction(this);

            EnabledChanged += new EventHandler(OnEnabledChanged);
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            // Runs on every Enabled change in either direction, so the action is set again on each
            // toggle and never cleared here.
            gameServices.PhysicsServices.CollisionManager.ActionManager.SetRigidBodyCollisionAction(rigidBody, collisionAction);
        }
    }
}
