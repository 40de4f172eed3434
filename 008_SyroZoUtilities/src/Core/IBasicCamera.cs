namespace SyroZo.Utilities.Core
{
  /// <summary>
  /// An interface of the camera class.
  /// </summary>
  public interface IBasicCamera
  {
    /// <summary>
    /// Position of the camera.
    /// </summary>
    Microsoft.Xna.Framework.Vector3 Position { get; }

    /// <summary>
    /// What the camera looks at.
    /// </summary>
    Microsoft.Xna.Framework.Vector3 Target { get; }

    /// <summary>
    /// A normal vector showing which direction is the "up".
    /// </summary>
    Microsoft.Xna.Framework.Vector3 UpVector { get; }

    /// <summary>
    /// The angle between the top and the bottom of the viewport.
    /// </summary>
    float FieldOfView { get; }
  }
}
