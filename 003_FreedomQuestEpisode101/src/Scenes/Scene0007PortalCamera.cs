/*
 * Drives a scripted camera that holds on the PortalCamera1 bookmark and then slides to
 * PortalCamera2. For the first second of elapsed time, Update keeps updating the player camera and
 * pins the view to the first bookmark. After that it blends from a start camera to the target
 * bookmark over seven seconds, building a new CameraSnapshot each frame. The public properties
 * read from whichever camera is current, and GoToFinalView restarts the slide from the current
 * view.
 */
namespace FreedomQuest.Episode101.Scenes
{
    using FreedomQuest.Common.Entities;
    using Microsoft.Xna.Framework;
    using FreedomQuest.Common.Logic;
    using SyroZo.Utilities.Core;
    using System.Collections.Generic;

    /// <summary>
    /// Implements a camera that will show panorama of the portals.
    /// </summary>
    internal class Scene0007PortalCamera : IBasicCamera
    {
        #region Constants
        private const float timeBetweenCameras = 7f;
        #endregion

        #region Structs

        /// <summary>
        /// Holds one fixed set of camera values: either a copy of another camera or a linear blend
        /// of two. Each component is interpolated separately, so a blendFactor of 0 gives camera1
        /// and 1 gives camera2.
        /// </summary>
        private class CameraSnapshot : IBasicCamera
        {
            #region Private Data Members

            private float fieldOfView;
            private Vector3 position;
            private Vector3 target;
            private Vector3 upVector = Vector3.Up;

            #endregion

            #region Constructors

            public CameraSnapshot(IBasicCamera camera1, IBasicCamera camera2, float blendFactor)
            {
                this.fieldOfView = MathHelper.Lerp(camera1.FieldOfView, camera2.FieldOfView, blendFactor);
                this.position = Vector3.Lerp(camera1.Position, camera2.Position, blendFactor);
                this.target = Vector3.Lerp(camera1.Target, camera2.Target, blendFactor);
                this.upVector = Vector3.Lerp(camera1.UpVector, camera2.UpVector, blendFactor);
            }

            public CameraSnapshot(IBasicCamera camera)
            {
                this.fieldOfView = camera.FieldOfView;
                this.position = camera.Position;
                this.target = camera.Target;
                this.upVector = camera.UpVector;
            }

            #endregion

            #region Public Properties

            public float FieldOfView
            {
                get { return fieldOfView; }
            }

            public Vector3 Position
            {
                get { return position; }
            }

            public Vector3 Target
            {
                get { return target; }
            }

            public Vector3 UpVector
            {
                get { return upVector; }
            }

            #endregion
        }
        #endregion

        #region Data Members

        GameStateManager gameStateManager;
        /// <summary>
        /// Seconds into the current slide. Reset to 0 when a slide ends.
        /// </summary>
        float time;
        IBasicCamera startCamera;            // Start position.
        IBasicCamera currentCamera;          // Current position.
        /// <summary>
        /// Total elapsed seconds, used only for the one-second hold at the start.
        /// </summary>
        float startTime;
        List<IBasicCamera> cameraBookmarks = new List<IBasicCamera>();
        /// <summary>
        /// Index of the bookmark being blended toward. Blending happens only while it is at most
        /// the last index, which with two bookmarks means index 1.
        /// </summary>
        int targetCameraIndex = 1;

        #endregion

        #region Constructors

        public Scene0007PortalCamera(GameStateManager gameStateManager)
        {
            this.gameStateManager = gameStateManager;
            this.currentCamera = gameStateManager.CurrentScene.CameraBookmarks["PortalCamera1"];

            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["PortalCamera1"]);
            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["PortalCamera2"]);
        }

        #endregion

        public void GoToFinalView()
        {
            // Starts a fresh seven-second slide from the current view toward bookmark 1. During
            // the first second, Update still overrides it.
            this.startCamera = this.currentCamera;
            this.targetCameraIndex = 1;
            this.time = 0;
        }

        #region Public Methods

        /// <summary>
        /// Updates all the camera parameters.
        /// </summary>
        public void Update(float elapsedTime)
        {
            startTime += elapsedTime;

            if (this.startTime < 1)
            {
                this.gameStateManager.CameraDirector.PlayerCamera.Update(elapsedTime);
                // Also sets startCamera, which the blend below needs.
                this.currentCamera = this.startCamera = this.cameraBookmarks[0];

                return;
            }

            this.time = this.time + elapsedTime;
            // When a slide passes seven seconds, the target moves on and the old target becomes
            // the start. With two bookmarks the index becomes 2, so blending stops and
            // currentCamera keeps its last snapshot, which is close to PortalCamera2.
            if (this.time > timeBetweenCameras)
            {
                this.time = 0;
                this.targetCameraIndex++;

                if (this.targetCameraIndex <= this.cameraBookmarks.Count)
                {
                    this.startCamera = this.cameraBookmarks[this.targetCameraIndex - 1];
                }
            }

            // For example, 3.5 seconds into the slide the factor is 3.5 / 7 = 0.5, halfway between
            // the start camera and the target.
            if (this.targetCameraIndex <= this.cameraBookmarks.Count - 1)
            {
                // Blend the current snapshot.
                float blendFactor = (float)this.time / timeBetweenCameras;
                this.currentCamera = new CameraSnapshot(this.startCamera, this.cameraBookmarks[this.targetCameraIndex], blendFactor);
            }
        }

        #endregion

        #region Public Properties

        public float FieldOfView
        {
            get { return this.currentCamera.FieldOfView; }
        }

        public Vector3 Position
        {
            get { return this.currentCamera.Position; }
        }

        public Vector3 Target
        {
            get { return this.currentCamera.Target; }
        }

        public Vector3 UpVector
        {
            get { return this.currentCamera.UpVector; }
        }

        #endregion
    }
}
