/*
 * Lets the Tag character push a box along one world axis at a time, within fixed limits around
 * where the box stood on its first update. While the box is pushable, each update checks that Tag
 * is obstructed by this box's rigid body in the push animation. After more than half a second of
 * that, the box slides at one unit per second in Tag's facing direction, snapped to X or Z.
 * Reaching a limit clamps the box and plays an end sound once, and turning pushability off stops
 * the push loop and plays the end sound.
 */
using System;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Characters.AnimationManagement;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Services;
using FreedomQuest.Episode101.Characters;
using SyroZo.Utilities;
using Microsoft.Xna.Framework;
using Tools.ContentObjects;

namespace FreedomQuest.Episode101.Items
{
    class MetalBox : Item
    {
        #region Constants
        const float negativeXMovement = 0.65f;
        const float positiveXMovement = 1.2f;
        const float negativeZMovement = 1.75f;
        const float positiveZMovement = 1f;
        const float movementSpeed = 1f;
        #endregion
        #region Fields
        private SimpleAudioEmitter audioEmitter;
        private SoundCue pushSound;
        private SoundCue pushEndSound;
        private bool isPushable;
        /// <summary>
        /// Captured on the first update rather than in the constructor, and used as the centre of
        /// the push limits and of CurrentOffset.
        /// </summary>
        private Matrix defaultTransformation;
        private bool firstUpdate = true;
        private float timeTagIsPushing;
        /// <summary>
        /// Latch so the end sound plays once per arrival at a limit; it re-arms after a frame in
        /// which the box moves freely.
        /// </summary>
        private bool canPlayPushEnd = true;
        #endregion
        #region Constructor
        public MetalBox(GameObjectData data, GameServices gameServices) : base(data, gameServices)
        {
            audioEmitter = new SimpleAudioEmitter();
            pushSound = new SoundCue("Effects - Push Metal Box", audioEmitter, gameServices.AudioServices);
            pushSound.Volume = 1.0f;
            pushEndSound = new SoundCue("Effects - Push Metal Box End", audioEmitter, gameServices.AudioServices);
            pushEndSound.Volume = 1.0f;
        }
        #endregion
        #region Properties
        public bool IsPushable
        {
            get { return isPushable; }
            set
            {
                isPushable = value;
                // Runs on every assignment of false, so the end sound plays even if the box was
                // already not pushable.
                if(!isPushable)
                {
                    pushSound.Stop();
                    pushEndSound.Play();
                }
            }
        }
        public Tag Tag { get; set; }
        public Vector3 CurrentOffset
        {
            get { return WorldTransformation.Translation - defaultTransformation.Translation; }
        }
        #endregion
        #region Methods
        protected override void OnUpdate(float elapsedTime)
        {
            if (firstUpdate)
            {
                defaultTransformation = this.WorldTransformation;
                firstUpdate = false;
            }
            if(IsPushable)
            {
                Push(elapsedTime);
            }
            base.OnUpdate(elapsedTime);
        }
        private void Push(float elapsedTime)
        {
            // Counts as pushing only while Tag is blocked by this box's own rigid body in the
            // push pose. Tag must be set before IsPushable is turned on.
            bool isBeingPushed = Tag.PhysicalCharacter.IsObstructed && Tag.AnimationManager.BodyAnimation == BodyAnimations.Push &&
                Tag.PhysicalCharacter.ObstructionRigidBody == this.RigidBody;
            if (isBeingPushed)
            {
                timeTagIsPushing += elapsedTime;
            }
            else
            {
                timeTagIsPushing = 0;
            }
            // The half-second hold keeps brief contacts in the push pose from moving the box; the
            // timer resets on any frame without contact.
            if (isBeingPushed && timeTagIsPushing > 0.5f)
            {
                Vector3 direction = Vector3.Transform(Vector3.UnitZ, Tag.PhysicalCharacter.RigidBody.Orientation);
                Vector3 normalizedDirection;
                // Snaps the facing to the dominant horizontal axis; a facing of (0.6, 0, -0.8)
                // gives (0, 0, -1), and equal X and Z magnitudes go to Z.
                if (Math.Abs(direction.X) > Math.Abs(direction.Z))
                {
                    if (direction.X > 0) normalizedDirection = new Vector3(1, 0, 0);
                    else normalizedDirection = new Vector3(-1, 0, 0);
                }
                else
                {
                    if (direction.Z > 0) normalizedDirection = new Vector3(0, 0, 1);
                    else normalizedDirection = new Vector3(0, 0, -1);
                }
                Vector3 originalLocation = defaultTransformation.Translation;
                Vector3 location = WorldTransformation.Translation;
                location += (normalizedDirection * elapsedTime * movementSpeed);
                // The allowed range relative to the start is X from -0.65 to +1.2 and Z from -1.75
                // to +1.0; since each step moves along one axis, at most one bound is exceeded per
                // frame.
                if (location.X < originalLocation.X - negativeXMovement)
                {
                    location.X = originalLocation.X - negativeXMovement;
                    PlayPushEndSound();
                }
                else if (location.X > originalLocation.X + positiveXMovement)
                {
                    location.X = originalLocation.X + positiveXMovement;
                    PlayPushEndSound();
                }
                else if (location.Z < originalLocation.Z - negativeZMovement)
                {
                    location.Z = originalLocation.Z - negativeZMovement;
                    PlayPushEndSound();
                }
                else if (location.Z > originalLocation.Z + positiveZMovement)
                {
                    location.Z = originalLocation.Z + positiveZMovement;
                    PlayPushEndSound();
                }
                else
                {
                    canPlayPushEnd = true;
                    pushSound.Play();
                }
                // Replaces the whole world matrix with a translation, so any rotation or scale the
                // box had is dropped once it moves.
                this.WorldTransformation = Matrix.CreateTranslation(location);
                audioEmitter.Position = location;
            }
            else
            {
                pushSound.Stop();
            }
        }
        private void PlayPushEndSound()
        {
            if(!canPlayPushEnd) return;
            canPlayPushEnd = false;
            pushEndSound.Play();
            pushSound.Stop();
        }
        #endregion
    }
}
