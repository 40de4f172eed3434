namespace FreedomQuest.Common.Characters.AnimationManagement
{
    using System.Collections.Generic;

    using SyroZo.ContentObjects.AnimationPipeline;
    using SyroZo.SceneManagement.RenderableNodes;
    using SyroZo.Utilities.Core;

    using Tools.GameTypes.GameObjects.Characters;

    /// <summary>
    /// Manages the character's animations.
    /// </summary>
    public class CharacterAnimationManager
    {
        /// <summary>
        /// The character's scene node.
        /// </summary>
        private ModelSceneNode modelSceneNode;

        /// <summary>
        /// The animation mapping of the character.
        /// </summary>
        private AnimationMapping animationMapping;

        /// <summary>
        /// Cut scene animation.
        /// </summary>
        private IAnimationController cutSceneAnimation;

        /// <summary>
        /// The body animation.
        /// </summary>
        private BodyAnimations bodyAnimation;

        /// <summary>
        /// The facial expression.
        /// </summary>
        private FacialExpressions facialExpression;

        /// <summary>
        /// Whether is talking.
        /// </summary>
        private bool isTalking;

        /// <summary>
        /// Look at target.
        /// </summary>
        private IObject3D lookAtTarget;

        /// <summary>
        /// The current hand state.
        /// </summary>
        private HandStates currentHandState;

        /// <summary>
        /// The loop body animation to be played next.
        /// </summary>
        private BodyAnimations? loopBodyAnimationToBePlayedNext = null;

        /// <summary>
        /// Previous body animation.
        /// </summary>
        private BodyAnimations previousBodyAnimation;

        /// <summary>
        /// Time to blend between idle and talk animations.
        /// </summary>
        private float blendDuration = 0.25f;

        /// <summary>
        /// Saves the animation controllers for restoring later.
        /// </summary>
        private Dictionary<BonePose, IAnimationController> savedAnimationControllers = new Dictionary<BonePose, IAnimationController>();

        /// <summary>
        /// The hand animation controller.
        /// </summary>
        private HandAnimationController handController;

        /// <summary>
        /// The head tracker animation controller.
        /// </summary>
        private HeadTrackerAnimationController headTrackerController;

        /// <summary>
        /// The facial animation controller.
        /// </summary>
        private FacialAnimationController facialController;

        /// <summary>
        /// The body animation controller.
        /// </summary>
        private BodyAnimationController bodyController;

        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterAnimationManager"/> class.
        /// </summary>
        /// <param name="modelSceneNode">The character's scene node.</param>
        /// <param name="animationMapping">The animation mapping of the character.</param>
        public CharacterAnimationManager(ModelSceneNode modelSceneNode, AnimationMapping animationMapping)
        {
            // The scene node and mapping must be set before the controllers are built, since
            // building reads both.
            this.modelSceneNode = modelSceneNode;
            this.animationMapping = animationMapping;

            // Order matters: the controllers must be assigned to bones before they are saved, so
            // that clearing a cut scene restores these assignments and not the node's defaults.
            this.InitializeAnimationControllers();
            this.SaveAnimationControllers();
        }

        /// <summary>
        /// Gets the animation controllers of a body animation.
        /// </summary>
        /// <param name="bodyAnimation">The body animation.</param>
        /// <returns>The animation controllers.</returns>
        public List<AnimationController> GetBodyAnimationControllers(BodyAnimations bodyAnimation)
        {
            return this.bodyController.GetAnimationControllers(bodyAnimation);
        }

        /// <summary>
        /// Resets the animations.
        /// </summary>
        public void Reset()
        {
            // Clearing through the property restores each bone's saved controller.
            this.CutSceneAnimation = null;

            this.loopBodyAnimationToBePlayedNext = null;
            this.bodyAnimation = BodyAnimations.Stand;
            this.bodyController.Reset();

            this.facialExpression = FacialExpressions.Normal;
            this.isTalking = false;

            this.lookAtTarget = null;

            this.currentHandState = HandStates.Other;
        }

        /// <summary>
        /// Gets or sets the cut scene animation.
        /// </summary>
        public IAnimationController CutSceneAnimation
        {
            get
            {
                return this.cutSceneAnimation;
            }

            set
            {
                // Setting a cut scene hands every bone to that one controller; setting null
                // restores each bone's saved controller, so the saved map must hold every bone in
                // BonePoses or the lookup throws.
                this.cutSceneAnimation = value;

                if (this.cutSceneAnimation != null)
                {
                    foreach (BonePose bonePose in this.modelSceneNode.BonePoses)
                    {
                        bonePose.CurrentController = this.cutSceneAnimation;
                    }
                }
                else
                {
                    foreach (BonePose bonePose in this.modelSceneNode.BonePoses)
                    {
                        bonePose.CurrentController = savedAnimationControllers[bonePose];
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the body animation.
        /// </summary>
        public BodyAnimations BodyAnimation
        {
            get
            {
                return this.bodyAnimation;
            }

            set
            {
                // While a play-once animation is pending, new body animations are ignored until
                // the controller reports its end and the loop animation takes over.
                if (this.loopBodyAnimationToBePlayedNext != null)
                {
                    return;
                }

                this.bodyAnimation = value;

                // Death hands every bone back to the body controller, taking the face, head
                // tracker and hand bones away from their own controllers for as long as the
                // character is dead.
                if (this.bodyAnimation == BodyAnimations.Death)
                {
                    foreach (BonePose bonePose in this.modelSceneNode.BonePoses)
                    {
                        bonePose.CurrentController = this.bodyController;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the facial expression.
        /// </summary>
        public FacialExpressions FacialExpression
        {
            get
            {
                return this.facialExpression;
            }

            set
            {
                this.facialExpression = value;
            }
        }

        /// <summary>
        /// Gets or sets whether is talking.
        /// </summary>
        public bool IsTalking
        {
            get
            {
                return this.isTalking;
            }

            set
            {
                this.isTalking = value;
            }
        }

        /// <summary>
        /// Gets or sets the look at target.
        /// </summary>
        public IObject3D LookAtTarget
        {
            get
            {
                return this.lookAtTarget;
            }

            set
            {
                this.lookAtTarget = value;

                if (this.headTrackerController != null)
                {
                    this.headTrackerController.Target = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current hand state.
        /// </summary>
        public HandStates CurrentHandState
        {
            get
            {
                return this.currentHandState;
            }

            set
            {
                this.currentHandState = value;
            }
        }

        /// <summary>
        /// Gets whether the character can currently crouch.
        /// </summary>
        public bool CanCrouch
        {
            get
            {
                return this.bodyController.CanCrouch;
            }
        }

        /// <summary>
        /// Sets a body animation to be played once.
        /// </summary>
        /// <param name="bodyAnimation">Body animation to be played.</param>
        /// <param name="loopBodyAnimationToBePlayedNext">Body animation to be played after the body animation is over.</param>
        public void SetPlayOnceBodyAnimation(BodyAnimations bodyAnimation, BodyAnimations loopBodyAnimationToBePlayedNext)
        {
            // The field is written directly to get past the BodyAnimation setter, which would drop
            // this call if an earlier play-once animation were still pending.
            this.bodyAnimation = bodyAnimation;
            this.loopBodyAnimationToBePlayedNext = loopBodyAnimationToBePlayedNext;
            // Restarts the clip from its start so a play-once animation replayed twice does not
            // begin at its end and finish at once.
            this.bodyController.ResetAnimationPosition(bodyAnimation);
        }

        /// <summary>
        /// Checks whether the body controller has animations of a specific body animation.
        /// </summary>
        /// <param name="bodyAnimation">The body animation.</param>
        /// <returns>Whether the body animation or its related keyframe animations exist.</returns>
        internal bool HasBodyAnimation(BodyAnimations bodyAnimation)
        {
            return this.bodyController.GetAnimationControllers(bodyAnimation).Count > 0;
        }

        /// <summary>
        /// Updates the animations.
        /// </summary>
        /// <param name="elapsedTime">How much time elapsed since the last update.</param>
        public void Update(float elapsedTime)
        {
            // While a cut scene owns the bones, none of the character controllers are advanced, so
            // their blends resume where they stopped once the cut scene is cleared.
            if (this.cutSceneAnimation != null)
            {
                return;
            }

            this.previousBodyAnimation = this.bodyAnimation;

            // Talking only changes the body when standing; any other body animation plays
            // unchanged while talking, though the face still gets the talk variant.
            if (this.bodyAnimation == BodyAnimations.Stand && this.isTalking)
            {
                this.bodyController.BlendTo(BodyAnimations.Talk, this.blendDuration);
            }
            else
            {
                this.bodyController.BlendTo(this.bodyAnimation, this.blendDuration);
            }

            this.facialController.BlendTo(this.facialExpression, this.isTalking, this.blendDuration);

            this.bodyController.Update(elapsedTime);
            this.facialController.Update(elapsedTime);

            if (this.headTrackerController != null)
            {
                // A dead character's head is returned to rest instead of tracking the target.
                if (this.bodyAnimation == BodyAnimations.Death)
                {
                    this.headTrackerController.Reset();
                }
                else
                {
                    this.headTrackerController.Update(elapsedTime);
                }
            }

            // The hand state is pushed to the controller each frame, so setting CurrentHandState
            // takes effect on the next Update, not at once.
            this.handController.CurrentHandState = this.currentHandState;
            this.handController.Update(elapsedTime);
        }

        /// <summary>
        /// Initializes the animation controllers.
        /// </summary>
        private void InitializeAnimationControllers()
        {
            this.InitializeFacialController();
            this.InitializeBodyController();
            this.InitializeHandController();

            this.AssignControllersToBones();
        }

        /// <summary>
        /// Initializes the facial animation controller.
        /// </summary>
        private void InitializeFacialController()
        {
            this.facialController = new FacialAnimationController();

            this.AddIdleFacialExpression(FacialExpressions.Normal, CharacterAnimations.NormalIdleFacialAnimation);
            this.AddTalkFacialExpression(FacialExpressions.Normal, CharacterAnimations.NormalTalkFacialAnimation);

            this.AddIdleFacialExpression(FacialExpressions.Happy, CharacterAnimations.HappyIdleFacialAnimation);
            this.AddTalkFacialExpression(FacialExpressions.Happy, CharacterAnimations.HappyTalkFacialAnimation);

            this.AddIdleFacialExpression(FacialExpressions.Sad, CharacterAnimations.SadIdleFacialAnimation);
            this.AddTalkFacialExpression(FacialExpressions.Sad, CharacterAnimations.SadTalkFacialAnimation);

            this.AddIdleFacialExpression(FacialExpressions.Angry, CharacterAnimations.AngryIdleFacialAnimation);
            this.AddTalkFacialExpression(FacialExpressions.Angry, CharacterAnimations.AngryTalkFacialAnimation);

            this.AddIdleFacialExpression(FacialExpressions.Scared, CharacterAnimations.ScaredIdleFacialAnimation);
            this.AddTalkFacialExpression(FacialExpressions.Scared, CharacterAnimations.ScaredTalkFacialAnimation);
        }

        /// <summary>
        /// Initializes the body animation controller.
        /// </summary>
        private void InitializeBodyController()
        {
            this.bodyController = new BodyAnimationController();
            this.bodyController.CurrnetAnimationEnding += this.OnCurrnetBodyAnimationEnding;

            this.AddBodyAnimation(BodyAnimations.InMidAir, CharacterAnimations.InAirBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.JumpEnd, CharacterAnimations.JumpEndBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.JumpStart, CharacterAnimations.JumpStartBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.PickUpHigh, CharacterAnimations.PickUpHighBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.PickUpLow, CharacterAnimations.PickUpLowBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.PickUpMiddle, CharacterAnimations.PickUpMiddleBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.PickUpMiddleHigh, CharacterAnimations.PickUpMiddleHighBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.Push, CharacterAnimations.PushBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.Run, CharacterAnimations.RunBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.Stand, CharacterAnimations.StandBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.Talk, CharacterAnimations.TalkBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.Throw, CharacterAnimations.ThrowBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.TurnToLeft, CharacterAnimations.TurnLeftBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.TurnToRight, CharacterAnimations.TurnRightBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.Walk, CharacterAnimations.WalkBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.WalkStealth, CharacterAnimations.WalkStealthBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.Death, CharacterAnimations.DeathBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.CrouchStart, CharacterAnimations.CrouchStartBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.Crouch, CharacterAnimations.CrouchBodyAnimation);
            this.AddBodyAnimation(BodyAnimations.CrouchEnd, CharacterAnimations.CrouchEndBodyAnimation);
        }

        /// <summary>
        /// Initializes the hand animation controller.
        /// </summary>
        private void InitializeHandController()
        {
            // The hand controller is built with the body controller so it can fall back to body
            // animation on the hand bones.
            this.handController = new HandAnimationController(this.bodyController);

            // Only the presence of the first clip is checked; a model that has it must also have
            // the other two, or the indexer throws.
            if (this.modelSceneNode.Animations.ContainsKey("Take_Position_2"))
            {
                this.handController.SetAnimation(HandAnimations.ObjectInHandBig, this.modelSceneNode.Animations["Take_Position_2"]);
                this.handController.SetAnimation(HandAnimations.ObjectInHandSmall, this.modelSceneNode.Animations["Take_Position"]);
                this.handController.SetAnimation(HandAnimations.TalkingToCharacterInHand, this.modelSceneNode.Animations["Keep_vi_Infrontof"]);
            }
        }

        /// <summary>
        /// Saves the animation controllers for restoring later.
        /// </summary>
        private void SaveAnimationControllers()
        {
            foreach (BonePose bonePose in this.modelSceneNode.BonePoses)
            {
                this.savedAnimationControllers[bonePose] = bonePose.CurrentController;
            }
        }

        /// <summary>
        /// If there is a body animation to be played after the current body animation ends, it would be set as the new body animation.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCurrnetBodyAnimationEnding(object sender, System.EventArgs e)
        {
            // Runs when a play-once animation ends; the loop animation is set and the pending
            // value cleared, which unlocks the BodyAnimation setter again.
            if (this.loopBodyAnimationToBePlayedNext != null)
            {
                this.bodyAnimation = this.loopBodyAnimationToBePlayedNext.Value;
                this.loopBodyAnimationToBePlayedNext = null;
            }
        }

        /// <summary>
        /// Assigns the controllers to bones of the model scene node.
        /// </summary>
        private void AssignControllersToBones()
        {
            // Every bone starts on the body controller; the face, head-tracker and hand passes
            // below then take over their own bones, so this pass must come first.
            foreach (BonePose bonePose in this.modelSceneNode.BonePoses)
            {
                bonePose.CurrentController = this.bodyController;
            }

            AnimationInfo faceAnimationClip = null;

            // Only the first clip mapped for face blending is used; with none mapped the blender
            // gets a null clip.
            if (this.animationMapping[CharacterAnimations.FaceBodyAnimationBlending].Count > 0)
            {
                faceAnimationClip = this.modelSceneNode.Animations[this.animationMapping[CharacterAnimations.FaceBodyAnimationBlending][0]];
            }

            BodyFaceAnimaionBlender faceBodyAnimaionBlender = new BodyFaceAnimaionBlender(this.modelSceneNode.BonePoses, faceAnimationClip, this.facialController, this.bodyController);

            foreach (BonePose bonePose in this.modelSceneNode.BonePoses)
            {
                if (string.IsNullOrEmpty(bonePose.Name))
                {
                    continue;
                }

                // Face bones are found by name, case-insensitively; direct children of a matching
                // bone are taken over too even if their own names do not match.
                if (bonePose.Name.ToLower().Contains("lip") || bonePose.Name.ToLower().Contains("eyebrow") || bonePose.Name.ToLower().Contains("eyelash"))
                {
                    bonePose.CurrentController = faceBodyAnimaionBlender;

                    foreach (BonePose childBonePose in bonePose.Children)
                    {
                        childBonePose.CurrentController = faceBodyAnimaionBlender;
                    }
                }
            }

            BonePose spine3Bone = null;
            BonePose spine1Bone = null;
            BonePose neckBone = null;
            BonePose headBone = null;

            foreach (BonePose bonePose in this.modelSceneNode.BonePoses)
            {
                if (string.IsNullOrEmpty(bonePose.Name))
                {
                    continue;
                }

                // The else-if chain means a bone whose name contains both "neck" and "head" counts
                // as the neck; if several bones match a word, the last one wins.
                if (bonePose.Name.ToLower().Contains("neck"))
                {
                    neckBone = bonePose;
                }
                else if (bonePose.Name.ToLower().Contains("head"))
                {
                    headBone = bonePose;
                }
                else if (bonePose.Name.ToLower().Contains("bone03"))
                {
                    spine3Bone = bonePose;
                }
                else if (bonePose.Name.ToLower().Contains("bone01"))
                {
                    spine1Bone = bonePose;
                }
            }

            // Head tracking is set up only when all four bones are found; otherwise
            // headTrackerController stays null, which the rest of the class checks for.
            if (spine3Bone != null && spine1Bone != null && neckBone != null && headBone != null)
            {
                this.headTrackerController = new HeadTrackerAnimationController(neckBone, headBone, spine3Bone, spine1Bone, this.modelSceneNode, this.bodyController);
                neckBone.CurrentController = this.headTrackerController;
                headBone.CurrentController = this.headTrackerController;
                spine3Bone.CurrentController = this.headTrackerController;
                spine1Bone.CurrentController = this.headTrackerController;
            }

            BonePose rightClavicleBone = null;
            BonePose rightHandBone = null;

            foreach (BonePose bonePose in this.modelSceneNode.BonePoses)
            {
                // Unlike the passes above, these names must match exactly, including case; either
                // bone may stay null when passed on.
                if (bonePose.Name == "Bip01_R_Clavicle")
                {
                    rightClavicleBone = bonePose;
                }
                else if (bonePose.Name == "Bip01_R_Hand")
                {
                    rightHandBone = bonePose;
                }
            }

            this.handController.AssignControllers(rightClavicleBone, rightHandBone);
        }

        /// <summary>
        /// Adds an idle facial expression.
        /// </summary>
        /// <param name="facialExpression">The facial expression.</param>
        /// <param name="characterAnimation">The character animation of the facial expression.</param>
        private void AddIdleFacialExpression(FacialExpressions facialExpression, CharacterAnimations characterAnimation)
        {
            foreach (string animationName in this.animationMapping[characterAnimation])
            {
                // Every clip name in the mapping must exist in the model's animations, or the
                // indexer throws; a mapping with no names adds nothing for that expression.
                this.facialController.AddIdleExpressionAnimation(facialExpression, this.modelSceneNode.Animations[animationName]);
            }
        }

        /// <summary>
        /// Adds a talk facial expression.
        /// </summary>
        /// <param name="facialExpression">The facial expression.</param>
        /// <param name="characterAnimation">The character animation of the facial expression.</param>
        private void AddTalkFacialExpression(FacialExpressions facialExpression, CharacterAnimations characterAnimation)
        {
            foreach (string animationName in this.animationMapping[characterAnimation])
            {
                this.facialController.AddTalkExpressionAnimation(facialExpression, this.modelSceneNode.Animations[animationName]);
            }
        }

        /// <summary>
        /// Adds a body animation.
        /// </summary>
        /// <param name="bodyAnimation">The body animation.</param>
        /// <param name="characterAnimation">The character animation.</param>
        private void AddBodyAnimation(BodyAnimations bodyAnimation, CharacterAnimations characterAnimation)
        {
            foreach (string animationName in this.animationMapping[characterAnimation])
            {
                this.bodyController.AddBodyAnimation(bodyAnimation, this.modelSceneNode.Animations[animationName]);
            }
        }
    }
}
