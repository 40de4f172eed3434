namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// How an InterpolationController moves a bone between two keyframes.
	/// </summary>
	public enum InterpolationMethod
	{
		/// <summary>
		/// No interpolation: each keyframe holds until the next, as the clip stores them.
		/// </summary>
		FromAnimation,

		/// <summary>
		/// At a steady pace.
		/// </summary>
		Linear,

		/// <summary>
		/// Easing out of one keyframe and into the next.
		/// </summary>
		Smooth,

		/// <summary>
		/// Along a cubic curve through the keyframes (Catmull-Rom).
		/// </summary>
		Cubic,

		/// <summary>
		/// As Cubic: a Hermite curve whose tangents come from the neighbouring keyframes.
		/// </summary>
		Hermite,

		/// <summary>
		/// As Cubic: a spline through every keyframe.
		/// </summary>
		Spline
	}
}
