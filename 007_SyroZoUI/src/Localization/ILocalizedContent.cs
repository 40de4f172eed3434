/*
 * Exposes a single localized value of type T.
 */
namespace SyroZo.UI.Localization
{
	public interface ILocalizedContent<T>
	{
		T Value { get; }
	}
}
