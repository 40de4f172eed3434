using SyroZo.UI.Localization;
using SyroZo.UI;

namespace FreedomQuest.Common.Unlockables
{
	/// <summary>
	/// Represents an artwork.
	/// </summary>
	public class Artwork : Unlockable
	{
		#region Properties
		/// <summary>
		/// Gets the image of this artwork.
		/// </summary>
		public ILocalizedContent<IImage> Image
		{
			get;
			set;
		}
		#endregion Properties
	}
}
