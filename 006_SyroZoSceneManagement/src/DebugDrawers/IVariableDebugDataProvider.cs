/*
 * Exposes a named float value for debug output.
 */
namespace SyroZo.SceneManagement.DebugDrawers
{
    public interface IVariableDebugDataProvider
    {
        string Name { get; }
        float Value { get; }
    }
}
