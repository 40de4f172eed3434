using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;

namespace SyroZo.Utilities.Core
{
  /// <summary>
  /// An interface for the Object3D class. 
  /// </summary>
  public interface IObject3D : IPositioned3D
  {
    /// <summary>
    /// Defines the space this object so that this object and another bounding volume can make collision.
    /// </summary>
    IBoundingVolume BoundingVolume { get; }
  }
}
