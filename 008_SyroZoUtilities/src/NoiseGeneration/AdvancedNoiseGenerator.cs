/*
 * Builds fractal noise by adding up several octaves of an injected INoiseGenerator. GetSample
 * offsets the position by Phase and scales it by Frequency. Then, for each octave, it adds a
 * weighted sample, doubles the position and multiplies the weight by Persistence. The property
 * setters check their ranges before storing a value.
 */
using System;
using Microsoft.Xna.Framework;

namespace SyroZo.Utilities.NoiseGeneration
{
	public class AdvancedNoiseGenerator : IAdvancedNoiseGenerator
	{
		public AdvancedNoiseGenerator(INoiseGenerator noiseGenerator)
		{
			this.noiseGenerator = noiseGenerator;
		}
		
		private INoiseGenerator noiseGenerator;
		private int octaves = 4;
		private float frequency = 1.0f;
		private float amplitude = 1.0f;
		private float persistence = 0.5f;
		private Vector3 phase = Vector3.Zero;
		private float scaleFactor = 1f;
		
		public Vector3 GetSample(Vector3 position)
		{
            var currentWeight = amplitude;
			
			var result = new Vector3(0f);

            // Phase is added before the frequency scaling, so it is measured in unscaled position
            // units.
            position += phase;
            position *= frequency;
			
			// With amplitude 1, persistence 0.5 and 4 octaves, the weights are 1, 0.5, 0.25 and
			// 0.125, which add up to 1.875. With zero octaves the result is a zero vector.
			for (int i = 0; i < octaves; i++)
			{
			    result += noiseGenerator.GetSample(position) * currentWeight;
                
				position *= 2;
				currentWeight *= persistence;
			}
			
			
			return result * scaleFactor;
		}
		
		public int Octaves
		{
			get { return octaves; }
			set
			{
				// Accepts 0 through 16 inclusive.
				if (0 > value || value > 16)
					throw new ArgumentOutOfRangeException("value", "An invalid value set for noise octaves.");
				
				octaves = value;
				
				CalculateScaleFactor();
			}
		}
		
		public float Frequency
		{
			get { return frequency; }
			set
			{
				// Zero, negative values and values at or below float.Epsilon are rejected.
				if (value <= float.Epsilon)
					throw new ArgumentOutOfRangeException("value", "An invalid value set for noise frequency");

				frequency = (float)value;
			}
		}
		
		public float Amplitude
		{
			get { return amplitude; }
			set { amplitude = (float)value; }
		}
		
		public float Persistence
		{
			get { return persistence; }
			set
			{
				if (0f > value || value > 1f)
					throw new ArgumentOutOfRangeException("value", "You set an invalid value for noise persistence.");
				
				persistence = (float)value;
				
				CalculateScaleFactor();
			}
		}

	    public Vector3 Phase
	    {
            get { return phase; }
            set { phase = value; }
	    }
		
		private void CalculateScaleFactor()
		{
		}

	}
}
