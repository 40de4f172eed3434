namespace SyroZo.UI.Localization
{
	/// <summary>
	/// A provider of every kind of localized content (texts, images, fonts) for one current culture.
	/// </summary>
	public interface ILocalizationProvider
	{
	}
}
