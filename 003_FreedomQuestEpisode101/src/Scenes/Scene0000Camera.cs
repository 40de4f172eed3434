/*
 * Keeps a camera fixed at a locator's position, looking along the locator's X axis, and lets the
 * camera stick turn the view up to 60 degrees left or right and 36 degrees up or down. Update adds
 * stick input to two clamped angles and recomputes the target one direction-length ahead of the
 * position.
 */
using System;
using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Episode101.Scenes
{
    internal class Scene0000Camera : IBasicCamera, IAnimated
    {
        #region // Constants
        /// <summary>
        /// These are π/3 rad (60°) horizontally and π/5 rad (36°) vertically; FieldOfView also
        /// returns the horizontal limit.
        /// </summary>
        private const float maxHorizontalRotation = (float)Math.PI / 3.0f;
        private const float maxVerticalRotation = (float)Math.PI / 5.0f;

        /// <summary>
        /// Radians per second at full stick deflection.
        /// </summary>
        private const float horizontalSpeed = 2f;
        private const float verticalSpeed = 2f;
        #endregion

        private Vector3 originalPosition, originalDirection;

        private InputServices inputServices;

        private Vector3 target;
        private float currentHorizontalAngle, currentVerticalAngle;

        public Scene0000Camera(Matrix cameraLocatorTransformation, InputServices inputServices)
        {
            originalPosition = cameraLocatorTransformation.Translation;
            // The locator's X axis is the rest direction; TransformNormal ignores the translation.
            originalDirection = Vector3.TransformNormal(Vector3.UnitX, cameraLocatorTransformation);

            target = originalPosition + originalDirection;

            this.inputServices = inputServices;
        }

        public float FieldOfView
        {
            get { return maxHorizontalRotation; }
        }

        public Vector3 Position
        {
            get { return originalPosition; }
        }

        public Vector3 Target
        {
            get { return target; }
        }

        public Vector3 UpVector
        {
            get { return Vector3.Up; }
        }

        public void Update(float elapsedTime)
        {
            // Stick X is negated, so pushing right lowers the angle. Example: full right for 0.5 s
            // subtracts 1 rad; the next frame would pass −π/3 ≈ −1.047 and is clamped there.
            currentHorizontalAngle += -inputServices.CameraStickAbsolute.X * elapsedTime*horizontalSpeed;
            currentHorizontalAngle = MathHelper.Clamp(currentHorizontalAngle, -maxHorizontalRotation, maxHorizontalRotation);

            currentVerticalAngle += inputServices.CameraStickAbsolute.Y * elapsedTime * verticalSpeed;
            currentVerticalAngle = MathHelper.Clamp(currentVerticalAngle, -maxVerticalRotation, maxVerticalRotation);

            // Tilts about world Z first, then turns about world up. The result is applied to the
            // rest direction, not the last direction, so rounding errors do not build up from
            // frame to frame.
            Matrix rotation = Matrix.CreateFromAxisAngle(Vector3.UnitZ, currentVerticalAngle)*
                                Matrix.CreateFromAxisAngle(Vector3.Up, currentHorizontalAngle);

            Vector3 direction = Vector3.TransformNormal(originalDirection, rotation);
            target = originalPosition + direction;
        }

        public bool UpdateEnabled
        {
            get { return true; }
        }
    }
}
