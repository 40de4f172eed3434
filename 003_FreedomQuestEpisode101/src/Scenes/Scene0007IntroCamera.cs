/*
 * Runs the same bookmark-blending intro camera with a player-camera snapshot plus IntroCam1 to
 * IntroCam5, using three seconds per leg. For the first second of updates the player camera keeps
 * updating and is re-snapshotted as bookmark 0 and the current view. After that, each update
 * blends the four camera properties from startCamera toward cameraBookmarks[targetCameraIndex].
 * GoToKeypadView jumps the target to the last bookmark. Once the index passes the end, the last
 * blended view is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FreedomQuest.Common.Logic;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Episode101.Scenes
{
    class Scene0007IntroCamera : IBasicCamera
    {
        /// <summary>
        /// Stores a fixed camera state, either copied from one camera or blended linearly between
        /// two cameras by blendFactor.
        /// </summary>
        private class CameraSnapshot : IBasicCamera
        {
            private float fieldOfView;
            private Vector3 position;
            private Vector3 target;
            private Vector3 upVector = Vector3.Up;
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

            #region IBasicCamera Members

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

        private const float timeBetweenCameras = 3;
        private GameStateManager gameStateManager;
        private float time;
        private IBasicCamera startCamera;
        private IBasicCamera currentCamera;
        private float startTime;


        private List<IBasicCamera> cameraBookmarks = new List<IBasicCamera>();
        /// <summary>
        /// Index 0 is the starting snapshot, so the first leg heads to IntroCam1.
        /// </summary>
        private int targetCameraIndex = 1;
        public Scene0007IntroCamera(GameStateManager gameStateManager)
        {
            this.gameStateManager = gameStateManager;
            // currentCamera is valid from construction, but startCamera is first assigned in
            // Update's first-second branch or by GoToKeypadView.
            currentCamera = new CameraSnapshot ( gameStateManager.CameraDirector.PlayerCamera);
            cameraBookmarks.Add(new CameraSnapshot(gameStateManager.CameraDirector.PlayerCamera));
            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["IntroCam1"]);
            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["IntroCam2"]);
            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["IntroCam3"]);
            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["IntroCam4"]);
            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["IntroCam5"]);
        }
        public void GoToKeypadView()
        {
            // The blend restarts from the current, possibly mid-blend, view toward index 5,
            // IntroCam5, and the clock is reset to 0.
            startCamera = currentCamera;
            targetCameraIndex = 5;
            time = 0;
        }
        public void Update(float elapsedTime)
        {
            startTime += elapsedTime;
            // startTime only ever grows, so this branch applies only to the first second of total
            // update time.
            if (startTime < 1)
            {
                gameStateManager.CameraDirector.PlayerCamera.Update(elapsedTime);

                // Bookmark 0 is refreshed so the first leg begins where the player camera is now.
                cameraBookmarks[0] = new CameraSnapshot(gameStateManager.CameraDirector.PlayerCamera);
                currentCamera = startCamera = cameraBookmarks[0];
                return;
            }
                


            time += elapsedTime;
            // With six bookmarks, the index steps 1→2→…→6, one step every three seconds. At 6,
            // startCamera becomes bookmark 5 and no further blend is built.
            if (time > timeBetweenCameras)
            {
                time = 0;
                targetCameraIndex++;
                if (targetCameraIndex <= cameraBookmarks.Count)
                    startCamera = cameraBookmarks[targetCameraIndex - 1];
            }

            if (targetCameraIndex <= cameraBookmarks.Count - 1)
            {
                // For example, at time 1.5 the factor is 0.5; just before a step it approaches 1.
                float blendFactor = time / timeBetweenCameras;
                currentCamera = new CameraSnapshot(startCamera, cameraBookmarks[targetCameraIndex], blendFactor);
            }
        }



        #region IBasicCamera Members

        public float FieldOfView
        {
            get { return currentCamera.FieldOfView; }
        }

        public Vector3 Position
        {
            get { return currentCamera.Position; }
        }

        public Vector3 Target
        {
            get { return currentCamera.Target; }
        }

        public Vector3 UpVector
        {
            get { return currentCamera.UpVector; }
        }

        #endregion
    }
}
