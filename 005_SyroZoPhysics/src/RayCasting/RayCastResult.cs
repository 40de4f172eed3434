using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SyroZo.Physics.RayCasting
{
    /// <summary>
    /// Hold information about a ray collision.
    /// </summary>
    public class RayCastResult
    {
        #region Variables

        private RigidBody rigidBody;
        private Vector3 position;
        private Vector3 normal;

        #endregion

        #region Instancing

        /// <summary>
        /// Pool of reused results; instances are never removed, so it grows to the largest number
        /// used between releases.
        /// </summary>
        private static List<RayCastResult> instaces = new List<RayCastResult>();
        /// <summary>
        /// Count of pooled instances handed out since the last ReleaseAllInstances; entries at or
        /// above it are free.
        /// </summary>
        private static Int32 usedInstances = 0;

        /// <summary>
        /// The returned object is pooled: after ReleaseAllInstances a later call may overwrite it,
        /// so callers must not hold it across a release.
        /// </summary>
        public static RayCastResult GetNewInstance(RigidBody rigidBody, Vector3 position, Vector3 normal)
        {
            RayCastResult result = RayCastResult.GetInstanceFromBuffer();

            result.rigidBody = rigidBody;
            result.position = position;
            result.normal = normal;

            return result;
        }

        /// <summary>
        /// Marks every instance free without clearing fields; results obtained earlier stay
        /// readable until reused.
        /// </summary>
        public static void ReleaseAllInstances()
        {
            usedInstances = 0;
        }

        private static RayCastResult GetInstanceFromBuffer()
        {
            RayCastResult instance = null;

            Int32 instaceCount = instaces.Count;

            // Reuse an existing instance when one is free, otherwise grow the pool; either way
            // usedInstances advances by one.
            if (instaceCount > usedInstances)
            {
                instance = instaces[usedInstances];
                usedInstances++;
            }
            else
            {
                instance = new RayCastResult();
                instaces.Add(instance);
                usedInstances++;
            }

            return instance;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        private RayCastResult()
        {}

        #endregion

        #region Properties

        /// <summary>
        /// Gets the collided rigid body.
        /// </summary>
        /// <value>The collided rigid body.</value>
        public RigidBody RigidBody
        {
            get { return this.rigidBody; }
        }

        /// <summary>
        /// Gets the position of the collision.
        /// </summary>
        /// <value>The position of the collision.</value>
        public Vector3 Position
        {
            get { return this.position; }
        }

        /// <summary>
        /// Gets the normal of the collision.
        /// </summary>
        /// <value>The normal of the collision.</value>
        public Vector3 Normal
        {
            get { return this.normal; }
        }

        #endregion
    }
}
