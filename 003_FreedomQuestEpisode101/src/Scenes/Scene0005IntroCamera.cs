/*
 * Drives an intro camera that blends through a list of bookmarks: a snapshot of the player camera,
 * then the scene bookmarks IntroCam1 to IntroCam3. For the first second of updates it keeps
 * updating the player camera and re-snapshots it as bookmark 0 and as the current view. After
 * that, each update blends field of view, position, target and up vector linearly from startCamera
 * toward the target bookmark over four seconds, then moves to the next index. GoToPortalView
 * restarts the blend from the current view toward the last bookmark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FreedomQuest.Common.Logic;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Episode101.Scenes
{
    class Scene0005IntroCamera : IBasicCamera
    {
        /// <summary>
        /// Stores a fixed camera state: either a copy of another camera's four properties or their
        /// linear blend, so later changes to the source camera do not move it.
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

        private const float timeBetweenCameras = 4;
        private GameStateManager gameStateManager;
        private float time;
        private IBasicCamera startCamera;
        private IBasicCamera currentCamera;
        private float startTime;


        private List<IBasicCamera> cameraBookmarks = new List<IBasicCamera>();
        /// <summary>
        /// Index 0 is the starting snapshot, so the first blend targets IntroCam1.
        /// </summary>
        private int targetCameraIndex = 1;
        public Scene0005IntroCamera(GameStateManager gameStateManager)
        {
            this.gameStateManager = gameStateManager;
            cameraBookmarks.Add(new CameraSnapshot(gameStateManager.CameraDirector.PlayerCamera));
            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["IntroCam1"]);
            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["IntroCam2"]);
            cameraBookmarks.Add(gameStateManager.CurrentScene.CameraBookmarks["IntroCam3"]);


            // Replaces bookmark 0 with a fresh snapshot and points startCamera and currentCamera
            // at it, so the properties are valid before the first Update.
            currentCamera = startCamera = cameraBookmarks[0] = new CameraSnapshot (gameStateManager.CameraDirector.PlayerCamera);
        }
        public void GoToPortalView()
        {
            // Starting from currentCamera keeps the view continuous when this is called mid-blend;
            // index 3 is the last bookmark, IntroCam3.
            startCamera = currentCamera;
            targetCameraIndex = 3;
            time = 0;
        }
        public void Update (float elapsedTime)
        {
            startTime += elapsedTime;
            // While this branch runs, the blend clock does not advance, so the sequence starts
            // from the player camera's latest state.
            if (startTime < 1)
            {
                gameStateManager.CameraDirector.PlayerCamera.Update(elapsedTime);

                cameraBookmarks[0] = new CameraSnapshot(gameStateManager.CameraDirector.PlayerCamera);
                currentCamera = startCamera = cameraBookmarks[0];
                return;
            }


            time += elapsedTime;
            // With four bookmarks, after four seconds the index goes from 1 to 2 and the blend
            // starts at bookmark 1. At index 4, startCamera becomes bookmark 3 but there is no
            // target, so the view stops changing. Resetting time to 0 drops any overshoot.
            if (time > timeBetweenCameras)
            {
                time = 0;
                targetCameraIndex++;
                if (targetCameraIndex <= cameraBookmarks.Count)
                    startCamera = cameraBookmarks[targetCameraIndex - 1];
            }

            if (targetCameraIndex <= cameraBookmarks.Count - 1)
            {
                // For example, at time 2 the factor is 0.5, halfway between the two cameras.
                float blendFactor = time / timeBetweenCameras;
                currentCamera = new CameraSnapshot (startCamera, cameraBookmarks[targetCameraIndex], blendFactor);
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
