using System.Collections.Generic;

namespace SyroZo.Utilities.ContentManagement
{
  /// <summary>
  /// An interface for classes that loads and caches XNA content.
  /// </summary>
  public interface IContentManager
  {
    /// <summary>
    /// Loads an asset, or returns it from the cache if already loaded.
    /// </summary>
    /// <typeparam name="T">The type of the asset.</typeparam>
    /// <param name="assetName">
    /// The name of the asset to load without extension and without the root path.
    /// </param>
    /// <returns>The loaded asset.</returns>
    T Load<T>(string assetName);

    /// <summary>
    /// Determines if a specified asset exists.
    /// </summary>
    /// <param name="assetName">
    /// The name of the asset to load without extension and without the root path.
    /// </param>
    /// <returns>True if the asset file was found.</returns>
    bool AssetFileExists(string assetName);

    /// <summary>
    /// Enumerates all asset names in a given folder and its subfolders.
    /// </summary>
    /// <param name="folderName">The folder to start searching in, relative to the root path.</param>
    /// <returns>An enumeration of asset relative path names.</returns>
    IEnumerable<string> GetAssetNames(string folderName);

    /// <summary>
    /// Clears all asset associations, which makes the cache to dispose all its assets.
    /// </summary>
    void Unload();
  }
}
