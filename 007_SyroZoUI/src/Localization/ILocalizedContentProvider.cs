/*
 * Looks up localized content by name, with a settable current culture name.
 */
namespace SyroZo.UI.Localization
{
	public interface ILocalizedContentProvider<T>
	{
		string CurrentCultureName { get; set; }
		ILocalizedContent<T> this[string contentName] { get; }
    }
}
