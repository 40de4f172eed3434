using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// The skinning entries of one mesh.
	/// </summary>
	public class SkinInfoCollection : ReadOnlyCollection<SkinInfo>
	{
		/// <summary>
		/// Wraps the entries of a mesh.
		/// </summary>
		public SkinInfoCollection(IList<SkinInfo> skinInfo)
			: base(skinInfo)
		{
		}
	}
}
