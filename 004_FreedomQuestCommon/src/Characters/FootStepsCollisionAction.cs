using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using SyroZo.Physics.PhysicalCharacters;

using FreedomQuest.Common.Characters.AnimationManagement;

using Tools.ContentObjects.GameObjectsPipeline.Functions;
using SyroZo.Audio;

namespace FreedomQuest.Common.Characters
{
    /// <summary>
    /// Performs a footstep against colliding objects.
    /// </summary>
    internal class FootStepsCollisionAction
    {
        /// <summary>
        /// The feet material id postfix.
        /// </summary>
        public const string feetMaterialIdPostfix = " Feet";

        /// <summary>
        /// The physical character.
        /// </summary>
        private PhysicalCharacter physicalCharacter;

        /// <summary>
        /// The audio manager.
        /// </summary>
        private AudioManager audioManager;

        /// <summary>
        /// The footsteps function.
        /// </summary>
        private IFunction footStepsFunction;

        /// <summary>
        /// The current cue being played.
        /// </summary>
        private Cue currentCue;

        /// <summary>
        /// Whether the previous frame is zero (false until it was zero).
        /// </summary>
        private bool previousFrameZero = true;

        #region Constructor

        /// <summary>
        /// This will be called when the sound effects is initialized.
        /// </summary>
        /// <param name="physicalCharacter">The physical character.</param>
        /// <param name="audioManager">The audio manager.</param>
        /// <param name="footStepsFunction">The foot step function.</param>
        public FootStepsCollisionAction(
            PhysicalCharacter physicalCharacter, AudioManager audioManager,
            IFunction footStepsFunction)
        {
            this.physicalCharacter = physicalCharacter;
            this.audioManager = audioManager;
            this.footStepsFunction = footStepsFunction;
        }

        #endregion

        /// <summary>
        /// This will be called once per frame to update the simulation.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time in seconds since the last frame.</param>
        public void Update(float elapsedTime)
        {
            // Checks whether or not the function exists.
            if (this.footStepsFunction == null)
            {
                // Without a footsteps function the character never plays footsteps.
                return;
            }

            // If the cue is current playing just return
            if (this.currentCue != null && !this.currentCue.IsDisposed &&
                !this.currentCue.IsStopped)
            {
                // Only one step plays at a time. While the cue plays, the zero-crossing check
                // below is skipped too, so a dip to zero that happens entirely during playback is
                // not seen, and the next rise won't trigger a step.
                return;
            }

            // Checks whether the functions haven't yet been zero since the last step. This disallows
            // a step without the function crossing the 0 function value at least one time after the
            // previous step.
            if (!this.previousFrameZero)
            {
                // The next step is armed once the function reaches zero or below. Nothing plays on
                // this frame even if it is armed.
                if (this.footStepsFunction.CurrentValue <= 0.0f)
                {
                    this.previousFrameZero = true;
                }

                return;
            }

            // Checks whether there is a collider.
            if (this.physicalCharacter.GroundRigidBody == null)
            {
                // While airborne (no ground body) no step plays, but the armed flag stays set, so
                // the first grounded positive frame steps.
                return;
            }

            // Checks whether the function value isn't 0 or less.
            if (this.footStepsFunction.CurrentValue <= 0.0f)
            {
                // A step fires on the first positive value after arming. Values 0 and below keep
                // waiting.
                return;
            }

            // Reset the previous zero value.
            this.previousFrameZero = false;

            // Gets the cue name
            string cueName = this.GetCueName(this.physicalCharacter.FeetMaterialId,
                this.physicalCharacter.GroundRigidBody.MaterialId);

            // Plays the cue.
            this.currentCue = this.audioManager.Play3DCue(cueName,
                new FeetSoundEmitter(this.physicalCharacter));
        }

        /// <summary>
        /// Gets the name of the cue for the given material ids.
        /// </summary>
        /// <param name="materialIds">The material ids.</param>
        /// <returns>The name of the cue.</returns>
        private string GetCueName(params string[] materialIds)
        {
            // Every material pair currently yields the same cue name, and the material ids are
            // ignored.
            return "FootSteps";
        }

        /// <summary>
        /// Gets the original material id.
        /// </summary>
        /// <param name="materialId">The material id.</param>
        /// <returns>The original material id.</returns>
        private static string GetOriginalMaterialId(string materialId)
        {
            // This strips the " Feet" suffix (5 characters), so "Grass Feet" becomes "Grass". Ids
            // shorter than 5 characters throw ArgumentOutOfRangeException, and the suffix is not
            // checked before cutting.
            return materialId.Substring(0, materialId.Length - feetMaterialIdPostfix.Length);
        }
    }
}
