/*
 * Provides an intro camera that moves between two camera bookmarks. For the first second it lets
 * the player camera update and holds the first bookmark; after that it blends linearly from a
 * start camera to the target bookmark over 7 seconds, building a new snapshot each frame. Once the
 * blend to the last bookmark passes its 7 seconds, no new snapshot is made and the last one is
 * kept. GoToFinalView restarts the blend toward the second bookmark from the current view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities.Core;

using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Entities;

namespace FreedomQuest.Episode101.Scenes
{
    class Scene0008IntroCamera : IBasicCamera
    {
        /// <summary>
        /// Fixed copy of camera values; the blending constructor interpolates field of view,
        /// position, target and up vector component-wise with the same factor.
        /// </summary>
        class CameraSnapshot : IBasicCamera
        {
            float fieldOfView;
            Vector3 position;
            Vector3 target;
            Vector3 upVector = Vector3.Up;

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

            #region ICameraContainer Members

            public float FieldOfView { get { return this.fieldOfView; } }
            public Vector3 Position { get { return this.position; } }
            public Vector3 Target { get { return this.target; } }
            public Vector3 UpVector { get { return this.upVector; } }

            #endregion
        }

        
        

        const float timeBetweenCameras = 7.0f;
        private GameStateManager gameStateManager;

        float time = 0.0f;

        IBasicCamera startCamera;
        List<IBasicCamera> cameraBookmarks = new List<IBasicCamera>();
        /// <summary>
        /// Index of the bookmark being blended toward; once a blend completes, the start camera is
        /// the bookmark before it.
        /// </summary>
        int targetCameraIndex = 1;
        private IBasicCamera currentCamera;
        /// <summary>
        /// Total time since creation, used only to hold the first bookmark during the first second.
        /// </summary>
        private float startTime;

        public Scene0008IntroCamera(GameStateManager gameStateManager)
        {
            this.gameStateManager = gameStateManager;

            // Starts at the first bookmark so the properties are valid before the first Update.
            currentCamera = gameStateManager.CurrentScene.CameraBookmarks["IntroCamera1"];

            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["IntroCamera1"]);
            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["IntroCamera2"]);
        }

        public void GoToFinalView()
        {
            // If called within the first second, Update overwrites startCamera with the first
            // bookmark again.
            startCamera = currentCamera;
            targetCameraIndex = 1;
            time = 0.0f;
        }

        public void Update(float elapsedTime)
        {
            startTime += elapsedTime;
            if (startTime < 1.0f)
            {
                this.gameStateManager.CameraDirector.PlayerCamera.Update(elapsedTime);
                currentCamera = startCamera = cameraBookmarks[0];
                return;
            }

            time += elapsedTime;
            // With two bookmarks the index goes from 1 to 2 after 7 seconds: startCamera becomes
            // the second bookmark, and since 2 exceeds the last index, 1, blending stops.
            if (time > timeBetweenCameras)
            {
                time = 0.0f;
                targetCameraIndex++;
                if (targetCameraIndex <= cameraBookmarks.Count)
                {
                    startCamera = cameraBookmarks[targetCameraIndex - 1];
                }
            }

            if (targetCameraIndex <= cameraBookmarks.Count - 1)
            {
                float blendFactor = time / timeBetweenCameras;
                currentCamera = new CameraSnapshot(startCamera, cameraBookmarks[targetCameraIndex], blendFactor);
            }

        }

        #region ICameraContainer Members

        public float FieldOfView { get { return this.currentCamera.FieldOfView; } }
        public Vector3 Position { get { return this.currentCamera.Position; } }
        public Vector3 Target { get { return this.currentCamera.Target; } }
        public Vector3 UpVector { get { return this.currentCamera.UpVector; } }

        #endregion
    }
}
