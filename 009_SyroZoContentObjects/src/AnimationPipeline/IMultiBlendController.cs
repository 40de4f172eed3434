using System.Collections.Generic;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// A controller that mixes several controllers by weight.
	/// </summary>
	public interface IMultiBlendController
	{
		/// <summary>
		/// The weight of each mixed controller.
		/// </summary>
		IDictionary<IAnimationController, float> ControllerWeightDictionary { get; }

		/// <summary>
		/// The mixed controllers.
		/// </summary>
		IList<IAnimationController> Controllers { get; }

		/// <summary>
		/// The weight of a controller.
		/// </summary>
		float this[IAnimationController controller] { get; }
	}
}
