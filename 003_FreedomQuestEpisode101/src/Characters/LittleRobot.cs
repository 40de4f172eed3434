/*
 * Makes a character's one mesh bone float up by at most 0.2 units while it is aware and sink back
 * when it is not, with a warning sound that starts and stops with awareness. A nested controller
 * wraps the bone's existing controller and adds the vertical shift. Each update moves that shift
 * by the frame time and keeps the sound at the body's mid-height.
 */
using System;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Services;
using SyroZo.ContentObjects.AnimationPipeline;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Entities;
using SyroZo.SceneManagement;
using SyroZo.Audio;

namespace FreedomQuest.Episode101.Characters
{
    class LittleRobot : Character
    {
        #region Constants
        const string WarningCueName = "Effects - FlyingRobotWarning";
        const string MeshName = "Object01";
        #endregion
        #region Fields
        private BonePose bone;
        private SoundCue warningSound;
        private CustomAnimationController animationController;
        private bool isAware;
        #endregion
        #region Constructors
        public LittleRobot(GameObjectData data, GameServices gameServices) : base(data, gameServices)
        {
            this.bone = this.GraphicalObject.ModelSceneNode.BonePoses[MeshName];
            // The original controller has to be read before the next line replaces it; otherwise
            // the wrapper would hold itself and every transform query would recurse.
            this.animationController = new CustomAnimationController(bone.CurrentController);
            this.bone.CurrentController = this.animationController;
            this.warningSound = new SoundCue(WarningCueName, new SimpleAudioEmitter(), gameServices.AudioServices);
        }
        #endregion
        #region Methods
        protected override void OnUpdate(float elapsedTime)
        {
            // After the base update, the warning emitter is placed half the character height above
            // the rigid body position, so the sound comes from the body's middle rather than its
            // origin.
            base.OnUpdate(elapsedTime);
            (warningSound.AudioEmitter as SimpleAudioEmitter).Position = this.PhysicalCharacter.RigidBody.Position + 
                new Vector3(0.0f, CharacterProperties.PhysicalProperties.Height / 2.0f, 0.0f);
            // The offset changes at one unit per second and the setter clamps it to 0..0.2, so a
            // full rise or fall takes 0.2 seconds; e.g. 0.15 plus a 0.1 frame gives 0.25, stored
            // as 0.2.
            if (isAware)
            {
                animationController.VerticalOffset += elapsedTime;
            }
            else
            {
                animationController.VerticalOffset -= elapsedTime;
            }
        }
        #endregion
        #region Custom animation controller class
        /// <summary>
        /// Forwards track queries to the wrapped controller and appends a vertical translation to
        /// every bone transform it returns.
        /// </summary>
        private class CustomAnimationController : IAnimationController
        {
            #region Constants
            private const float maxOffset = 0.2f;
            #endregion
            #region Fields
            private IAnimationController animationController;
            private float verticalOffset;
            #endregion
            #region Constructors
            public CustomAnimationController(IAnimationController animationController)
            {
                this.animationController = animationController;
            }
            #endregion
            #region Properties
            public float VerticalOffset
            {
                get { return verticalOffset; }
                set 
                {
                    if (value > maxOffset) value = maxOffset;
                    if (value < 0) value = 0.0f;
                    verticalOffset = value; 
                }
            }
            #endregion
            #region Methods
            /// <summary>
            /// The accessors discard handlers, so subscribers to this wrapper are never called.
            /// </summary>
            public event EventHandler AnimationTracksChanged
            {
                add { }
                remove { }
            }

            public bool ContainsAnimationTrack(BonePose pose)
            {
                return animationController.ContainsAnimationTrack(pose);
            }

            public Matrix GetBoneCurrentTransform(BonePose pose)
            {
                // The translation is multiplied after the wrapped transform, so with XNA's
                // row-vector matrices it shifts the already animated bone along Y.
                return animationController.GetBoneCurrentTransform(pose) * Matrix.CreateTranslation(0.0f, verticalOffset, 0.0f);
            }
            #endregion
        }
        #endregion
        #region Properties
        public bool IsAware
        {
            get { return isAware; }
            set 
            {
                isAware = value;
                // Each assignment plays or stops the cue, even when the value does not change.
                if (isAware) warningSound.Play();
                else warningSound.Stop();
            }
        }
        #endregion
    }
}
