/*
 * A frustum exposed as a collection of XNA planes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement
{
    public interface IFrustum
    {
        ICollection<Plane> Planes { get; }
    }
}
