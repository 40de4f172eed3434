/*
 * Holds up to a fixed number of point-sprite particles and mirrors them into a vertex array and an
 * axis-aligned bounding box. Update runs three steps in order. First, particles age and dead ones
 * are dropped. Next, survivors are copied into the first NumberOfActiveParticles vertex slots.
 * Last, the box is rebuilt, at most every half second once it exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SyroZo.UI;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.RenderableNodes;

namespace SyroZo.SceneManagement.ParticleSystem
{
    public class PointSpriteParticlePool : IParticlePool
    {
        /// <summary>
        /// Seconds that must build up between bounding box rebuilds once a box exists.
        /// </summary>
        const float MinTimeBetweenBoundingBoxUpdate = 0.5f;

        int capacity;
        List<PointSpriteParticle> particles = new List<PointSpriteParticle>();
        List<PointSpriteParticle> particlesToBeDeleted = new List<PointSpriteParticle>();
        /// <summary>
        /// Sized to capacity once; each Update rewrites only the first NumberOfActiveParticles
        /// entries, and later slots keep earlier values.
        /// </summary>
        PointSpriteParticleVertex[] particlesVertices;

        AxisAlignedBoundingBoxVolume boundingVolume;
        bool isBoundingBoxUpToDate;
        /// <summary>
        /// Starts large so that the Update after the first box is built already passes the rate
        /// lock and rebuilds.
        /// </summary>
        float lastTimeFromBoundingBoxUpdate = 1000f;

        Vector3[] particlePositions;

        public PointSpriteParticlePool(int capacity)
        {
            this.capacity = capacity;
            particlesVertices = new PointSpriteParticleVertex[capacity];
            particles = new List<PointSpriteParticle>(capacity);
        }

        #region Fields

        public int Capacity
        {
            get { return capacity; }
        }

        public int NumberOfActiveParticles
        {
            get { return particles.Count; }
        }

        public IBoundingVolume BoundingVolume
        {
            get 
            {
                // With no box yet or no live particles, the shared null volume is returned, so a
                // box left from earlier particles is never exposed.
                if ((boundingVolume == null) || (NumberOfActiveParticles == 0))
                {
                    return NullBoundingVolume.Singletone;
                }

                return boundingVolume; 
            }
        }

        internal PointSpriteParticleVertex[] ParticleVertices
        {
            // Returns the pool's own array, not a copy, so readers see each Update's writes.
            get { return particlesVertices; }
        }

        #endregion

        #region Methods

        public bool AddParticle(Vector3 startingPosition, Vector3 startingVelocity, float life)
        {
            // Rejects once Count reaches capacity. With capacity 100, the call made at Count 99
            // succeeds and the next returns false; capacity 0 rejects every particle.
            if (particles.Count > capacity - 1)
            {
                return false;
            }

            PointSpriteParticle newParticle = new PointSpriteParticle();
            newParticle.Position = startingPosition;
            newParticle.Velocity = startingVelocity;
            newParticle.Life = life;
            newParticle.Age = 0;
            newParticle.Rotation = 0;

            particles.Add(newParticle);

            return true;
        }
        
        public void Update(float elapsedTime)
        {
            UpdateParticles(elapsedTime);
            UpdateParticleVertices();
            UpdateBoundingVolume(elapsedTime);
        }

        private void UpdateParticles(float elapsedTime)
        {
            // Dead particles are only collected here and removed after the loop, since removing
            // inside an index loop would skip the following element.
            for (int i = 0; i < particles.Count; i++)
            {
                PointSpriteParticle currentParticle = particles[i];

                //Update the particle
                currentParticle.Update(elapsedTime);

                //If the particle is Dead
                if (currentParticle.IsDead)
                {
                    //Mark to be deleted
                    particlesToBeDeleted.Add(currentParticle);
                }
            }

            //Detele Dead Particle
            for (int i = 0; i < particlesToBeDeleted.Count; i++)
            {
                particles.Remove(particlesToBeDeleted[i]);
            }

            particlesToBeDeleted.Clear();

            // Particles moved, so the box must be recomputed the next time the rate lock lets
            // UpdateBoundingVolume through.
            isBoundingBoxUpToDate = false;
        }

        private void UpdateParticleVertices()
        {
            // Struct elements are written in place through the array index; vertex slot i matches
            // particle i after removal.
            for (int i = 0; i < particles.Count; i++)
            {
                particlesVertices[i].Position = particles[i].Position;
                particlesVertices[i].Color = particles[i].Color;
                particlesVertices[i].Size = particles[i].Size;
                particlesVertices[i].Rotation = particles[i].Rotation;
            }
        }

        public IEnumerator<BaseParticle> GetEnumerator()
        {
            foreach (var item in particles)
            {
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return particles.GetEnumerator();
        }

        private void UpdateBoundingVolume(float elapsedTime)
        {
            lastTimeFromBoundingBoxUpdate += elapsedTime;

            //Bound Box Update rate lock
            if (boundingVolume != null)
            {
                if (lastTimeFromBoundingBoxUpdate < MinTimeBetweenBoundingBoxUpdate)
                {
                    return;
                }
                else
                {
                    lastTimeFromBoundingBoxUpdate = 0f;
                }
            }

            if (isBoundingBoxUpToDate)
            {
                return;
            }

            //If there is not particle, don't bother one
            if (NumberOfActiveParticles == 0)
            {
                // With zero particles no box is built or changed; the getter hides the old one
                // instead.
                return;
            }

            if (particlePositions == null)
            {
                particlePositions = new Vector3[capacity];
            }

            // Min starts at the largest float and max at Single.MinValue, the most negative float,
            // so the first particle sets all six bounds.
            float minX = Single.MaxValue;
            float minY = Single.MaxValue;
            float minZ = Single.MaxValue;
            float maxX = Single.MinValue;
            float maxY = Single.MinValue;
            float maxZ = Single.MinValue;
            int i;
            Vector3 currentPosition;

            for (i = 0; i < particles.Count; i++)
            {
                currentPosition = particles[i].Position;

                if (currentPosition.X > maxX)
                {
                    maxX = currentPosition.X;
                }
                if (currentPosition.Y > maxY)
                {
                    maxY = currentPosition.Y;
                }
                if (currentPosition.Z > maxZ)
                {
                    maxZ = currentPosition.Z;
                }
                if (currentPosition.X < minX)
                {
                    minX = currentPosition.X;
                }
                if (currentPosition.Y < minY)
                {
                    minY = currentPosition.Y;
                }
                if (currentPosition.Z < minZ)
                {
                    minZ = currentPosition.Z;
                }
            }

            BoundingBox boundingBox = new BoundingBox(new Vector3(minX, minY, minZ), new Vector3(maxX, maxY, maxZ));

            // A single particle gives equal min and max, a zero-size box, before Grow is applied
            // with this 0.1.
            float sizeAddition = 0.1f;
            boundingBox = boundingBox.Grow(sizeAddition);

            if (boundingVolume == null)
            {
                boundingVolume = new AxisAlignedBoundingBoxVolume(boundingBox);
            }
            else
            {
                // The existing volume object is updated in place, so anyone holding the reference
                // from BoundingVolume sees the new box.
                boundingVolume.BoundingBox = boundingBox;
            }

            isBoundingBoxUpToDate = true;
        }

        #endregion
    }
}
