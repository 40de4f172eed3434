using Microsoft.Xna.Framework;
namespace SyroZo.Utilities.NoiseGeneration
{
  /// <summary>
  /// Interface for noise functions with octave, frequency, amplitude, persistence and phase settings.
  /// </summary>
  public interface IAdvancedNoiseGenerator : INoiseGenerator
  {
    /// <summary>
    /// Gets or sets the number of octaves used for fractal-type effects. 
    /// </summary>
    int Octaves { get; set; }

    /// <summary>
    /// Gets or sets the frequency of the first octave.
    /// </summary>
    /// <value>The frequency.</value>
    float Frequency { get; set; }

    /// <summary>
    /// Gets or sets the amplitude.
    /// </summary>
    float Amplitude { get; set; }

    /// <summary>
    /// Gets or sets the persistence value.
    /// </summary>
    float Persistence { get; set; }

    /// <summary>
    /// Gets or sets a vector for offsetting the input to the function.
    /// </summary>
    Vector3 Phase { get; set; }
  }
}
