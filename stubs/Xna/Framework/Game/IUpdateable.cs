// Stand-in for XNA 3.1: IUpdateable, a component the game updates while enabled.
namespace Microsoft.Xna.Framework
{
    public interface IUpdateable
    {
        bool Enabled { get; }
        void Update(GameTime gameTime);
    }
}
