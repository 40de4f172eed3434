using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SyroZo.Utilities
{
	/// <summary>
	/// A smooth 3D curve through timed key points (cubic Hermite segments with Catmull-Rom
	/// tangents). Before the first key and after the last one the curve holds the end point.
	/// </summary>
	public class SmoothCurve3D
	{
		private List<float> times = new List<float>();
		private List<Vector3> points = new List<Vector3>();
		private List<Vector3> tangents = new List<Vector3>();

		/// <summary>
		/// Adds a key point at the given time, keeping the keys ordered by time. Call SetTangents
		/// afterwards.
		/// </summary>
		public void AddPoint(Vector3 point, float time)
		{
			int index = times.Count;
			while (index > 0 && times[index - 1] > time)
				index--;

			times.Insert(index, time);
			points.Insert(index, point);
			tangents.Insert(index, Vector3.Zero);
		}

		/// <summary>
		/// Computes the tangent (change per unit of time) at every key from its neighbours; the end
		/// keys use their only neighbour.
		/// </summary>
		public void SetTangents()
		{
			int count = points.Count;
			for (int i = 0; i < count; i++)
			{
				int previous = i > 0 ? i - 1 : i;
				int next = i < count - 1 ? i + 1 : i;
				float duration = times[next] - times[previous];
				tangents[i] = duration > 0 ? (points[next] - points[previous]) / duration : Vector3.Zero;
			}
		}

		/// <summary>
		/// Gets the point of the curve at the given time; Vector3.Zero when the curve has no keys.
		/// </summary>
		public Vector3 GetPointOnCurve(float time)
		{
			int count = points.Count;
			if (count == 0)
				return Vector3.Zero;
			if (time <= times[0])
				return points[0];
			if (time >= times[count - 1])
				return points[count - 1];

			int i = 0;
			while (times[i + 1] < time)
				i++;

			float duration = times[i + 1] - times[i];
			if (duration <= 0)
				return points[i + 1];

			// Hermite basis on s in 0..1; the tangents are scaled from per-time to per-segment.
			float s = (time - times[i]) / duration;
			float s2 = s * s;
			float s3 = s2 * s;
			return points[i] * (2 * s3 - 3 * s2 + 1) +
				tangents[i] * (duration * (s3 - 2 * s2 + s)) +
				points[i + 1] * (-2 * s3 + 3 * s2) +
				tangents[i + 1] * (duration * (s3 - s2));
		}
	}
}
