using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement
{
    /// <summary>
    /// Implements a 3D camera
    /// </summary>
    public class CameraSceneNode : SceneNode, ICamera
    {
        /// <summary>
        /// Defaults look from (10,10,10) toward the origin; all matrices are built lazily from
        /// these fields.
        /// </summary>
        private Vector3 position = new Vector3(10, 10, 10);
        private Vector3 target = new Vector3(0,0,0);
        private Vector3 upVector = Vector3.Up;
        private float nearPlane = 0.1f;
        private float farPlane = 100.0f;
        private float fieldOfView = (float)Math.PI / 2;
        private Size resolution;

        private Matrix viewMatrix;
        private Matrix projectionMatrix;
        private BoundingFrustum viewFrustum;

        /// <summary>
        /// These flags drive lazy rebuilding; every setter that feeds a matrix clears the matching
        /// flag and the frustum flag.
        /// </summary>
        private bool isViewMatrixUpToDate = false;
        private bool isProjectionMatrixUpToDate = false;
        private bool isViewFrustumUptoDate = false;

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of Camera class.
        /// Camera class is an encapsulation for the view and projection matrices.
        /// It also provides additional functionalities such as getting the view volume,
        /// getting a pivot ray corresponding to a position on the screen, doing projecttion
        /// and unprojection, etc.
        /// </summary>
        public CameraSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
            // Starts from the current back buffer size; the reset handler below keeps it in sync
            // afterwards.
            resolution = new Size(
                sceneManager.RenderServices.GraphicsDevice.PresentationParameters.BackBufferWidth,
                sceneManager.RenderServices.GraphicsDevice.PresentationParameters.BackBufferHeight
                );
            
            // After a device reset the back buffer can have another size, so the aspect ratio is
            // refreshed.
            sceneManager.RenderServices.GraphicsDevice.DeviceReset += new EventHandler(OnDeviceReset);
        }

        #endregion

        #region Public members

        /// <summary>
        /// Gets a ray corresponding to a screen coordinate
        /// </summary>
        /// <param name="pointOnScreen">Screen position</param>
        /// <returns>A ray towards outside the screen</returns>
        public Ray GetPickRay(Vector2 pointOnScreen)
        {
            // create 2 positions in screenspace using the cursor position. 0 is as
            // close as possible to the camera, 1 is as far away as possible.
            Vector3 nearSource = new Vector3(pointOnScreen.X, pointOnScreen.Y, 0f);
            // Depth 1 unprojects onto the far plane, so the ray spans the whole view volume.
            Vector3 farSource = new Vector3(pointOnScreen.X, pointOnScreen.Y, 1f);

            // use Viewport.UnProject to tell what those two screen space positions
            // would be in world space. we'll need the projection matrix and view
            // matrix, which we have saved as member variables. We also need a world
            // matrix, which can just be identity.
            Matrix world = Matrix.CreateTranslation(0, 0, 0);

            // Unprojects through the current viewport, so pointOnScreen must be in that viewport's
            // pixel coordinates.
            Vector3 nearPoint = this.SceneManager.RenderServices.GraphicsDevice.Viewport.Unproject(nearSource, ProjectionMatrix, ViewMatrix, world);
            
            Vector3 farPoint = this.SceneManager.RenderServices.GraphicsDevice.Viewport.Unproject(farSource, ProjectionMatrix, ViewMatrix, world);

            // find the direction vector that goes from the nearPoint to the farPoint
            // and normalize it....
            Vector3 direction = farPoint - nearPoint;
            // The ray direction must be unit length for ray distance tests to be in world units.
            direction.Normalize();

            // then create a new ray using nearPoint as the source.
            Ray pickRay = new Ray(nearPoint, direction);

            return pickRay;
        }

        public Vector3 Project(Vector3 pointIn3DSpace)
        {
            // An identity world matrix means the point is taken as already in world space.
            return this.SceneManager.RenderServices.GraphicsDevice.Viewport.Project(pointIn3DSpace, ProjectionMatrix, ViewMatrix, Matrix.Identity);
        }

        public Vector3 UnProject(Vector3 pointInScreenSpace)
        {
            return this.SceneManager.RenderServices.GraphicsDevice.Viewport.Unproject(pointInScreenSpace, ProjectionMatrix, ViewMatrix, Matrix.Identity);
        }

        /// <summary>
        /// Gets or sets the position of the camera
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                isViewMatrixUpToDate = false;
                isViewFrustumUptoDate = false;
            }
        }
        /// <summary>
        /// Gets or sets the target of the camera (i.e. the is the point that the camera is looking at)
        /// </summary>
        public Vector3 Target
        {
            get { return target; }
            set
            {
                target = value;
                isViewMatrixUpToDate = false;
                isViewFrustumUptoDate = false;
            }
        }
        /// <summary>
        /// Gets or sets the up vector of the camera
        /// </summary>
        public Vector3 UpVector
        {
            get { return upVector; }
            set
            {
                upVector = value;
                isViewMatrixUpToDate = false; 
                isViewFrustumUptoDate = false;
            }
        }
        /// <summary>
        /// Gets or sets the distance of the near plane
        /// </summary>
        public float NearPlane
        {
            get { return nearPlane; }
            set 
            { 
                nearPlane = value;
                isProjectionMatrixUpToDate = false;
                isViewFrustumUptoDate = false;
            }
        }
        /// <summary>
        /// Gets or sets the distance of the far plane
        /// </summary>
        public float FarPlane
        {
            get { return farPlane; }
            set 
            {
                farPlane = value;
                isProjectionMatrixUpToDate = false;
                isViewFrustumUptoDate = false;
            }
        }
        /// <summary>
        /// Gets or sets the field of view factor (radians). Values above 135 degrees are clamped to 135 degrees.
        /// </summary>
        public float FieldOfView
        {
            get { return fieldOfView; }
            set
            {
                // Caps the angle at 135 degrees, about 2.356 radians, so the perspective tangent
                // stays finite. Zero or negative values are not checked.
                if (value > Math.PI * 135.0 / 180.0)
                    value = (float)Math.PI * 135.0f / 180.0f;

                fieldOfView = value;
                isProjectionMatrixUpToDate = false;
                isViewFrustumUptoDate = false;
            }
        }
        /// <summary>
        /// Gets or sets the resolution (i.e. screen width and height)
        /// </summary>
        public Size Resolution
        {
            get { return resolution; }
            set
            {
                resolution = value;
                isProjectionMatrixUpToDate = false;
                isViewFrustumUptoDate = false;
            }
        }

        public Microsoft.Xna.Framework.Matrix ViewMatrix
        {
            get
            {
                UpdateViewMatrix();
                return viewMatrix;
            }
        }

        public Microsoft.Xna.Framework.Matrix ProjectionMatrix
        {
            get
            {
                UpdateProjectionMatrix();
                return projectionMatrix;
            }
        }

        public Microsoft.Xna.Framework.BoundingFrustum ViewFrustum
        {
            get
            {
                UpdateViewFrustum();
                return viewFrustum;
            }
        }

        #endregion

        #region Private members

        void OnDeviceReset(object sender, EventArgs e)
        {
            // Goes through the property so the projection and frustum are marked stale.
            Resolution = new Size(
                this.SceneManager.RenderServices.GraphicsDevice.PresentationParameters.BackBufferWidth,
                this.SceneManager.RenderServices.GraphicsDevice.PresentationParameters.BackBufferHeight);
        }

        /// <summary>
        /// Updates view matrix if it needs to be updated.
        /// Same as all other Update functions, this method is used in lazy evaluation of the
        /// view matrix and can be called by answer properties.
        /// </summary>
        void UpdateViewMatrix()
        {
            if (isViewMatrixUpToDate)
                return;

            viewMatrix = Matrix.CreateLookAt(position, target, upVector);
            isViewMatrixUpToDate = true;
        }

        /// <summary>
        /// Updates the projection matrix if it needs to be updated.
        /// Same as all other Update functions, this method is used in lazy evaluation of the
        /// projection matrix and can be called by answer properties.
        /// </summary>
        void UpdateProjectionMatrix()
        {
            if (isProjectionMatrixUpToDate)
                return;

            // A zero height gives an infinite aspect ratio, so Resolution must be set before the
            // first projection is built.
            float aspectRatio = (float)Resolution.Width / (float)Resolution.Height;
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlane, farPlane);
            isProjectionMatrixUpToDate = true;
        }

        /// <summary>
        /// Updates view frustum if it needs to be updated.
        /// Same as all other Update functions, this method is used in lazy evaluation of the
        /// view frustum and can be called by answer properties.
        /// </summary>
        void UpdateViewFrustum()
        {
            if (isViewFrustumUptoDate)
                return;

            // Uses the properties, not the fields, so both matrices are brought up to date first.
            Matrix viewProjection = ViewMatrix * ProjectionMatrix;

            // The frustum object is created once and updated in place afterwards.
            if (viewFrustum == null)
                viewFrustum = new BoundingFrustum(viewProjection);
            else
                viewFrustum.Matrix = viewProjection;

            isViewFrustumUptoDate = true;
        }

        #endregion
    }
}
