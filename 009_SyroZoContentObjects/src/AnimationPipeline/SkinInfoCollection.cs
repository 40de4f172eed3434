using System.Collections.ObjectModel;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// The skinning entries of one mesh; read from the model's data.
	/// </summary>
	public class SkinInfoCollection : Collection<SkinInfo>
	{
	}
}
