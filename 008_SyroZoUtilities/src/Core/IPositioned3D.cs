using Microsoft.Xna.Framework;

namespace SyroZo.Utilities.Core
{
  /// <summary>
  /// An interface for the class Object3D.
  /// </summary>
  public interface IPositioned3D
  {
    /// <summary>
    /// The transformation matrix this object should be transformed with relative to the origo.
    /// </summary>
    Matrix WorldTransformation { get; set; }
  }
}
