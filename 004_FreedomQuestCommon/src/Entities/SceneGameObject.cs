using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Services;

namespace FreedomQuest.Common.Entities
{
	/// <summary>
	/// Represents a physical object that is loaded from a scene-file.
	/// </summary>
	public class SceneGameObject : PhysicalGameObject
	{
		#region Constructors
		/// <summary>
		/// Initializes this scene-game-object.
		/// </summary>
		/// <param name="data">This object's settings.</param>
		/// <param name="gameServices">The game services.</param>
		public SceneGameObject(GameObjectData data, GameServices gameServices)
			: base(data, gameServices)
		{
		}
		#endregion Constructors
	}
}
