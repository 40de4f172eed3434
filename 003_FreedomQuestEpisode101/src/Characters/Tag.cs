/*
 * Holds three episode characters. Tag's eye meshes can switch between two materials. GuardRobot
 * finds its shooting animation function and exposes fired and aware flags. FlyingRobotController
 * is an AI path navigator that leaves its path when it sees or hears the living player, turns in
 * place toward them and shoots once. The controller reads the player and game state from the scene
 * and game state manager it is given, and marks its FlyingRobot as aware or not on each update.
 */
using System;
using System.Collections.Generic;
using FreedomQuest.Common.AI;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;
using FreedomQuest.Episode101.Scenes;
using SyroZo.SceneManagement.RenderableNodes;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.ContentObjects.GameObjectsPipeline.Functions;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Episode101.Characters
{
    class Tag : Character
    {
        private MaterialProperties normalMaterial;
        private MaterialProperties glowingMaterial;
        private bool hasGlowingEyes;
        /// <summary>
        /// Filled by the constructor with each child node picked as an eye; HasGlowingEyes swaps
        /// materials on exactly these nodes.
        /// </summary>
        private List<Object3DSceneNode> eyeSceneNodes = new List<Object3DSceneNode>();

        public Tag(GameObjectData data, GameServices gameServices)
            :base(data, gameServices)
        {
            PhysicalCharacter.CheckForFrontObstructionEnabled = true;

            // Each child of the model node is cast to Object3DSceneNode and its override material
            // is read, so the model must be built that way. A child counts as an eye when the X
            // component of that material's diffuse exceeds 100.
            foreach (var t in GraphicalObject.ModelSceneNode.Children)
            {
                if (((Object3DSceneNode)t).OverrideMaterial.Value.MaterialDiffuse.Value.X > 100)
                {
                    eyeSceneNodes.Add((Object3DSceneNode)t);

                    // glowingMaterial is taken before the diffuse is set to all ones and
                    // normalMaterial after it, and the node keeps the all-ones material, so eyes
                    // start in the normal look that matches hasGlowingEyes being false. With
                    // several eye nodes, both fields end up holding the last node's materials,
                    // which HasGlowingEyes then applies to all of them.
                    MaterialProperties matTemp = ((Object3DSceneNode)t).OverrideMaterial.Value;
                    glowingMaterial = matTemp;
                    matTemp.MaterialDiffuse = new Vector4(1);
                    ((Object3DSceneNode)t).OverrideMaterial = matTemp;
                    normalMaterial = matTemp;
                }
            }
        }

        public bool HasGlowingEyes
        {
            get { return hasGlowingEyes; }
            set
            {
                // Setting the current value again returns early, so materials are only reassigned
                // on a real change.
                if (value == hasGlowingEyes)
                    return;

                hasGlowingEyes = value;

                MaterialProperties tempMat;
                
                if (hasGlowingEyes)
                    tempMat = glowingMaterial;
                else
                    tempMat = normalMaterial;
                
                foreach (var t in eyeSceneNodes)
                    t.OverrideMaterial = tempMat;
            }
        }
    }

    class GuardRobot : Character
    {
        private IFunction shootFunction;
        private bool isAware;
        public GuardRobot(GameObjectData data, GameServices gameServices)
            :base(data, gameServices)
        {
            // Scans all action functions by name, and the last one named ShootAnimationFunction
            // wins; IsGunFired depends on one having been found.
            foreach (var t in ActionManager.Functions)
            {
                if (t.Value.Name == "ShootAnimationFunction")
                    shootFunction = t.Value;
            }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
        }

        internal void FireGun()
        {
            // Plays the Throw body animation once, then falls back to Stand.
            AnimationManager.SetPlayOnceBodyAnimation(Common.Characters.AnimationManagement.BodyAnimations.Throw, Common.Characters.AnimationManagement.BodyAnimations.Stand);
        }

        public bool IsGunFired
        {
            // The gun counts as fired while the shoot function's current value is above zero.
            get { return shootFunction.CurrentValue > 0; }
        }

        public bool IsAware
        {
            get { return isAware; }
            set { isAware = value; }
        }
    }

    class FlyingRobotController : AICharacterPathNavigator
    {
        private WorldModel worldModle;
        private FreedomQuest.Common.Logic.GameStateManager gameStateManager;

        private bool playerHasBeenShot = false;
        private bool isHostile = true;

        /// <summary>
        /// Starts far above the 5 s alert window, so the robot begins on its path rather than
        /// alert.
        /// </summary>
        private float timeFromLastWarning = 1000;

        Scene scene;

        public FlyingRobotController(FlyingRobot character, Scene scene, 
                                            GameServices gameServices, 
                                            FreedomQuest.Common.Logic.GameStateManager gameStateManager)
            :base(character)
        {
            this.scene = scene;
            this.gameStateManager = gameStateManager;
            this.worldModle = new WorldModel(null, gameServices);
        }

        public override void Update(float elapsedTime)
        {
            timeFromLastWarning += elapsedTime;

            bool canSeePlayer = false;
            bool canHearPlayer = false;
            // Sensing only happens while hostile and while the player is alive; otherwise both
            // flags stay false and the robot can only stay alert through the timer.
            if (isHostile && !scene.Characters.PlayerCharacter.GameplayProperties.IsDead)
            {
                canSeePlayer = worldModle.CharacterCanSee(Character, scene.Characters.PlayerCharacter);
                canHearPlayer = worldModle.CharacterCanHear(Character, scene.Characters.PlayerCharacter);
            }

            // Stays alert for 5 s after last noticing the player, but only while in the Playing
            // state. Outside that state it goes back to its path.
            if ((gameStateManager.CurrentGameState == Common.Logic.GameStates.Playing) &&
                (canSeePlayer || canHearPlayer || (timeFromLastWarning < 5)))
            {
                ((FlyingRobot)Character).IsAware = true;

                // Inside the alert window but without sight or hearing, neither the character
                // controller nor the base navigator is updated, so the robot holds still. Example:
                // last noticed at t=10 s, it stands still until about t=15 s, then goes back to
                // its path.
                if (canSeePlayer || canHearPlayer)
                {
                    timeFromLastWarning = 0;

                    // The movement target is the robot's own position turned toward the player, so
                    // it rotates in place rather than approaching.
                    CharacterController.SetMovementTarget(GetTargetFacingTransformation(scene.Characters.PlayerCharacter));
                    CharacterController.Update(elapsedTime);

                    // Fires only once the remaining rotation is under 0.01, when it faces the
                    // player, and only once per controller, since playerHasBeenShot is not reset
                    // in this class. The shot kills outright by setting health to zero.
                    if (Math.Abs(CharacterController.NeededRotation) < 0.01f &&
                        (!playerHasBeenShot))
                    {
                        playerHasBeenShot = true;

                        ((FlyingRobot)Character).FireRayGun(scene.Characters.PlayerCharacter);

                        scene.Characters.PlayerCharacter.GameplayProperties.Health = 0;
                    }
                }
            }
            else
            {
                ((FlyingRobot)Character).IsAware = false;

                base.Update(elapsedTime);
            }
        }

        public Scene Scene
        {
            get { return scene; }
        }

        public bool PlayerHasBeenShot
        {
            get { return playerHasBeenShot; }
        }

        private Matrix GetTargetFacingTransformation(Character targetCharacter)
        {
            // Builds a world matrix from the rotation GetFacing gives between the two rigid body
            // positions, with the robot's current position as translation.
            Quaternion facing = GetFacing(Character.PhysicalCharacter.RigidBody.Position, targetCharacter.PhysicalCharacter.RigidBody.Position);

            Vector3 position = Character.PhysicalCharacter.RigidBody.Position;

            Matrix mat = Matrix.CreateFromQuaternion(facing);
            mat.Translation = position;
            return mat;
        }
    }
} // FreedomQuest.Episode101.Characters
