using System;
using Microsoft.Xna.Framework;

namespace SyroZo.Utilities
{
  /// <summary>
  /// Class to simplify use of random numbers.
  /// </summary>
  public static class Randomizer
  {
    #region Private Fields
    private const float PI2 = (float)(2 * Math.PI); // We'll do this multiplication only once.
    private static Random random = new Random(); // Only one random number generator is needed for the whole program.
    #endregion

    #region Methods
    /// <summary>
    /// Returns a random value in the given range.
    /// </summary>
    /// <param name="minValue">The minValue should not be greater than maxValue.</param>
    /// <param name="maxValue">The maxValue should not be smaller than minValue.</param>
    /// <returns>A random value between minValue and maxValue.</returns>
    public static float NextFloat(float minValue, float maxValue)
    {
      if (minValue > maxValue)
        throw new ArgumentOutOfRangeException("minValue", "minValue must no be greater than maxValue.");
      // The product is computed in float before dividing, so a large range can lose precision.
      // random.Next() returns 0 up to int.MaxValue - 1, so maxValue itself is never returned; for
      // example 2 to 6 gives 2 plus 4 times a fraction just under 1.
      return minValue + (maxValue - minValue) * random.Next() / int.MaxValue;
    }

    /// <summary>
    /// Returns a random value between 0 and the given value.
    /// </summary>
    /// <param name="maxValue">The max number this method may return. Should not be negative.</param>
    /// <returns>A random value between 0 and maxValue.</returns>
    public static float NextFloat(float maxValue)
    {
      // Negative values are rejected; with a maxValue of 0 the result is always 0.
      if (maxValue < 0)
        throw new ArgumentException("maxValue is lower than 0.0f.");
      return ((float)random.Next() / (float)int.MaxValue) * maxValue;
    }

    /// <summary>
    /// Returns a random value between 0 and 1.
    /// </summary>
    /// <returns>A random value between 0 and 1.</returns>
    public static float NextFloat()
    {
      return NextFloat(1);
    }


    /// <summary>
    /// Generates a random direction vector with the range of any direction.
    /// </summary>
    /// <returns>A random normalized direction vector.</returns>
    public static Vector3 RandomUnitVector3()
    {
      // Drawing the cosine uniformly from -1 to 1, rather than drawing the angle, spreads the
      // directions evenly over the sphere instead of bunching them near the poles.
      float cosPhi = Randomizer.NextFloat(-1, 1);
      float theta = Randomizer.NextFloat(0, PI2);
      // The sine is kept non-negative because phi lies between 0 and pi; the full circle of theta
      // covers the other side.
      float sinPhi = (float)Math.Sqrt(1 - (cosPhi * cosPhi));
      float X = sinPhi * (float)Math.Cos(theta);
      float Y = sinPhi * (float)Math.Sin(theta);
      return new Vector3(X, Y, cosPhi);
    }


    ///<summary>
    /// Generates a random direction vector on a cone around a given direction, with a given range of incluted angle.
    /// </summary>
    /// <param name="direction">The direction vector used as the axis of the cone. Should be a normalized vector.</param>
    /// <param name="coneAngleMin">The min angle of the cone. Should be more than 0 and less than or equals coneAngleMax.</param>
    /// <param name="coneAngleMax">The max angle of the cone. Should be less than 180 degree and greater than or equals coneAngleMin.</param>
    /// <returns>A random normalized direction vector inside the cone.</returns>
    public static Vector3 RandomUnitVector3(Vector3 direction, float coneAngleMin, float coneAngleMax)
    {
      // The upper bound is a literal slightly larger than pi, so an angle of exactly Math.PI
      // passes.
      if (0f > coneAngleMin || coneAngleMin > 3.142592653589793)
        throw new ArgumentOutOfRangeException("coneAngleMin");
      if (0f > coneAngleMax || coneAngleMax > 3.142592653589793)
        throw new ArgumentOutOfRangeException("coneAngleMax");
      if (coneAngleMin > coneAngleMax)
        throw new ArgumentException("The minimum cone angle should be less than or equal to maximum cone angle.");

      // Cosine decreases on 0 to pi, so the cosine of the max angle is the lower bound; equal min
      // and max angles give directions on the cone surface only.
      float cosPhi = Randomizer.NextFloat((float)Math.Cos(coneAngleMax), (float)Math.Cos(coneAngleMin));
      float theta = Randomizer.NextFloat(0f, PI2);
      float sinPhi = (float)Math.Sqrt(1 - (cosPhi * cosPhi));
      float X = sinPhi * (float)Math.Cos(theta);
      float Y = sinPhi * (float)Math.Sin(theta);
      Vector3 Ran = new Vector3(X, Y, cosPhi);
      // The sample is built around the Z axis and then turned to the given direction.
      return Misc.RotateToDirection(direction, Ran);
    }
    #endregion
  }
}
