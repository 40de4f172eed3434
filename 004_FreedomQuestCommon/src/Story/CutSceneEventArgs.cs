using System;

namespace FreedomQuest.Common.Story
{
	/// <summary>
	/// Provides information for a cut-scene event.
	/// </summary>
	public class CutSceneEventArgs : EventArgs
	{
		#region Fields
		/// <summary>
		/// The ID is stored as given; null is not rejected.
		/// </summary>
		private string cutSceneId;
		#endregion // Fields

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the CutSceneEventArgs class.
		/// </summary>
		public CutSceneEventArgs(string cutSceneId)
		{
			// Save the arguments.
			this.cutSceneId = cutSceneId;
		}
		#endregion // Constructors

		#region Properties
		/// <summary>
		/// Gets the cut-scene's unique ID.
		/// </summary>
		public string CutSceneId
		{
			get
			{
				return cutSceneId;
			}
		}
		#endregion // Properties

	}
}
