/*
 * Drives a scene camera node from a source IBasicCamera. Each Update first advances two
 * SmoothPosition followers that trail the source's position and target. It then copies either
 * those smoothed values or the raw ones into the CameraSceneNode, adding Perlin-noise offsets in
 * the EarthQuake, Hazy and HandyCam modes. Assigning Camera rebuilds the followers and snaps the
 * node to the source, and changing SmoothEnabled snaps it the same way. The node is made the
 * scene's primary camera at construction and again on every Update, while fades go straight to a
 * FadeInFadeOutEffect attached to the root scene node.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using SyroZo.SceneManagement;
using SyroZo.Utilities.NoiseGeneration;

namespace FreedomQuest.Common.CameraDirecting
{
    public class GameCamera
    {
        #region Enums

        #endregion

        #region Attributes

        private FadeInFadeOutEffect fadeInFadeOut;

        /// <summary>
        /// Selects which Update branch builds the node's pose; a value outside the four handled
        /// cases makes Update throw.
        /// </summary>
        private CameraEffect mode;
        /// <summary>
        /// Scales the noise offsets it is applied to: at 1 they are used as generated, at 0 they
        /// vanish. Example: a Hazy target offset of 0.3 becomes 0.6 with a multiplier of 2.
        /// </summary>
        private float modeMultiplier = 1;
        private IBasicCamera camera;
        private Boolean smoothEnabled = true;
        /// <summary>
        /// Followers that trail the source camera's position and target; they stay null until a
        /// non-null Camera is first assigned.
        /// </summary>
        private SmoothPosition positionSmoothPosition;
        private SmoothPosition targetSmoothPosition;

        /// <summary>
        /// Each effect's generators are created lazily on the first Update in that mode and kept
        /// afterwards, so their phase carries on if the mode is left and re-entered.
        /// </summary>
        private AdvancedNoiseGenerator earthQuakePositionNoise;
        private AdvancedNoiseGenerator earthQuakeTargetNoise;
        private AdvancedNoiseGenerator earthQuakeUpVectorNoise;

        private AdvancedNoiseGenerator hazyPositionNoise;
        private AdvancedNoiseGenerator hazyTargetNoise;
        private AdvancedNoiseGenerator hazyUpVectorNoise;

        private AdvancedNoiseGenerator handyCamPositionNoise;
        private AdvancedNoiseGenerator handyCamTargetNoise;
        private AdvancedNoiseGenerator handyCamUpVectorNoise;

        /// <summary>
        /// The node the scene renders through; created in the constructor and afterwards only
        /// written to, never replaced.
        /// </summary>
        private CameraSceneNode cameraSceneNode;
        #endregion

        #region Properties

        public CameraEffect Mode
        {
            get { return this.mode; }
            set { this.mode = value; }
        }

        public float ModeMultiplier
        {
            get { return this.modeMultiplier; }
            set { this.modeMultiplier = value; }
        }

        /// <summary>
        /// If null the camera stops working.
        /// </summary>
        public IBasicCamera Camera
        {
            get { return this.camera; }
            set 
            { 
                // Reassigning the same reference is a no-op, so the followers are not rebuilt and
                // the view does not jump.
                if (this.camera == value) return;
                this.camera = value;

                // Rebuilding first makes the followers trail the new source, and ResetCamera then
                // snaps them and the node to it. For null, both calls return early and Update
                // stops touching the node, which keeps its last pose.
                this.InitializeRoughPositions();
                this.ResetCamera();
            }
        }

        public Boolean SmoothEnabled
        {
            get { return this.smoothEnabled; }
            set 
            {
                if (this.smoothEnabled == value) return;
                this.smoothEnabled = value;

                // Resetting snaps the node to the raw source pose, so toggling in either direction
                // starts with no lag to catch up.
                this.ResetCamera();
            }
        }



        #endregion

        #region Constructors

        public GameCamera(SceneManager sceneManager)
        {
            // The camera node is created and registered as primary before the fade effect, so the
            // scene has a camera from construction on.
            this.InitializeCamera(sceneManager);

            this.fadeInFadeOut = new FadeInFadeOutEffect(sceneManager);
            this.fadeInFadeOut.AddToRootSceneNode();

        }

        #endregion

        #region Methods

        public void FadeIn(float duration)
        {
            this.fadeInFadeOut.FadeIn(duration);
        }

        public void FadeOut(float duration)
        {
            this.fadeInFadeOut.FadeOut(duration);
        }

        /// <summary>
        /// Clears accumulated lag by resetting both followers and copying the source's raw
        /// position, target, up vector and field of view onto the node. Mode and noise are ignored
        /// until the next Update.
        /// </summary>
        public void ResetCamera()
        {
            if (this.camera == null) return;

            if (this.positionSmoothPosition != null)
                this.positionSmoothPosition.Reset();
            if (this.targetSmoothPosition != null)
                this.targetSmoothPosition.Reset();

            this.cameraSceneNode.Position = this.camera.Position;
            this.cameraSceneNode.Target = this.camera.Target;
            this.cameraSceneNode.UpVector = this.camera.UpVector;
            this.cameraSceneNode.FieldOfView = this.camera.FieldOfView;
        }

        public void Update(float elapsedTime)
        {
            if (this.camera == null) return;

            // Followers advance before the mode branch so CameraInPosition and CameraInTarget
            // return this frame's smoothed values.
            this.UpdateSmoothPositions(elapsedTime);

            switch (this.mode)
            {
                case CameraEffect.Normal: this.UpdateNormalCamera(elapsedTime);break;
                case CameraEffect.EarthQuake: this.UpdateEarthQuakeCamera(elapsedTime); break;
                case CameraEffect.Hazy: this.UpdateHazyCamera(elapsedTime); break;
                case CameraEffect.HandyCam: this.UpdateHandyCamCamera(elapsedTime); break;
                default: throw new ApplicationException("Invalid camera mode: " + this.mode);
            }

            // Setting PrimaryCamera every frame undoes any other camera made primary since the
            // last Update.
            cameraSceneNode.SceneManager.PrimaryCamera = cameraSceneNode;
        }
        #endregion

        #region Private Members

        #region Properties

        /// <summary>
        /// Chooses between the smoothed and raw source position. It relies on the follower being
        /// present, which holds whenever Camera is non-null because the Camera setter builds it.
        /// </summary>
        private Vector3 CameraInPosition { get 
        {
            if (this.smoothEnabled) return this.positionSmoothPosition.Position;
            return this.camera.Position;
        } }

        private Vector3 CameraInTarget
        {
            get
            {
                if (this.smoothEnabled) return this.targetSmoothPosition.Position;
                return this.camera.Target;
            }
        }

        #endregion

        /// <summary>
        /// Wraps the source in RoughPosition and RoughTarget adapters so each SmoothPosition can
        /// follow it as an IPositioned3D. The position follower gets FollowSpeed 0.7 and
        /// MaxDistance 7, the target follower 0.5 and 1, and Reset aligns each with the source at
        /// once.
        /// </summary>
        private void InitializeRoughPositions()
        {
            if (this.camera == null) return;

            this.positionSmoothPosition = new SmoothPosition(new RoughPosition(this.camera));
            this.positionSmoothPosition.FollowSpeed = 0.7f;
            this.positionSmoothPosition.MaxDistance = 7f;
            this.positionSmoothPosition.MediumDistance = 0.5f;
            this.positionSmoothPosition.DeadZone = 0.01f;
            this.positionSmoothPosition.Reset();

            this.targetSmoothPosition = new SmoothPosition(new RoughTarget(this.camera));
            this.targetSmoothPosition.FollowSpeed = 0.5f;
            this.targetSmoothPosition.MaxDistance = 1;
            this.targetSmoothPosition.MediumDistance = 0.5f;
            this.targetSmoothPosition.DeadZone = 0.01f;
            this.targetSmoothPosition.Reset();
        }

        private void UpdateSmoothPositions(float elapsedTime)
        {
            if (this.positionSmoothPosition != null)
                this.positionSmoothPosition.Update(elapsedTime);
            if (this.targetSmoothPosition != null)
                this.targetSmoothPosition.Update(elapsedTime);

        }

        /// <summary>
        /// Without effects, the node takes the smoothed or raw position and target plus the
        /// source's own up vector and field of view.
        /// </summary>
        private void UpdateNormalCamera(float elapsedTime) 
        {
            this.cameraSceneNode.Position = this.CameraInPosition;
            this.cameraSceneNode.Target = this.CameraInTarget;
            this.cameraSceneNode.UpVector = this.camera.UpVector;
            this.cameraSceneNode.FieldOfView = this.camera.FieldOfView;
        }

        private void UpdateEarthQuakeCamera(float elapsedTime)
        {
            // The position generator stands for all three; they are created together, so one null
            // check covers the set.
            if (this.earthQuakePositionNoise == null)
            {
                // Seeds 0, 1 and 2 give position, target and up vector different noise so they do
                // not move in lockstep; the other modes reuse the same seeds.
                this.earthQuakePositionNoise = new AdvancedNoiseGenerator(new PerlinNoiseGenerator(0));
                this.earthQuakeTargetNoise = new AdvancedNoiseGenerator(new PerlinNoiseGenerator(1));
                this.earthQuakeUpVectorNoise = new AdvancedNoiseGenerator(new PerlinNoiseGenerator(2));

                this.earthQuakePositionNoise.Amplitude = 0.07f;
                this.earthQuakeTargetNoise.Amplitude = 0.15f;
                this.earthQuakeUpVectorNoise.Amplitude = 0.04f;


                // Frequency 10 with 10 octaves gives much faster, finer jitter than Hazy's 0.3
                // with 4 octaves.
                this.earthQuakePositionNoise.Frequency = 10f;
                this.earthQuakeTargetNoise.Frequency = 10f;
                this.earthQuakeUpVectorNoise.Frequency = 10f;

                this.earthQuakePositionNoise.Octaves = 10;
                this.earthQuakeTargetNoise.Octaves = 10;
                this.earthQuakeUpVectorNoise.Octaves = 10;

                this.earthQuakePositionNoise.Persistence = 0.7f;
                this.earthQuakeTargetNoise.Persistence = 0.7f;
                this.earthQuakeUpVectorNoise.Persistence = 0.7f;
            }

            // Samples are always taken at Vector3.Zero, so advancing Phase is what moves the
            // output over time. Here Phase grows by five times elapsedTime on each axis: with
            // elapsedTime of 1/60 that is about 0.083 per frame.
            this.earthQuakePositionNoise.Phase += new Vector3(elapsedTime * 5);
            this.earthQuakeTargetNoise.Phase += new Vector3(elapsedTime * 5);
            this.earthQuakeUpVectorNoise.Phase += new Vector3(elapsedTime * 5);

            this.cameraSceneNode.Position = this.CameraInPosition + 
                this.earthQuakeTargetNoise.GetSample(Vector3.Zero) * this.modeMultiplier * 0.5f;
            this.cameraSceneNode.Target = this.CameraInTarget + 
                this.earthQuakeTargetNoise.GetSample(Vector3.Zero) * this.modeMultiplier;
            // Adding noise changes the up vector's length, so the sum is normalized back to unit
            // length.
            this.cameraSceneNode.UpVector = Vector3.Normalize(this.camera.UpVector + 
                this.earthQuakeUpVectorNoise.GetSample(Vector3.Zero) * this.modeMultiplier);
            this.cameraSceneNode.FieldOfView = this.camera.FieldOfView;
        }

        /// <summary>
        /// Slow drift: low frequencies (0.3, and 0.5 for the up vector), larger amplitudes (0.4 for
        /// position and target), and Phase advancing at plain elapsed time.
        /// </summary>
        private void UpdateHazyCamera(float elapsedTime)
        {
            if (this.hazyPositionNoise == null)
            {
                this.hazyPositionNoise = new AdvancedNoiseGenerator(new PerlinNoiseGenerator(0));
                this.hazyTargetNoise = new AdvancedNoiseGenerator(new PerlinNoiseGenerator(1));
                this.hazyUpVectorNoise = new AdvancedNoiseGenerator(new PerlinNoiseGenerator(2));

                this.hazyPositionNoise.Amplitude = 0.4f;
                this.hazyTargetNoise.Amplitude = 0.4f;
                this.hazyUpVectorNoise.Amplitude = 0.2f;


                this.hazyPositionNoise.Frequency = 0.3f;
                this.hazyTargetNoise.Frequency = 0.3f;
                this.hazyUpVectorNoise.Frequency = 0.5f;

                this.hazyPositionNoise.Octaves = 4;
                this.hazyTargetNoise.Octaves = 4;
                this.hazyUpVectorNoise.Octaves = 4;

                this.hazyPositionNoise.Persistence = 0.3f;
                this.hazyTargetNoise.Persistence = 0.3f;
                this.hazyUpVectorNoise.Persistence = 0.3f;
            }

            // Phase advances by elapsedTime itself, a fifth of the EarthQuake rate.
            this.hazyPositionNoise.Phase += new Vector3(elapsedTime);
            this.hazyTargetNoise.Phase += new Vector3(elapsedTime);
            this.hazyUpVectorNoise.Phase += new Vector3(elapsedTime);

            this.cameraSceneNode.Position = this.CameraInPosition + 
                this.hazyPositionNoise.GetSample(Vector3.Zero) * this.modeMultiplier;
                this.cameraSceneNode.Target = this.CameraInTarget + 
                this.hazyTargetNoise.GetSample(Vector3.Zero) * this.modeMultiplier;
                this.cameraSceneNode.UpVector = Vector3.Normalize(this.camera.UpVector +
                    this.hazyUpVectorNoise.GetSample(Vector3.Zero) * this.modeMultiplier);
            this.cameraSceneNode.FieldOfView = this.camera.FieldOfView;
        }

        /// <summary>
        /// Handheld sway: the target moves at frequency 2 with amplitude 0.05, while position
        /// drifts at 0.5 with amplitude 0.2.
        /// </summary>
        private void UpdateHandyCamCamera(float elapsedTime)
        {
            if (this.handyCamPositionNoise == null)
            {
                this.handyCamPositionNoise = new AdvancedNoiseGenerator(new PerlinNoiseGenerator(0));
                this.handyCamTargetNoise = new AdvancedNoiseGenerator(new PerlinNoiseGenerator(1));
                this.handyCamUpVectorNoise = new AdvancedNoiseGenerator(new PerlinNoiseGenerator(2));

                this.handyCamPositionNoise.Amplitude = 0.2f;
                this.handyCamTargetNoise.Amplitude = 0.05f;
                this.handyCamUpVectorNoise.Amplitude = 0.1f;


                this.handyCamPositionNoise.Frequency = 0.5f;
                this.handyCamTargetNoise.Frequency = 2f;
                this.handyCamUpVectorNoise.Frequency = 0.5f;

                this.handyCamPositionNoise.Octaves = 4;
                this.handyCamTargetNoise.Octaves = 4;
                this.handyCamUpVectorNoise.Octaves = 4;

                this.handyCamPositionNoise.Persistence = 0.3f;
                this.handyCamTargetNoise.Persistence = 0.3f;
                this.handyCamUpVectorNoise.Persistence = 0.3f;
            }

            this.handyCamPositionNoise.Phase += new Vector3(elapsedTime);
            this.handyCamTargetNoise.Phase += new Vector3(elapsedTime);
            this.handyCamUpVectorNoise.Phase += new Vector3(elapsedTime);

            // In this mode the position and target offsets are added as generated; only the
            // up-vector offset is scaled by ModeMultiplier.
            this.cameraSceneNode.Position = this.CameraInPosition +
                this.handyCamPositionNoise.GetSample(Vector3.Zero);
                this.cameraSceneNode.Target = this.CameraInTarget +
                this.handyCamTargetNoise.GetSample(Vector3.Zero);
                this.cameraSceneNode.UpVector = Vector3.Normalize(this.camera.UpVector +
                    this.handyCamUpVectorNoise.GetSample(Vector3.Zero) * this.modeMultiplier);
            this.cameraSceneNode.FieldOfView = this.camera.FieldOfView;
        }

        /// <summary>
        /// Near plane 0.01 and far plane 200 bound the rendered depth range; geometry outside it is
        /// clipped.
        /// </summary>
        private void InitializeCamera(SceneManager sceneManager)
        {
            this.cameraSceneNode = new CameraSceneNode(sceneManager);
            this.cameraSceneNode.NearPlane = 0.01f;
            this.cameraSceneNode.FarPlane = 200f;
            // Starting value only: ResetCamera and every Update branch overwrite it with the
            // source camera's field of view.
            this.cameraSceneNode.FieldOfView = MathHelper.PiOver2 * 2f / 3f; // 60°
            sceneManager.PrimaryCamera = this.cameraSceneNode;
        }
        #endregion

        #region Nested Classes

        #region RoughPosition

        /// <summary>
        /// Read-only adapter that reports the source camera's position as a translation matrix. It
        /// reads the camera on each access, so the follower tracks the live position.
        /// </summary>
        private class RoughPosition : IPositioned3D
        {
            IBasicCamera camera;

            public RoughPosition(IBasicCamera camera)
            {
                this.camera = camera;
            }

            public Matrix WorldTransformation { 
                get { return Matrix.CreateTranslation(this.camera.Position); }
                // Writing is rejected; the adapter only reports the camera.
                set { throw new NotSupportedException(); }
            }
        }
        #endregion

        #region RoughTarget

        /// <summary>
        /// Same adapter as RoughPosition, but for the camera's look-at target.
        /// </summary>
        private class RoughTarget : IPositioned3D
        {
            IBasicCamera camera;

            public RoughTarget(IBasicCamera camera)
            {
                this.camera = camera;
            }

            public Matrix WorldTransformation
            {
                get { return Matrix.CreateTranslation(this.camera.Target); }
                set { throw new NotSupportedException(); }
            }
        }
        #endregion

        #endregion

    }
}
