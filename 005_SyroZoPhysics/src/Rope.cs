using Microsoft.Xna.Framework;

namespace SyroZo.Physics
{
    /// <summary>
    /// Represents a rope made up of a number of mass points connected
    /// via knots.
    /// </summary>
    public class Rope
    {
    }
}
