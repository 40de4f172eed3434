/*
 * Drives a flying robot's ATM visit on top of the base flying-robot behavior. When the robot is
 * more than one second into the last leg of "Robot2Path", Update snaps it to the final waypoint,
 * swaps the ATM item for its in-use version and plays a put-card cut scene, and base updating is
 * suspended until the cut scenes end. Whether the ATM holds Vee picks the follow-up animation, and
 * only the failed case sends the robot down "Robot2ExitPath". The isLeavingATM flag blocks a
 * second trigger while the robot is still on that final leg.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FreedomQuest.Common.Services;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Characters;

using SyroZo.ContentObjects.AnimationPipeline;
using FreedomQuest.Common.Items;
using SyroZo.Utilities;

namespace FreedomQuest.Episode101.Characters
{
    class FlyingRobotWithKeyCardController : FlyingRobotController
    {
        /// <summary>
        /// Keys into the model's animation table; the put animation always plays first and one of
        /// the other two follows it.
        /// </summary>
        const string putKeyCardAnimationName = "CutScene0009";
        const string getKeyCardAnimationName = "CutScene0010";
        const string getKeyCardFailedAnimationName = "CutScene0013";

        GameServices gameServices;

        /// <summary>
        /// True from the trigger until the follow-up animation ends; while set, the base controller
        /// is not updated.
        /// </summary>
        bool isInFrontOfATM;
        /// <summary>
        /// Set when the cut scenes end and cleared only once the robot is no longer heading to the
        /// last waypoint of "Robot2Path", so it cannot retrigger while still parked there.
        /// </summary>
        bool isLeavingATM;

        AnimationController animationController;
        BlendAnimationController blendAnimationController;

        public FlyingRobotWithKeyCardController(FlyingRobotWithKeyCard character, Scene scene, GameServices gameServices, GameStateManager gameStateManager)
            : base(character, scene, gameServices, gameStateManager)
        {
            this.gameServices = gameServices;
        }

        public override void Update(float elapsedTime)
        {
            if((CurrentPath != null) && (CurrentPath.Name == "Robot2Path") &&
                (this.TargetWayPointIndex == CurrentPath.PathWayPoints.Count - 1) &&
                (this.CurrentWayPointTime > 1.0f) && 
                !isInFrontOfATM &&
                !isLeavingATM)
            {
                isInFrontOfATM = true;
                MakeATMInUse();

                // Snapping to the final waypoint transform makes the cut scene start from the ATM
                // spot, whatever position the path interpolation left.
                this.Character.WorldTransformation = CurrentPath.PathWayPoints[CurrentPath.PathWayPoints.Count - 1].Transformation;

                animationController = new AnimationController(this.Character.GraphicalObject.ModelSceneNode.Animations[putKeyCardAnimationName]);
                animationController.IsLooping = false;

                // Blending from a snapshot of the current bone pose, with a blend value of 0.5,
                // eases the model from its flight pose into the cut scene.
                blendAnimationController = new BlendAnimationController(GetBoneTransforms(), animationController, 0.5f);

                Character.AnimationManager.CutSceneAnimation = blendAnimationController;
            }

            if(CurrentPath != null)
            {
                if((CurrentPath.Name != "Robot2Path") ||
                    (this.TargetWayPointIndex != CurrentPath.PathWayPoints.Count - 1))
                {
                    isLeavingATM = false;
                }
            }
            

            if(isInFrontOfATM)
            {
                blendAnimationController.Update(elapsedTime);
                // Ends 0.1 s before the clip's duration, so a non-looping clip of 3.0 s counts as
                // finished once elapsed time reaches 2.9.
                if(animationController.ElapsedTimeInSeconds >= animationController.DurationInSeconds - 0.1f)
                {
                    if(animationController.AnimationSource.Name == putKeyCardAnimationName)
                    {
                        // With Vee in the ATM the robot loses its key card and plays the failed
                        // animation; otherwise it plays the get-card animation.
                        if(this.IsVeeInsideATM)
                        {
                            (this.Character as FlyingRobotWithKeyCard).HasKeyCard = false;
                            this.animationController = new AnimationController(this.Character.GraphicalObject.ModelSceneNode.Animations[getKeyCardFailedAnimationName]);
                            animationController.IsLooping = false;
                            this.blendAnimationController = new BlendAnimationController(GetBoneTransforms(), animationController, 0.5f);

                            Character.AnimationManager.CutSceneAnimation = blendAnimationController;
                        }
                        else
                        {
                            this.animationController = new AnimationController(this.Character.GraphicalObject.ModelSceneNode.Animations[getKeyCardAnimationName]);
                        }
                        animationController.IsLooping = false;
                        this.blendAnimationController = new BlendAnimationController(GetBoneTransforms(), animationController, 0.5f);

                        Character.AnimationManager.CutSceneAnimation = blendAnimationController;
                    }
                    else
                    {
                        isInFrontOfATM = false;
                        isLeavingATM = true;

                        Character.AnimationManager.CutSceneAnimation = null;
                        MakeATMFree();

                        // After the get-card animation the method returns, so no exit behavior
                        // starts and base updating resumes next frame; only the failed animation
                        // leads to "Robot2ExitPath".
                        if(animationController.AnimationSource.Name == getKeyCardAnimationName)
                        {
                            return;
                        }

                        this.RunBehaviorSmoothly(this.Scene.CharacterBehaviors["Robot2ExitPath"]);
                    }
                }
            }
            else
            {
                base.Update(elapsedTime);
            }

        }

        internal void Stop()
        {
            CharacterController.Stop();
        }

        public bool IsUsingATMVee { get; private set; }

        /// <summary>
        /// Replaces whichever ATM item is present with its in-use variant at the same world
        /// transform, checking the normal ATM first; the Items lookups are null-checked, and if
        /// neither name is found nothing changes, IsUsingATMVee included.
        /// </summary>
        private void MakeATMInUse()
        {
            if(this.Scene.Items["ATMNormal"] != null)
            {
                Item itemToRemove = this.Scene.Items["ATMNormal"];
                this.Scene.Items.Remove(itemToRemove);
                Item newItem = gameServices.GameEntityFactory.CreateItem("ATMNormalInUse");
                newItem.WorldTransformation = itemToRemove.WorldTransformation;
                this.Scene.Items.Add(newItem);
                IsUsingATMVee = false;
            }
            else if(this.Scene.Items["ATMVee"] != null)
            {
                Item itemToRemove = this.Scene.Items["ATMVee"];
                this.Scene.Items.Remove(itemToRemove);
                Item newItem = gameServices.GameEntityFactory.CreateItem("ATMVeeInUse");
                newItem.WorldTransformation = itemToRemove.WorldTransformation;
                this.Scene.Items.Add(newItem);
                IsUsingATMVee = true;
            }
        }

        /// <summary>
        /// Reverses MakeATMInUse with the same swap pattern, and clears IsUsingATMVee even when no
        /// in-use item was found.
        /// </summary>
        private void MakeATMFree()
        {
            if(this.Scene.Items["ATMNormalInUse"] != null)
            {
                Item itemToRemove = this.Scene.Items["ATMNormalInUse"];
                this.Scene.Items.Remove(itemToRemove);
                Item newItem = gameServices.GameEntityFactory.CreateItem("ATMNormal");
                newItem.WorldTransformation = itemToRemove.WorldTransformation;
                this.Scene.Items.Add(newItem);
            }
            else if (this.Scene.Items["ATMVeeInUse"] != null)
            {
                Item itemToRemove = this.Scene.Items["ATMVeeInUse"];
                this.Scene.Items.Remove(itemToRemove);
                Item newItem = gameServices.GameEntityFactory.CreateItem("ATMVee");
                newItem.WorldTransformation = itemToRemove.WorldTransformation;
                this.Scene.Items.Add(newItem);
            }
            IsUsingATMVee = false;
        }

        /// <summary>
        /// Copies each bone's current transform into a new array, used as the starting pose of
        /// every blend.
        /// </summary>
        private Matrix[] GetBoneTransforms()
        {
            Matrix[] currentTransforms = new Matrix[Character.GraphicalObject.ModelSceneNode.BonePoses.Count];
            for (int i = 0; i < currentTransforms.Length; i++)
            {
                currentTransforms[i] = Character.GraphicalObject.ModelSceneNode.BonePoses[i].GetCurrentTransform();
            }
            return currentTransforms;
        }

        /// <summary>
        /// True for both the idle and the in-use Vee ATM, since MakeATMInUse has already swapped in
        /// the in-use item by the time Update asks.
        /// </summary>
        private bool IsVeeInsideATM
        {
            get
            {
                return this.Scene.Items["ATMVee"] != null || this.Scene.Items["ATMVeeInUse"] != null;
            }
        }
    }
}
