using Microsoft.Xna.Framework;
using N = System.Numerics;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// Mixes bone transforms part by part: scale and translation along a line or curve, rotation
	/// along the sphere.
	/// </summary>
	internal static class TransformBlender
	{
		/// <summary>
		/// The transform an amount (0 to 1) of the way from one transform to another.
		/// </summary>
		public static Matrix Blend(Matrix from, Matrix to, float amount)
		{
			Vector3 fromScale, fromTranslation, toScale, toTranslation;
			Quaternion fromRotation, toRotation;
			from.Decompose(out fromScale, out fromRotation, out fromTranslation);
			to.Decompose(out toScale, out toRotation, out toTranslation);
			return Compose(Vector3.Lerp(fromScale, toScale, amount), Slerp(fromRotation, toRotation, amount),
				Vector3.Lerp(fromTranslation, toTranslation, amount));
		}

		/// <summary>
		/// Like Blend, but scale and translation follow a Catmull-Rom curve through the keys before
		/// and after, so motion is smooth across keyframes.
		/// </summary>
		public static Matrix CatmullRom(Matrix before, Matrix from, Matrix to, Matrix after, float amount)
		{
			Vector3 scale0, scale1, scale2, scale3, translation0, translation1, translation2, translation3;
			Quaternion rotation0, fromRotation, toRotation, rotation3;
			before.Decompose(out scale0, out rotation0, out translation0);
			from.Decompose(out scale1, out fromRotation, out translation1);
			to.Decompose(out scale2, out toRotation, out translation2);
			after.Decompose(out scale3, out rotation3, out translation3);
			return Compose(CatmullRom(scale0, scale1, scale2, scale3, amount), Slerp(fromRotation, toRotation, amount),
				CatmullRom(translation0, translation1, translation2, translation3, amount));
		}

		static Vector3 CatmullRom(Vector3 value0, Vector3 value1, Vector3 value2, Vector3 value3, float amount)
		{
			float squared = amount * amount;
			return 0.5f * (2 * value1 + (value2 - value0) * amount
				+ (2 * value0 - 5 * value1 + 4 * value2 - value3) * squared
				+ (3 * value1 - value0 - 3 * value2 + value3) * squared * amount);
		}

		static Quaternion Slerp(Quaternion from, Quaternion to, float amount)
		{
			N.Quaternion result = N.Quaternion.Slerp(new N.Quaternion(from.X, from.Y, from.Z, from.W),
				new N.Quaternion(to.X, to.Y, to.Z, to.W), amount);
			return new Quaternion(result.X, result.Y, result.Z, result.W);
		}

		static Matrix Compose(Vector3 scale, Quaternion rotation, Vector3 translation)
		{
			return Matrix.CreateScale(scale.X, scale.Y, scale.Z) * Matrix.CreateFromQuaternion(rotation)
				* Matrix.CreateTranslation(translation);
		}
	}
}
