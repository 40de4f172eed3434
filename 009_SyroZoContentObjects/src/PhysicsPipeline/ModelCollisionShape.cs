using SyroZo.Physics.CollisionShapes;

namespace SyroZo.ContentObjects.PhysicsPipeline
{
	/// <summary>
	/// The collision shape the content processor puts in a mesh's tag.
	/// </summary>
	public class ModelCollisionShape
	{
		/// <summary>
		/// The shape; users clone it for each body.
		/// </summary>
		public CollisionShape CollisionShape { get; set; }
	}
}
