using System;
using Microsoft.Xna.Framework;

namespace SyroZo.Physics
{
    /// <summary>
    /// Force field of a fan: it pushes the bodies inside a cone whose apex is at Position and whose
    /// axis runs along ForceVector. The cone is Range long and RadialRange wide at its far end.
    /// </summary>
    public class FanForceField : IForceField
    {
        private Vector3 position;
        private Vector3 forceVector;
        private float range = 1.0f;
        private float radialRange = 1.0f;

        /// <summary>
        /// Gets or sets the apex of the cone.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Gets or sets the force at the apex; its direction is the axis of the cone.
        /// </summary>
        public Vector3 ForceVector
        {
            get { return forceVector; }
            set { forceVector = value; }
        }

        /// <summary>
        /// Gets or sets the length of the cone along its axis.
        /// </summary>
        public float Range
        {
            get { return range; }
            set { range = value; }
        }

        /// <summary>
        /// Gets or sets the radius of the cone at its far end.
        /// </summary>
        public float RadialRange
        {
            get { return radialRange; }
            set { radialRange = value; }
        }

        /// <summary>
        /// Pushes the body along the axis if its position is inside the cone. The push fades
        /// linearly from the full force at the apex to zero at Range.
        /// </summary>
        /// <param name="rigidBody">The rigid body.</param>
        /// <param name="elapsedTime">The elapsed time which is used for the frame.</param>
        public void Affect(RigidBody rigidBody, Single elapsedTime)
        {
            float strength = forceVector.Length();
            if (strength <= float.Epsilon || range <= 0 || !rigidBody.HasFiniteMass)
                return;

            Vector3 axis = forceVector / strength;
            Vector3 offset = rigidBody.Position - position;
            float distance = Vector3.Dot(offset, axis);
            if (distance < 0 || distance > range)
                return;

            // The cone widens linearly: at half the range a body may be half the radial range off
            // the axis.
            float radialDistance = (offset - axis * distance).Length();
            if (radialDistance > radialRange * distance / range)
                return;

            rigidBody.AddForce(forceVector * (1.0f - distance / range));
        }
    }
}
