/*
 * Resolves one named entry of a text provider's string table as localized content.
 */
using SyroZo.UI.Localization;

namespace FreedomQuest.Common.UI.Localization
{
	internal class LocalizedTextContent : ILocalizedContent<string>
	{
		private TextContentProvider textProvider;
		private string entryName;

		public LocalizedTextContent(TextContentProvider textProvider, string entryName)
		{
			this.textProvider = textProvider;
			this.entryName    = entryName;
		}

		public string Value
		{
			// The lookup runs on every read, so this object picks up changes to the provider's
			// string table without being rebuilt.
			get { return textProvider.StringTable.Entries[entryName]; }
		}
	}
}
