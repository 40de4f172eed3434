#region Using directives

using FreedomQuest.Common.Entities;

#endregion

namespace FreedomQuest.Common.Scenes
{
    /// <summary>
    /// Holds a collection of the scene's cameras bookmarks.
    /// </summary>
    public class CameraBookmarkCollection : SceneEntityCollection<CameraBookmark>
    {
        #region Private constructors

        /// <summary>
        /// Creates a new instance of the CameraBookmarkCollection class.
        /// </summary>
        /// <param name="owner">The parent scene.</param>
        internal CameraBookmarkCollection(Scene owner):
            base(owner)
        {
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the camera with the given name.
        /// </summary>
        /// <param name="cameraName">The camera name.</param>
        /// <returns>returns null if not found.</returns>
        public CameraBookmark this[string cameraName]
        {
            get
            {
                foreach (CameraBookmark camera in this)
                {
                    // The match ignores case, and the first bookmark matching wins when names
                    // differ only in case.
                    if (string.Compare(camera.Name, cameraName, true) == 0)
                        return camera;
                }
                return null;
            }
        }
        #endregion
    }
}
