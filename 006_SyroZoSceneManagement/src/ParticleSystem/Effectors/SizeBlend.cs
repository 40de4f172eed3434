namespace SyroZo.SceneManagement.ParticleSystem.Effectors
{
    using System;
    using Microsoft.Xna.Framework;


    /// <summary>
    /// Piecewise-linear curve of sizes keyed by positions in 0..1.
    /// </summary>
    [Serializable()]
    public class SizeBlend
    {
        /// <summary>
        /// Holds the positions of the sizes, a value between 0 and 1
        /// </summary>
        float[] positions;

        /// <summary>
        /// Holds the sizes, a value between 0 and 1
        /// </summary>
        float[] sizes;



        public SizeBlend(int count)
        {
            this.positions = new float[count];
            this.sizes = new float[count];
        }

        public SizeBlend() { }


        /// <summary>
        /// Calculates the size at the position
        /// </summary>
        /// <param name="position">Between 0 and 1</param>
        public float GetSizeAt(float position)
        {
            // Positions must be ascending and the first must be 0 or below the smallest lookup;
            // otherwise index i - 1 is out of range.
            for (int i = 0; i < this.positions.Length; i++) {
                if (this.positions[i] == position) {
                    return this.sizes[i];
                }
                else if (this.positions[i] > position) {
                    // Fraction between the two surrounding keys, e.g. position 0.25 between keys 0
                    // and 0.5 gives 0.5.
                    float chosenPosition = (position - this.positions[i - 1]) / (this.positions[i] - this.positions[i - 1]);
                    return MathHelper.Lerp(this.sizes[i - 1], this.sizes[i], chosenPosition);
                }
            }


            // Reached when the position lies beyond the last key.
            throw new ApplicationException("There is no size for the specified position.");
        }


        public float[] Positions
        {
            get { return this.positions; }
            set { this.positions = value; }
        }

        public float[] Sizes
        {
            get { return this.sizes; }
            set { this.sizes = value; }
        }
    }
}
