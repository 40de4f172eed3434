using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;
namespace SyroZo.Utilities.Core
{
  /// <summary>
  /// Shared interface for all bounding volume types used in this library.
  /// </summary>
  public interface IBoundingVolume
  {

    /// <summary>
    /// The center of the bounding volume.
    /// </summary>
    Vector3 Center { get; }

    /// <summary>
    /// The maximum extent oh the bounding volume from its center.
    /// </summary>
    float Extent { get; }

    /// <summary>
    /// Determines if the bounding volume intersects with another bounding volume.
    /// </summary>
    bool Intersects(IBoundingVolume anotherBoundingVolume);

    /// <summary>
    /// Determines if the bounding volume contains a point.
    /// </summary>
    bool Intersects(Vector3 point);

    /// <summary>
    /// Determines if the bounding volume intersects a plane.
    /// </summary>
    PlaneIntersectionType GetPlaneRelationship(Plane plane);

    /// <summary>
    /// Returns a new bounding volume of the same type, but with a given transformation applied to it.
    /// </summary>
    /// <param name="transformation">The transform to be applied.</param>
    /// <returns>The transformed bounding volume.</returns>
    IBoundingVolume GetTransformed(Matrix transformation);

    /// <summary>
    /// Gets the maximum size of the bounding volume in screen-space coordinates.
    /// </summary>
    /// <returns>The size in screen-space coordinates.</returns>
    float GetScreenSpaceSize(ICamera camera);

    /// <summary>
    /// Determines if the bounding volume is at least partially inside the camera's view.
    /// </summary>
    /// <returns>True if the bounding volume is visible.</returns>
    bool IsInsideView(ICamera camera);

    /// <summary>
    /// Determines if the bounding volume intersects a given ray.
    /// </summary>
    /// <param name="ray">
    /// The LimitedRay.
    /// </param>
    /// <returns>
    /// True if there is an intersection, false otherwise.
    /// </returns>
    bool Intersects(LimitedRay ray);
  }
}
