// Stand-in for XNA 3.1: ButtonState.
namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }
}
