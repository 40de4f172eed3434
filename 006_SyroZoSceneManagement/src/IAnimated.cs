/*
 * Something advanced by an elapsed time, with a flag saying whether updating is enabled.
 */
namespace SyroZo.SceneManagement
{
    public interface IAnimated
    {
        bool UpdateEnabled { get; }
        void Update(float elapsedTime);
    }
}
