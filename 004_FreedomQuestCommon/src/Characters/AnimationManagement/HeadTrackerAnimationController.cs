/*
 * Turns a character's neck, head and both eyes toward a target object, layered over the body
 * controller. Each Update rebuilds world-space bone matrices from the model node. It then measures
 * vertical and horizontal angles from the eye midpoint to the centre of the target's bounding
 * volume, clamps and smooths them, and fades the effect in or out over half a second as the target
 * is set or cleared. GetBoneCurrentTransform returns, for those four bones, the body transform,
 * the tracking transform, or a Lerp of both by that fade factor. Reset returns all state to its
 * initial values.
 */
using System;
using System.Collections.Generic;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.Utilities.Core;
using SyroZo.SceneManagement.RenderableNodes;
using Microsoft.Xna.Framework;
using SyroZo.Utilities;

namespace FreedomQuest.Common.Characters.AnimationManagement
{
    /// <summary>
    /// Animates the head bonespose to track objects and characters using an eye track controller.
    /// </summary>
    class HeadTrackerAnimationController : IAnimationController
    {
        /// <summary>
        /// Largest angle change per second, in radians, when easing toward a new measurement;
        /// Update scales it by the frame time.
        /// </summary>
        const float blendSpeed = 2;
        /// <summary>
        /// Seconds for the tracking fade to run from 0 to 1 or back. CalculateRotationAngles also
        /// uses this value, 0.5, as its per-frame jump limit in radians.
        /// </summary>
        const float nullTargetBlendDuraion = 0.5f;
        /// <summary>
        /// Each axis has two clamping limits that form a hysteresis. A target already in view may
        /// reach the larger threshold (120 degrees horizontally) before it is clamped and marked
        /// outside. A new or out-of-view target is clamped at the smaller limit (90 degrees
        /// horizontally).
        /// </summary>
        const float maxHorizontalRotationThreshold = (float)Math.PI * 2 / 3;
        const float maxHorizontalRotation = (float)Math.PI * 1 / 2;
        /// <summary>
        /// Vertical limits: 100 degrees while the target is in view, and about 81.8 degrees for a
        /// new or out-of-view target.
        /// </summary>
        const float maxVerticalRotationThreshold = (float)Math.PI * 5 / 9;
        const float maxVerticalRotation = (float)Math.PI * 5 / 11;
        
        BonePose neckBone;
        BonePose headBone;
        BonePose leftEye;
        BonePose rightEye;

        ModelSceneNode modelSceneNode;
        BodyAnimationController bodyController;

        IObject3D target = null;
        /// <summary>
        /// World-space matrix of every bone, indexed by bone index. Update refills it whenever
        /// there is a target or a fade-out is running, and the bone-position helpers read it.
        /// </summary>
        Matrix[] boneToWorldList;
        Dictionary<BonePose, Matrix> lastTransforms = new Dictionary<BonePose,Matrix>();

        /// <summary>
        /// Becomes true once an Update with a target has finished; until then all four bones report
        /// the body transform.
        /// </summary>
        bool updateCalled = false;
        /// <summary>
        /// Tracking weight from 0 (body only) to 1 (full tracking). It rises while there is a
        /// target and falls once the target is null.
        /// </summary>
        float nullTargetBlendFactor = 0;
        bool trackWithEyes = true;

        /// <summary>
        /// targetIsOutsideView holds this frame's clamp result; targetWasOutsideView selects which
        /// limit applies on the next frame.
        /// </summary>
        bool targetIsOutsideView = false;
        bool targetWasOutsideView = false;
        float horizontalAngle = 0;
        float verticalAngle = 0;

        /// <summary>
        /// Angles stored by CalculateRotationAngles to detect a sudden jump between frames.
        /// </summary>
        float previousHorizontalAngle = 0;
        float previousVerticalAngle = 0;

        public HeadTrackerAnimationController(BonePose neckBone, BonePose headBone, BonePose leftEye, BonePose rightEye, ModelSceneNode modelSceneNode, BodyAnimationController bodyController)
        {
            this.neckBone = neckBone;
            this.headBone = headBone;
            this.leftEye = leftEye;
            this.rightEye = rightEye;

            this.modelSceneNode = modelSceneNode;
            this.bodyController = bodyController;
        }

        public void Reset()
        {
            // Clearing boneToWorldList forces a new array on the next Update.
            target = null;
            trackWithEyes = true;
            updateCalled = false;
            nullTargetBlendFactor = 0;
            boneToWorldList = null;
            lastTransforms.Clear();

            targetIsOutsideView = false;
            targetWasOutsideView = false;
            horizontalAngle = 0;
            verticalAngle = 0;
            previousHorizontalAngle = 0;
            previousVerticalAngle = 0;
        }

        public IObject3D Target
        {
            get { return target; }
            set 
            {
                // Reassigning the same target is ignored, so its hysteresis state survives.
                if (target == value)
                    return;

                target = value;

                // A new target is clamped to the tighter limits on its first measurement.
                targetWasOutsideView = true;
            }
        }

        public bool TrackWithEyes
        {
            get { return trackWithEyes; }
            set { trackWithEyes = value; }
        }

        public void Update(float elapsedTime)
        {
            // With no target and the fade finished, the matrix work is skipped. Marking the target
            // as outside view makes the next target use the tighter limits.
            if (target == null && nullTargetBlendFactor <= 0)
            {
                targetWasOutsideView = true;
                return;
            }

            // The array is reallocated only when it is missing or when the bone count has changed.
            if (boneToWorldList == null || boneToWorldList.Length != modelSceneNode.BonePoses.Count)
            {
                boneToWorldList = new Matrix[modelSceneNode.BonePoses.Count];
            }

            modelSceneNode.BonePoses.CopyAbsoluteTransformsTo(boneToWorldList);
            // Absolute transforms are in model space. Multiplying by the node's world matrix puts
            // bone positions in the same space as the world axes used later.
            for (int i = 0; i < boneToWorldList.Length; ++i)
            {
                boneToWorldList[i] *= modelSceneNode.WorldTransformation;
            }

            // During fade-out the matrices are refreshed but the angles stay frozen, so the head
            // eases back to the body pose from its last orientation.
            if (target == null)
            {
                nullTargetBlendFactor -= elapsedTime / nullTargetBlendDuraion;
                if (nullTargetBlendFactor < 0)
                    nullTargetBlendFactor = 0;
                return;
            }

            // Example: at 0.1 seconds per frame the factor rises by 0.2 and reaches 1 after five
            // frames.
            nullTargetBlendFactor += elapsedTime / nullTargetBlendDuraion;
            if (nullTargetBlendFactor > 1)
                nullTargetBlendFactor = 1;

            // These locals keep last frame's smoothed angles before CalculateRotationAngles
            // overwrites the fields.
            float previousVerticalAngle = verticalAngle;
            float previousHorizontalAngle = horizontalAngle;
            CalculateRotationAngles();

            // Example: 0.016 seconds gives a step of 0.032 radians. A change smaller than that is
            // taken as measured, and a larger one is approached by that step through
            // Angle.GoToward.
            float blendRange = elapsedTime * blendSpeed;

            Angle angle = new Angle(previousVerticalAngle);
            Angle targetAngle = new Angle(verticalAngle);
            if (Math.Abs((angle - targetAngle).Radians) > Math.Abs(blendRange))
            {
                angle.GoToward(targetAngle, blendRange);
                verticalAngle = angle.Radians;
            }

            angle = new Angle(previousHorizontalAngle);
            targetAngle = new Angle(horizontalAngle);
            if (Math.Abs((angle - targetAngle).Radians) > Math.Abs(blendRange))
            {
                angle.GoToward(targetAngle, blendRange);
                horizontalAngle = angle.Radians;
            }

            updateCalled = true;
        }

        #region IAnimationController Members

        public event EventHandler AnimationTracksChanged;
        void RaiseAnimationTracksChanged()
        {
            if (AnimationTracksChanged != null)
                AnimationTracksChanged(this, EventArgs.Empty);
        }

        public bool ContainsAnimationTrack(BonePose pose)
        {
            return pose == neckBone || pose == headBone || pose == leftEye || pose == rightEye;
        }

        public Matrix GetBoneCurrentTransform(BonePose pose)
        {
            // Bones other than the four tracked ones get their default transform.
            if (pose != neckBone && pose != headBone && pose != leftEye && pose != rightEye)
                return pose.DefaultTransform;

            if (updateCalled == false)
                return bodyController.GetBoneCurrentTransform(pose);

            // When fully faded out, only the body transform is used.
            if (nullTargetBlendFactor <= 0)
                return bodyController.GetBoneCurrentTransform(pose);
            
            if (nullTargetBlendFactor >= 1)
                return GetTransformation(pose);

            // A partial fade mixes the two matrices element by element; a factor of 0.25 gives
            // three quarters body and one quarter tracking.
            Matrix current = bodyController.GetBoneCurrentTransform(pose);
            Matrix toTransformation = GetTransformation(pose);
            return Matrix.Lerp(current, toTransformation, nullTargetBlendFactor);
        }

        private Matrix GetTransformation(BonePose pose)
        {
            Matrix current;
            // When both angles are zero and the target was clamped as outside the view, the body
            // transform is returned unchanged.
            if (Math.Abs(verticalAngle) < float.Epsilon && 
                Math.Abs(horizontalAngle) < float.Epsilon &&
                targetIsOutsideView)
            {
                current = bodyController.GetBoneCurrentTransform(pose);
                return current;
            }
            else
            {
                // Rotates the bone in place. Orientation and scale are taken without translation.
                // The vertical turn is about the model's world-space -X axis and the horizontal
                // turn is about world Y, each by a third of its angle. The bone is then moved back
                // to its world position.
                Matrix current2 = GetBoneAbsoluteTransformation(pose); // get current orientation and scale
                current2.Translation = Vector3.Zero;
                Matrix current1 = Matrix.CreateTranslation(GetBoneAbsoluteTransformation(pose).Translation); // save current bone position

                Vector3 axis = Vector3.TransformNormal(new Vector3(-1, 0, 0), modelSceneNode.WorldTransformation);
                Matrix final = current2 * Matrix.CreateFromAxisAngle(axis, verticalAngle / 3) * Matrix.CreateRotationY(horizontalAngle / 3) * current1; // add required vertical and horizontal changes and move back to orignial position
                // Multiplying by the inverse of the parent's world matrix turns the result back
                // into a parent-relative transform; the bone must have a parent.
                Matrix transformationToParent = final * Matrix.Invert(boneToWorldList[pose.Parent.Index]);

                return transformationToParent;
            }
        }

        private void CalculateRotationAngles()
        {
            targetIsOutsideView = false;

            // The eye midpoint is the origin for both angles. Eye positions come from default
            // local transforms placed under their parents' current world matrices.
            Vector3 eye1 = GetBonePosition(leftEye);
            Vector3 eye2 = GetBonePosition(rightEye);
            Vector3 eyeCenter = (eye1 + eye2) / 2;
            Vector3 view = target.BoundingVolume.Center;

            //calculate vertical angle
            if (Math.Abs(view.Y - eyeCenter.Y) < float.Epsilon)
            {
                verticalAngle = 0;
            }
            else
            {
                // Asin of the normalised direction's Y gives the pitch: a target straight above
                // gives π/2, and a level target gives 0.
                verticalAngle = (float)Math.Asin(Vector3.Normalize(view - eyeCenter).Y);
                if(targetWasOutsideView)
                {
                    if(Math.Abs(verticalAngle) > maxVerticalRotation)
                    {
                        verticalAngle = Math.Sign(verticalAngle) * maxVerticalRotation;
                        targetIsOutsideView = true;
                    }
                }
                else if (Math.Abs(verticalAngle) > maxVerticalRotationThreshold)
                {
                    verticalAngle = Math.Sign(verticalAngle) * maxVerticalRotationThreshold;
                    targetIsOutsideView = true;
                }
            }

            //calculate horzintal angle
            eyeCenter.Y = 0;
            // Flattening both points onto the XZ plane makes the horizontal angle independent of
            // height; if the points coincide, the angle is 0.
            view.Y = 0;
            if (Vector3.Distance(eyeCenter, view) <= float.Epsilon)
            {
                horizontalAngle = 0;
            }
            else
            {
                Vector3 viewDirection = Vector3.Normalize(view - eyeCenter);
                Vector3 headDirection = Vector3.Normalize(Vector3.TransformNormal(new Vector3(0, 0, 1), modelSceneNode.WorldTransformation));
                // The angle is the heading of the model's +Z axis minus the heading to the target,
                // both from Atan2(Z, X), wrapped into [-π, π]. Example: -3.0 minus 3.0 gives -6.0,
                // which wraps to about 0.283.
                horizontalAngle = (float)Math.Atan2(headDirection.Z, headDirection.X) - (float)Math.Atan2(viewDirection.Z, viewDirection.X);
                while (horizontalAngle < -Math.PI)
                {
                    horizontalAngle += (float)Math.PI * 2;
                }
                while (horizontalAngle > Math.PI)
                {
                    horizontalAngle -= (float)Math.PI * 2;
                }

                if (targetWasOutsideView)
                {
                    if (Math.Abs(horizontalAngle) > maxHorizontalRotation)
                    {
                        horizontalAngle = Math.Sign(horizontalAngle) * maxHorizontalRotation;
                        targetIsOutsideView = true;
                    }
                }
                else if (Math.Abs(horizontalAngle) > maxHorizontalRotationThreshold)
                {
                    horizontalAngle = Math.Sign(horizontalAngle) * maxHorizontalRotationThreshold;
                    targetIsOutsideView = true;
                }
            }

            // This frame's clamp result chooses the limit for the next call.
            targetWasOutsideView = targetIsOutsideView;

            // If either angle moved by more than 0.5 radians from the stored values, this frame
            // keeps the stored angles and stores the new ones instead. The jump is accepted only
            // if the next measurement lies within 0.5 of it. Example: stored 0.1 and measured 0.8,
            // so 0.1 is used and 0.8 stored; a next reading of 0.78 is accepted.
            if (Math.Abs(previousHorizontalAngle - horizontalAngle) > nullTargetBlendDuraion || Math.Abs(previousVerticalAngle - verticalAngle) > nullTargetBlendDuraion)
            {
                float tempV = verticalAngle;
                float tempH = horizontalAngle;
                verticalAngle = previousVerticalAngle;
                horizontalAngle = previousHorizontalAngle;
                previousHorizontalAngle = tempH;
                previousVerticalAngle = tempV;
            }
            else
            {
                previousHorizontalAngle = horizontalAngle;
                previousVerticalAngle = verticalAngle;
            }
        }

        /// <summary>
        /// Uses the bone's default local transform under its parent's current world matrix, so the
        /// parent must exist and boneToWorldList must be filled.
        /// </summary>
        private Vector3 GetBonePosition(BonePose pose)
        {
            Matrix parentMatrix = boneToWorldList[pose.Parent.Index];
            Vector3 position = (pose.DefaultTransform * parentMatrix).Translation;
            return position;
        }

        private Matrix GetBoneAbsoluteTransformation(BonePose pose)
        {
            Matrix parentMatrix = boneToWorldList[pose.Parent.Index];
            Matrix boneModelSpace = pose.DefaultTransform * parentMatrix;
            return boneModelSpace;
        }

        #endregion
    }
}
