// Stand-in for XNA 3.1: MessageBoxIcon.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Error
    }
}
