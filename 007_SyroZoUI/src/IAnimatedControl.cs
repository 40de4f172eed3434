/*
 * Per-frame hook that Form and CollectionControl call with elapsed time.
 */
namespace SyroZo.UI
{
	public interface IAnimatedControl
	{
		void Update(float elapsedTime);
	}
}
