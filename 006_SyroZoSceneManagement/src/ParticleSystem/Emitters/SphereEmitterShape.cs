#region Using Statements
using System;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities.Core;
using SyroZo.Utilities;
using Microsoft.Xna.Framework;
#endregion

namespace SyroZo.SceneManagement.ParticleSystem.Emitters
{
    /// <summary>
    /// Implements a spherical shape for a particle emitter.
    /// </summary>
    [Serializable]
    public class SphereEmitterShape:IParticleEmitterShape
    {
        #region Public Properties

        /// <summary>
        /// Gets/Sets the maximum radius of the sphere.
        /// </summary>
        public float Radius
        {
            get
            {
                return this.radius;
            }
            set
            {
                // Negative values are clamped to zero, and MinRadius is pulled down with it, so
                // that MinRadius <= Radius always holds.
                if (value < 0)
                    value = 0;
                this.radius = value;

                if (this.minRadius > this.radius)
                {
                    this.minRadius = this.radius;
                }
            }
        }

        /// <summary>
        /// Gets/Sets the minimum radius of the sphere.
        /// </summary>
        public float MinRadius
        {
            get
            {
                return this.minRadius;
            }
            set
            {
                // Raising the minimum above the maximum pushes the maximum up to match.
                if (value < 0)
                    value = 0;
                this.minRadius = value;

                if (this.radius < this.minRadius)
                {
                    this.radius = this.minRadius;
                }
            }
        }
        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Gets a random position within the shape.
        /// </summary>
        /// <returns>A random position in the shape.</returns>
        public Vector3 GetAnEmitPoint()
        {
            // A random unit direction is scaled by a distance in [minRadius, radius]. With min 0
            // and radius 1 this gives a point in the unit ball, denser toward the centre.
            Vector3 outPosit = Randomizer.RandomUnitVector3();
            outPosit *= Randomizer.NextFloat(minRadius, radius);
            return outPosit;
        }

        public override string ToString()
        {
            return "Sphere Shape";
        }
        #endregion

        #region Private Data Members
        /// <summary>
        /// The maximum radius of the sphere.
        /// </summary>
        private float radius = 1;

        /// <summary>
        /// The minimum radius of the sphere.
        /// </summary>
        private float minRadius = 0;
        #endregion
    }
}
