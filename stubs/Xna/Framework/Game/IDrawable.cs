// Stand-in for XNA 3.1: IDrawable, a component the game draws while visible.
namespace Microsoft.Xna.Framework
{
    public interface IDrawable
    {
        bool Visible { get; }
        void Draw(GameTime gameTime);
    }
}
