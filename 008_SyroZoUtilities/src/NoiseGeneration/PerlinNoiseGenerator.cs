using System;
using Microsoft.Xna.Framework;

namespace SyroZo.Utilities.NoiseGeneration
{
	/// <summary>
	/// Gradient (Perlin) noise in three dimensions. Each component of a sample is an independent
	/// noise channel, smooth in space, about -1 to 1, and zero on every whole-number point of its
	/// own lattice.
	/// </summary>
	public class PerlinNoiseGenerator : INoiseGenerator
	{
		/// <summary>
		/// The Y and Z channels read the same lattice at these offsets, so the three components
		/// do not move together.
		/// </summary>
		private static readonly Vector3 yChannelOffset = new Vector3(31.416f, 47.853f, 12.793f);
		private static readonly Vector3 zChannelOffset = new Vector3(-71.029f, 23.157f, 95.411f);

		/// <summary>
		/// A shuffle of 0..255 stored twice, so lookups of index plus one need no wrapping.
		/// </summary>
		private int[] permutation = new int[512];

		/// <summary>
		/// Uses a random seed, so each generator gives its own noise.
		/// </summary>
		public PerlinNoiseGenerator()
			: this(new Random())
		{
		}

		/// <summary>
		/// Generators made with the same seed give the same noise.
		/// </summary>
		public PerlinNoiseGenerator(int seed)
			: this(new Random(seed))
		{
		}

		private PerlinNoiseGenerator(Random random)
		{
			for (int i = 0; i < 256; i++)
				permutation[i] = i;
			for (int i = 255; i > 0; i--)
			{
				int j = random.Next(i + 1);
				int swap = permutation[i];
				permutation[i] = permutation[j];
				permutation[j] = swap;
			}
			for (int i = 0; i < 256; i++)
				permutation[256 + i] = permutation[i];
		}

		/// <see cref="INoiseGenerator.GetSample"/>
		public Vector3 GetSample(Vector3 position)
		{
			return new Vector3(
				GetNoise(position),
				GetNoise(position + yChannelOffset),
				GetNoise(position + zChannelOffset));
		}

		/// <summary>
		/// Blends the gradients of the eight lattice corners around the point with a quintic
		/// fade, so the noise and its slope are continuous across cells.
		/// </summary>
		private float GetNoise(Vector3 position)
		{
			float floorX = (float)Math.Floor(position.X);
			float floorY = (float)Math.Floor(position.Y);
			float floorZ = (float)Math.Floor(position.Z);
			int cellX = (int)floorX & 255;
			int cellY = (int)floorY & 255;
			int cellZ = (int)floorZ & 255;
			float x = position.X - floorX;
			float y = position.Y - floorY;
			float z = position.Z - floorZ;
			float u = Fade(x);
			float v = Fade(y);
			float w = Fade(z);

			int a = permutation[cellX] + cellY;
			int aa = permutation[a] + cellZ;
			int ab = permutation[a + 1] + cellZ;
			int b = permutation[cellX + 1] + cellY;
			int ba = permutation[b] + cellZ;
			int bb = permutation[b + 1] + cellZ;

			return MathHelper.Lerp(
				MathHelper.Lerp(
					MathHelper.Lerp(Gradient(permutation[aa], x, y, z), Gradient(permutation[ba], x - 1, y, z), u),
					MathHelper.Lerp(Gradient(permutation[ab], x, y - 1, z), Gradient(permutation[bb], x - 1, y - 1, z), u),
					v),
				MathHelper.Lerp(
					MathHelper.Lerp(Gradient(permutation[aa + 1], x, y, z - 1), Gradient(permutation[ba + 1], x - 1, y, z - 1), u),
					MathHelper.Lerp(Gradient(permutation[ab + 1], x, y - 1, z - 1), Gradient(permutation[bb + 1], x - 1, y - 1, z - 1), u),
					v),
				w);
		}

		private static float Fade(float t)
		{
			return t * t * t * (t * (t * 6 - 15) + 10);
		}

		/// <summary>
		/// Dot product of the corner offset with one of twelve edge directions of a cube, picked
		/// by the low four bits of the hash.
		/// </summary>
		private static float Gradient(int hash, float x, float y, float z)
		{
			int h = hash & 15;
			float u = h < 8 ? x : y;
			float v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
			return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
		}
	}
}
