using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SyroZo.ContentObjects.AnimationPipeline;

namespace FreedomQuest.Common.Characters.AnimationManagement
{
    /// <summary>
    /// An animation controller that combines an animation controller for a character's body with an
    /// animation controller for his/her face.
    /// 
    /// This works by locking the face of the character to have it's own animaionts which are
    /// independent from the body's animations. If the animation for the body contains animation for
    /// the face bones it will be ignored.
    /// </summary>
    class BodyFaceAnimaionBlender : IAnimationController
    {
        /// <summary>
        /// The face's default bone transforms.
        /// </summary>
        private Matrix[] faceDefaultTransforms;

        /// <summary>
        /// The face's inverted bone transforms corresponding to the default tranforms.
        /// </summary>
        private Matrix[] inverseTransforms;

        /// <summary>
        /// The animation controller for the character's face.
        /// </summary>
        private IAnimationController facialAnimationController;

        /// <summary>
        /// The animation controller for the character's body.
        /// </summary>
        private IAnimationController bodyAnimationController;

        /// <summary>
        /// This will be called when the body-face animation controller is initialized.
        /// </summary>
        /// <param name="bones">The bones.</param>
        /// <param name="faceDefaultStateAnimationInfo">
        /// The animation information to use for the default face state.
        /// </param>
        /// <param name="facialAnimationController">The face animation controller.</param>
        /// <param name="bodyAnimationController">The body animation controller.</param>
        public BodyFaceAnimaionBlender(BonePoseCollection bones,
            AnimationInfo faceDefaultStateAnimationInfo,
            IAnimationController facialAnimationController,
            IAnimationController bodyAnimationController)
        {
            // Sets the animation controllers.
            this.facialAnimationController = facialAnimationController;
            // Both controllers are used on every GetBoneCurrentTransform call, so neither may be
            // null.
            this.bodyAnimationController = bodyAnimationController;

            // Creates the default transforms collection.
            this.faceDefaultTransforms = new Matrix[bones.Count];

            // Check whether the face contains a diefault animation information.
            InterpolationController facialController = null;
            // Rest poses are stored by bone.Index in an array of bones.Count, so indices are
            // expected to run 0..Count-1. With no default face animation, every bone uses its own
            // DefaultTransform.
            if (faceDefaultStateAnimationInfo != null)
            {
                // Create the interpolation controller that is contains animation controller to use
                // as the default pose.
                facialController = new InterpolationController(
                    faceDefaultStateAnimationInfo, InterpolationMethod.Linear);

                // Gets the bone transforms for the face when it is not moving.
                foreach (BonePose bone in bones)
                {
                    // Checks whether this bone transforms are keyframed.
                    if (bone.Name != null && facialController.ContainsAnimationTrack(bone))
                    {
                        // Uses the face transform.
                        this.faceDefaultTransforms[bone.Index] =
                            facialController.GetBoneCurrentTransform(bone);
                    }
                    else
                    {
                        // Uses the old transform.
                        this.faceDefaultTransforms[bone.Index] = bone.DefaultTransform;
                    }
                }
            }
            else
            {
                // Gets the bone transforms for the face when it is not moving.
                foreach (BonePose bone in bones)
                {
                    // Uses the face transform.
                    this.faceDefaultTransforms[bone.Index] = bone.DefaultTransform;
                }
            }

            // Creates the inverse transforms collection.
            this.inverseTransforms = new Matrix[this.faceDefaultTransforms.Length];

            // Create the inverted bone transforms from default transforms.
            for (int i = 0; i < this.faceDefaultTransforms.Length; i++)
            {
                // The inverses are computed once here so that per-frame blending costs only
                // multiplications. They must be rebuilt if the rest poses change.
                this.inverseTransforms[i] = Matrix.Invert(this.faceDefaultTransforms[i]);
            }
        }

        #region IAnimationController Members

        /// <summary>
        /// This will be called when the animation tracks in the animation controller is changed.
        /// </summary>
        public event EventHandler AnimationTracksChanged;

        /// <summary>
        /// Raises the AnimationTracksChanged event.
        /// </summary>
        private void RaiseAnimationTrackChanged()
        {
            // With no subscribers the event field is null, so it is only invoked when at least one
            // handler is attached.
            if (this.AnimationTracksChanged != null)
            {
                // Raises the AnimationTracksChanged event.
                this.AnimationTracksChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Whether the animation controller contains an animation track for the given bone pose.
        /// </summary>
        /// <param name="pose">The bone pose that is to be checked for existing in the animation.</param>
        /// <returns>Whether the animation controller contains an animation track for the given bone pose.</returns>
        public bool ContainsAnimationTrack(BonePose pose)
        {
            // Always returns true for bone-face animations.
            return true;
        }

        /// <summary>
        /// Gets the current transform of the given bone (by blend ther transforma of the facial
        /// and body animation controllers).
        /// </summary>
        /// <param name="pose">The pose to get the current transform for.</param>
        /// <returns>The current transform of the given bone.</returns>
        public Matrix GetBoneCurrentTransform(BonePose pose)
        {
            // Gets the facial transformation.
            Matrix facialTransformation = this.facialAnimationController.GetBoneCurrentTransform(pose);

            // Gets the body transformation.
            Matrix bodyTransformation = this.bodyAnimationController.GetBoneCurrentTransform(pose);

            // Combines the body transformation with the face's offset from its default transformation.
            Matrix transform = bodyTransformation
                               * (this.inverseTransforms[pose.Index] * facialTransformation);
            // XNA uses row vectors, so the product applies left to right: body, then removing the
            // face rest pose, then the current face pose. When the face controller returns exactly
            // the rest pose, the inverse times the face is identity and the result equals the body
            // transform. pose.Index must lie within the bone count given to the constructor.
            return transform;
        }
        #endregion
    }
}
