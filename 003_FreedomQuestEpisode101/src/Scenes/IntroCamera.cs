/*
 * Plays a scripted camera move by sampling smooth 3D curves against a running clock. Points are
 * added through AddCameraPoint, each with a time. Update advances the clock and stores a
 * CameraSnapshot taken from all four curves. The IBasicCamera members simply return that snapshot.
 * CameraSnapshot is also an immutable camera value that can copy a camera or blend two of them.
 */
using Microsoft.Xna.Framework;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Episode101.Scenes
{
    internal class IntroCamera : IBasicCamera
    {
        private float time;

        private SmoothCurve3D positionCurve = new SmoothCurve3D();
        private SmoothCurve3D targetCurve = new SmoothCurve3D();
        private SmoothCurve3D upVectorCurve = new SmoothCurve3D();
        private SmoothCurve3D fieldOfViewCurve = new SmoothCurve3D();

        protected CameraSnapshot currentCamera;

        public IntroCamera()
            : base()
        {
        }

        /// <summary>
        /// Each call adds the camera's state at the given time to all four curves, so they always
        /// share the same keys. Tangents are recomputed after every insertion, so each new point
        /// also reshapes the curve around its neighbours.
        /// </summary>
        protected void AddCameraPoint(IBasicCamera camera, float time)
        {
            positionCurve.AddPoint(camera.Position, time);
            positionCurve.SetTangents();
            targetCurve.AddPoint(camera.Target, time);
            targetCurve.SetTangents();
            upVectorCurve.AddPoint(camera.UpVector, time);
            upVectorCurve.SetTangents();
            // The curves hold only vectors, so the scalar field of view is stored in all three
            // components and read back from X in GetCamera.
            fieldOfViewCurve.AddPoint(new Vector3(camera.FieldOfView), time);
            fieldOfViewCurve.SetTangents();
        }

        public virtual void Update(float elapsedTime)
        {
            time += elapsedTime;

            // Snapshots are taken only here, so the interface properties stay unchanged between
            // updates.
            currentCamera = GetCamera(time);
        }

        public float Time
        {
            get { return time; }
            // Setting Time jumps the clock, but the visible camera changes only at the next
            // Update.
            set { time = value; }
        }

        private CameraSnapshot GetCamera(float time)
        {
            Vector3 position = positionCurve.GetPointOnCurve(time);
            Vector3 target = targetCurve.GetPointOnCurve(time);
            Vector3 upVector = upVectorCurve.GetPointOnCurve(time);
            float fieldOfView = fieldOfViewCurve.GetPointOnCurve(time).X;

            return new CameraSnapshot(position, target, upVector, fieldOfView);
        }

        

        #region ICamera Members

        /// <summary>
        /// These getters read currentCamera, which only Update assigns, so the camera must be
        /// updated at least once before it is queried.
        /// </summary>
        float IBasicCamera.FieldOfView
        {
            get { return currentCamera.FieldOfView; }
        }

        Vector3 IBasicCamera.Position
        {
            get { return currentCamera.Position; }
        }

        Vector3 IBasicCamera.Target
        {
            get { return currentCamera.Target; }
        }

        Vector3 IBasicCamera.UpVector
        {
            get { return currentCamera.UpVector; }
        }

        #endregion
        #region Internal classes

        /// <summary>
        /// Holds one fixed set of camera values. None of its fields change after construction.
        /// </summary>
        protected class CameraSnapshot : IBasicCamera
        {
            private float fieldOfView;
            private Vector3 position;
            private Vector3 target;
            private Vector3 upVector = Vector3.Up;

            public CameraSnapshot(Vector3 position, Vector3 target, Vector3 upVector, float fieldOfView)
            {
                this.position = position;
                this.target = target;
                this.upVector = upVector;
                this.fieldOfView = fieldOfView;
            }

            /// <summary>
            /// Interpolates each component linearly: 0 gives camera1, 1 gives camera2. For example,
            /// with fields of view 40 and 60 and a factor of 0.25, the result is 45.
            /// </summary>
            public CameraSnapshot(IBasicCamera camera1, IBasicCamera camera2, float blendFactor)
            {
                fieldOfView = MathHelper.Lerp(camera1.FieldOfView, camera2.FieldOfView, blendFactor);
                position = Vector3.Lerp(camera1.Position, camera2.Position, blendFactor);
                target = Vector3.Lerp(camera1.Target, camera2.Target, blendFactor);
                upVector = Vector3.Lerp(camera1.UpVector, camera2.UpVector, blendFactor);
            }

            public CameraSnapshot(IBasicCamera camera)
            {
                fieldOfView = camera.FieldOfView;
                position = camera.Position;
                target = camera.Target;
                upVector = camera.UpVector;
            }

            #region ICamera Members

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
    }
}
