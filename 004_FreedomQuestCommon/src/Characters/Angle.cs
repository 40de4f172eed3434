using System;

namespace FreedomQuest.Common.Characters
{
    /// <summary>
    /// An angle kept in radians between -Pi and Pi, so differences take the shorter way round.
    /// </summary>
    public struct Angle
    {
        private float radians;

        /// <summary>
        /// Creates the angle of the given radians, wrapped into -Pi..Pi; e.g. 3/2 Pi gives -Pi/2.
        /// </summary>
        public Angle(float radians)
        {
            this.radians = (float)Math.IEEERemainder(radians, 2 * Math.PI);
        }

        /// <summary>
        /// Gets the angle in radians, between -Pi and Pi.
        /// </summary>
        public float Radians
        {
            get { return this.radians; }
        }

        /// <summary>
        /// Turns this angle toward a target by at most the given step, the shorter way round, and
        /// stops on the target.
        /// </summary>
        public void GoToward(Angle target, float step)
        {
            float difference = (target - this).radians;
            if (Math.Abs(difference) <= step)
            {
                this.radians = target.radians;
            }
            else
            {
                this = new Angle(this.radians + Math.Sign(difference) * step);
            }
        }

        /// <summary>
        /// Gets the turn from b to a, the shorter way round.
        /// </summary>
        public static Angle operator -(Angle a, Angle b)
        {
            return new Angle(a.radians - b.radians);
        }
    }
}
