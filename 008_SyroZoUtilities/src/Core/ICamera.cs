namespace SyroZo.Utilities.Core
{
  /// <summary>
  /// An interface of the camera class.
  /// </summary>
  public interface ICamera : IBasicCamera
  {
    /// <summary>
    /// Creates a ray from a point.
    /// </summary>
    /// <param name="pointOnScreen">The point where the two-dimensional ray's end point should be.</param> 
    /// <returns>The pick ray.</returns>
    Microsoft.Xna.Framework.Ray GetPickRay(Microsoft.Xna.Framework.Vector2 pointOnScreen);

    /// <summary>
    /// Projects a point in 3D space to the screen-space coordinate system (2D).
    /// </summary>
    /// <param name="pointIn3DSpace">A point in 3D space.</param>
    /// <returns>The x amnd y component is added for the actual screen position, the z component is the depth. (z=1 means the furthest possible draw distance).</returns>
    Microsoft.Xna.Framework.Vector3 Project(Microsoft.Xna.Framework.Vector3 pointIn3DSpace);

    /// <summary>
    /// Converts a point in screen-space coordinate system (2D) to 3D-space.
    /// </summary>
    /// <param name="pointInScreenSpace">The point with its z component describing the depth of the point (z=1 means the furthest possible draw distance).</param> 
    /// <returns>The point in 3D space.</returns>
    Microsoft.Xna.Framework.Vector3 UnProject(Microsoft.Xna.Framework.Vector3 pointInScreenSpace);
    
    /// <summary>
    /// The near clipping plane of the camera.
    /// </summary>
    float NearPlane { get; }

    /// <summary>
    /// The far clipping plane of the camera.
    /// </summary>
    float FarPlane { get; }

    /// <summary>
    /// The matrix used for transforming objects from the world coordinate system into the view coordinate system.
    /// </summary>
    Microsoft.Xna.Framework.Matrix ViewMatrix { get; }

    /// <summary>
    /// The matrix used for transforming objects from the world/view coordinate system into the projection coordinate
    /// system (that is, a normalized device coordinate system you usually call the screen coordinates).
    /// </summary>
    Microsoft.Xna.Framework.Matrix ProjectionMatrix { get; }

    /// <summary>
    /// Used internally to calculate screen-space size of objects.
    /// This value is used after being divided by two.
    /// </summary>
    Size Resolution { get; }

    /// <summary>
    /// Culling is done with view frustum culling.
    /// This is a multiplication product of the view and the projection matrices, so this uses the same
    /// projection as the drawing for better performance
    /// </summary>
    Microsoft.Xna.Framework.BoundingFrustum ViewFrustum { get; }
  }
}
