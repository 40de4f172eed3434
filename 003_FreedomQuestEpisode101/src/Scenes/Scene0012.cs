/*
 * Runs a scene where a guard robot follows a path and Tag can push a wagon back and forth along a
 * straight track. On entry the two dummy wagon objects are hidden and serve only as the track's
 * end transforms; the real wagon is reused, or created at the first end. Each update moves the
 * wagon by interpolating between those transforms while Tag pushes it. The scene exits through
 * entry 4 on foot, or through entry 3 once the exit push button has been used.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using SyroZo.SceneManagement;
using SyroZo.SceneManagement.PostEffects;
using SyroZo.UI.Forms;
using SyroZo.Utilities;

using Tools.GameTypes.Story.StoryActions;
using Tools.ContentObjects.GameScenesPipeline;

using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Characters.AnimationManagement;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Episode101.Characters;
using FreedomQuest.Common.Physics;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Story;

namespace FreedomQuest.Episode101.Scenes
{
    partial class Scene0012 : BaseScene
    {
        #region Fields...

        private const string wagonMovementVariableName = "WagonMovement";

        /// <summary>
        /// Seconds of pushing needed to move the wagon from one end of the track to the other.
        /// </summary>
        private float wagonReachDuration = 10.0f;

        private GuardRobotController guardRobotController;

        private SceneGameObject dummyWagon1;
        private SceneGameObject dummyWagon2;
        private Wagon wagon;

        /// <summary>
        /// Position along the track, from 0 at dummyWagon1 to 1 at dummyWagon2.
        /// </summary>
        private float wagonTotalMovement;

        /// <summary>
        /// Set when the exit push button is used; CheckForExiting then leaves through entry 3.
        /// </summary>
        private bool isExitingThroughGate;

        #endregion // Fields...

        #region Construction...

        public Scene0012(string sceneId)
            : base(sceneId)
        {
        }


        #endregion // Construction...

        #region Overriden methods...

        public override void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            base.PrepareForEntering(sceneExitingData);

            // Subscribed on every entry, which makes a new scene; the handler lets go once this
            // scene is no longer the current one.
            GameStateManager.NavigationManager.AnInteractionOccured += OnAnInteractionOccured;

            Character guardRobot = Characters["GuardRobot"];
            if (guardRobot != null)
            {
                // The controller exists only when the scene has a GuardRobot character, and it
                // restarts the GuardRobotPath behaviour from its beginning on each entry.
                guardRobotController = new GuardRobotController(guardRobot, this, GameServices);
                guardRobotController.RunBehaviorFromStart(CharacterBehaviors["GuardRobotPath"]);
            }

            //Create the moving wagon...

            foreach (SceneGameObject obj in SceneGameObjects)
            {
                // The first dummy found becomes the start of the track and any later one the end;
                // with more than two, the last one found is the end.
                if (obj.ItemProperties.Id == "Scene0011_DummyWagon")
                {
                    if (dummyWagon1 == null)
                    {
                        dummyWagon1 = obj;
                    }
                    else
                    {
                        dummyWagon2 = obj;
                    }
                }
            }

            if (dummyWagon1 != null && dummyWagon2 != null)
            {
                dummyWagon1.ThisEnabled = false;
                dummyWagon2.ThisEnabled = false;

                // An existing wagon keeps its current transform; only a newly created wagon is
                // placed at the start.
                wagon = SceneGameObjects["Scene0011_Wagon"] as Wagon;
                if (wagon == null)
                {
                    wagon = GameServices.GameEntityFactory.CreateSceneGameObject("Scene0011_Wagon") as Wagon;
                    wagon.WorldTransformation = dummyWagon1.WorldTransformation;
                    wagon.ThisEnabled = true;
                    SceneGameObjects.Add(wagon);
                }
            }
            else
            {
                throw new ApplicationException("There must be 2 dummy wagons in Scene0011.");
            }

            //Initialize beetles for shooting...

            SceneGameObject sceneCarrier = SceneGameObjects["Scene0011"];
            
            InitializeBeetles(GetRayOccluders(sceneCarrier));
        }

        public override bool CheckForExiting(SceneExitingData sceneExitingData)
        {
            // Walking out through entry 4 is checked first; the gate exit through entry 3 needs
            // only the flag and no position test.
            if (Entries["4"].IsExitingThroughThis(Characters.PlayerCharacter))
            {
                sceneExitingData.UsedSceneEntryProperties = Entries["4"].SceneEntryProperties;
                sceneExitingData.CharactersExitingTheScene.Clear();
                sceneExitingData.CharactersExitingTheScene.Add(Characters.PlayerCharacter);
                return true;
            }
            else if (isExitingThroughGate)
            {
                sceneExitingData.UsedSceneEntryProperties = Entries["3"].SceneEntryProperties;
                sceneExitingData.CharactersExitingTheScene.Clear();
                sceneExitingData.CharactersExitingTheScene.Add(Characters.PlayerCharacter);
                return true;
            }

            return false;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            UpdateBeetles(elapsedTime);

            // The guard robot is no longer updated once it is dead.
            if (guardRobotController != null && !guardRobotController.IsDead)
            {
                guardRobotController.Update(elapsedTime);
            }

            // Tag and the wagon are used here without null checks; PrepareForEntering throws
            // unless the track was set up.
            Tag tag = Characters["Tag"] as Tag;

            //Update the movement of the wagon...
            if (tag.PhysicalCharacter.IsObstructed && tag.AnimationManager.BodyAnimation == BodyAnimations.Push)
            {
                // Only a push against the wagon's own rigid body moves it; any other obstruction,
                // or no push, clears IsBeingPushed.
                if (tag.PhysicalCharacter.ObstructionRigidBody == wagon.RigidBody)
                {
                    // The dot product of the wagon's local X axis and Tag's local Z axis picks the
                    // direction. Above 0.5 pushes toward dummyWagon2 and below -0.5 back toward
                    // dummyWagon1. In between, nothing moves and IsBeingPushed keeps its last
                    // value.
                    Vector3 wagonDir = Vector3.TransformNormal(Vector3.UnitX, wagon.WorldTransformation);
                    Vector3 tagDir = Vector3.TransformNormal(Vector3.UnitZ, tag.WorldTransformation);

                    if (Vector3.Dot(wagonDir, tagDir) > 0.5f)
                    {
                        // Each frame adds elapsed / 10, e.g. 0.1 s adds 0.01, so 10 s of steady
                        // pushing covers the whole track. A step that would pass 1 is not taken,
                        // so the wagon stops within one step of the end.
                        if (wagonTotalMovement + elapsedTime / wagonReachDuration <= 1.0f)
                        {
                            wagonTotalMovement += (elapsedTime / wagonReachDuration);

                            // Matrix.Lerp blends every element of the two end transforms, giving
                            // the wagon's pose at the current progress.
                            Matrix newWorldTransformation = Matrix.Lerp(dummyWagon1.WorldTransformation, dummyWagon2.WorldTransformation, wagonTotalMovement);
                            wagon.WorldTransformation = newWorldTransformation;

                            wagon.IsBeingPushed = true;
                        }
                        else
                        {
                            wagon.IsBeingPushed = false;
                        }
                    }
                    else if (Vector3.Dot(wagonDir, tagDir) < -0.5f)
                    {
                        // The same step backward, which is skipped if it would take progress below
                        // 0.
                        if (wagonTotalMovement - elapsedTime / wagonReachDuration >= 0f)
                        {
                            wagonTotalMovement -= (elapsedTime / wagonReachDuration);

                            Matrix newWorldTransformation = Matrix.Lerp(dummyWagon1.WorldTransformation, dummyWagon2.WorldTransformation, wagonTotalMovement);
                            wagon.WorldTransformation = newWorldTransformation;

                            wagon.IsBeingPushed = true;
                        }
                        else
                        {
                            wagon.IsBeingPushed = false;
                        }
                    }
                }
                else
                {
                    wagon.IsBeingPushed = false;
                }
            }
            else
            {
                wagon.IsBeingPushed = false;
            }
        }

        #endregion // Overriden methods...

        #region Private methods...
        
        private void OnAnInteractionOccured(object sender, InteractionEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.NavigationManager.AnInteractionOccured -= OnAnInteractionOccured;
                return;
            }

            if (e.Interaction == Interactions.UseObjectInWorld && e.InteractableObject is Item)
            {
                // Item ids are compared upper-cased, so the button id matches in any letter case.
                switch ((e.InteractableObject as Item).ItemProperties.Id.ToUpper())
                {
                    case "ACTIVATEDEXITPUSHBUTTON" :
                        isExitingThroughGate = true;
                        break;
                }
            }
        }

        #endregion // Private methods...
    }
}
