// Stand-in for XNA 3.1: IGameComponent.
namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }
}
