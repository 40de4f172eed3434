using Microsoft.Xna.Framework;

namespace SyroZo.Utilities.NoiseGeneration
{
  /// <summary>
  /// Interface for noise functions.
  /// </summary>
  public interface INoiseGenerator
  {
    /// <summary>
    /// Determines the noise value at a given point in space.
    /// </summary>
    Vector3 GetSample(Vector3 position);
  }
}
