/*
 * Moves a small crawling item over ground geometry. Each Move call steers its heading with Perlin
 * noise and steps it forward. It then raycasts against the ground occluders to snap the item onto
 * the surface and tilt it to the surface normal. GroundObject must be set before Move is called,
 * or Move throws. When the ray misses, the transform is left unchanged and Move returns false, so
 * the caller can react.
 */
using System;
using System.Collections.Generic;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Entities;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Control;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;
using SyroZo.Physics;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Services;
using SyroZo.Utilities.NoiseGeneration;
using SyroZo.Physics.RayCasting;

namespace FreedomQuest.Episode101.Items
{
    class Beetle : Item
    {
        #region Private Fields

        private const float rayLength = 0.2f;
        private const float phaseAnimationSpeed = 0.05f;
        private const float moveSpeed = 1.5f;
        private const float steerCoefficient = 5;

        private AdvancedNoiseGenerator noiseGenerator;
        private IEnumerable<IRayOccluder> groundObject;

        #endregion

        public Beetle(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            // An amplitude of half pi scales the sampled steering value; three octaves at
            // persistence 0.25 add smaller wiggles on top of the base frequency.
            noiseGenerator = new AdvancedNoiseGenerator(new PerlinNoiseGenerator());
            noiseGenerator.Frequency = 10;
            noiseGenerator.Amplitude = 0.5f * MathHelper.Pi;
            noiseGenerator.Octaves = 3;
            noiseGenerator.Persistence = 0.25f;
        }

        #region Public Methods

        public IEnumerable<IRayOccluder> GroundObject
        {
            get { return groundObject; }
            set { groundObject = value; }
        }

        internal bool Move(float elapsedTime)
        {
            if (groundObject == null)
            {
                throw new ApplicationException("Ground object is null.");
            }

            Vector3 currentPosition = WorldTransformation.Translation;
            Vector3 currentUp = Vector3.TransformNormal(Vector3.Up, WorldTransformation);
            Vector3 currentForward = Vector3.TransformNormal(Vector3.UnitZ, WorldTransformation);

            Vector3 newForward;
            Vector3 newPosition = GetNewPosition(elapsedTime, currentPosition, currentUp, currentForward, out newForward);

            // The ray runs from 0.2 above the new position to 0.2 below the current one, so a step
            // over a small bump or dip still finds a surface between the two points.
            LimitedRay ray = new LimitedRay(newPosition + currentUp * rayLength, currentPosition - currentUp * rayLength);
            Vector3? point, normal;
            IRayOccluder item;

            
            if (RayOcclusionCalculator.Intersects(groundObject, ray, out point, out normal, out item))
            {
                // The hit normal becomes the new up, so the beetle follows the slope of whatever
                // surface the ray hits.
                WorldTransformation = GetNewTransformation(point.Value, normal.Value, newForward);

                return true;   
            }

            return false;
        }

        #endregion

        #region Private Methods

        private Vector3 GetNewPosition(float elapsedTime, Vector3 currentPosition, Vector3 currentUp, Vector3 currentForward, out Vector3 newForward)
        {
            // All three phase components advance together at 0.05 per unit of time; the wrap tests
            // only X but subtracts 1 from every component.
            noiseGenerator.Phase += new Vector3(elapsedTime * phaseAnimationSpeed);

            while (noiseGenerator.Phase.X > 1)
            {
                noiseGenerator.Phase -= new Vector3(1);
            }

            // The turn angle scales with elapsedTime: a sample of 0.5 at elapsedTime 0.016 gives
            // 0.5 × 0.016 × 5 = 0.04 radians about the current up.
            float angle = noiseGenerator.GetSample(Vector3.Zero).X * elapsedTime * steerCoefficient;
            Matrix matrix = Matrix.CreateFromAxisAngle(currentUp, angle);
            newForward = Vector3.TransformNormal(currentForward, matrix);

            // At moveSpeed 1.5, a step of 0.016 moves the beetle 0.024 units along the steered
            // forward.
            Vector3 newPosition = currentPosition + newForward * moveSpeed * elapsedTime;
            return newPosition;
        }

        private Matrix GetNewTransformation(Vector3 position, Vector3 up, Vector3 forward)
        {
            // Re-derives forward from up and a side vector, so the three axes are perpendicular
            // even when the hit normal is not perpendicular to the steered forward. The normal
            // must not be parallel to forward, or the cross product is zero.
            Vector3 newLeft = Vector3.Normalize(Vector3.Cross(up, forward));
            Vector3 newForward = Vector3.Normalize(Vector3.Cross(newLeft, up));
            Vector3 newUp = Vector3.Normalize(up);

            Matrix transformation = Matrix.Identity;
            transformation.Right = newLeft;
            transformation.Up = newUp;
            // Forward is stored in Backward, the +Z row, because Move reads forward back as UnitZ
            // transformed by this matrix.
            transformation.Backward = newForward;
            transformation.Translation = position;

            return transformation;
        }

        #endregion
    }
}
