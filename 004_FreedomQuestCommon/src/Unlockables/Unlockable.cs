using SyroZo.UI.Localization;
using SyroZo.UI;

namespace FreedomQuest.Common.Unlockables
{
	/// <summary>
	/// Represents an object that's a reward or an achievement, but is also viewable for indexing reasons.
	/// </summary>
	public class Unlockable
	{
		#region Properties
		/// <summary>
		/// Gets the unlockable's ID.
		/// </summary>
		public string ID
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the thumbnail of this unlockable.
		/// </summary>
		public ILocalizedContent<IImage> Thumbnail
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value that indicates whether this unlockable is unlocked and can be indexed.
		/// </summary>
		public bool IsUnlocked
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value that indicates whether this unlockable is a secret one that wouldn't not be shown in the index.
		/// </summary>
		public bool IsSecret
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value that indicates that this unlockable has just been unlocked and the game should indicate that specificly.
		/// </summary>
		public bool IsNewlyUnlocked
		{
			get;
			set;
		}
		#endregion Properties
	}
}
