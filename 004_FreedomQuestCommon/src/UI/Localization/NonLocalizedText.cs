using SyroZo.UI.Localization;

namespace FreedomQuest.Common.UI.Localization
{
	/// <summary>
	/// Implements a non-localized text.
	/// </summary>
	class NonLocalizedText : ILocalizedContent<string>
	{
		#region Fields
		/// <summary>
		/// The text is returned as given, the same in every language.
		/// </summary>
		string text;
		#endregion

		/// <summary>
		/// Initializes the non-localized text with the given value.
		/// </summary>
		/// <param name="text">The text to contain.</param>
		public NonLocalizedText(string text)
		{
			this.text = text;
		}

		#region Properties
		/// <summary>
		/// Gets the text.
		/// </summary>
		public string Value
		{
			// Value always returns the constructor text and ignores the current language.
			get
			{
				return text;
			}
		}
		#endregion
	}
}
