using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace SyroZo.Utilities.ContentManagement
{
  /// <summary>
  /// An <see cref="IContentManager"/> over an XNA ContentManager whose assets are files in the
  /// content folder: an asset is a file named after it, whatever its extension.
  /// </summary>
  public class DiskContentManager : IContentManager
  {
    private readonly ContentManager contentManager;

    /// <summary>
    /// Creates a manager that loads through the given ContentManager and looks for asset files
    /// in its root directory.
    /// </summary>
    /// <param name="contentManager">The ContentManager that loads and caches the assets.</param>
    public DiskContentManager(ContentManager contentManager)
    {
      this.contentManager = contentManager;
    }

    /// <see cref="IContentManager.Load{T}"/>
    public T Load<T>(string assetName)
    {
      return contentManager.Load<T>(assetName);
    }

    /// <see cref="IContentManager.AssetFileExists"/>
    public bool AssetFileExists(string assetName)
    {
      string path = GetFullPath(assetName);
      string directory = Path.GetDirectoryName(path);
      if (!Directory.Exists(directory))
        return false;
      foreach (string file in Directory.GetFiles(directory, Path.GetFileName(path) + ".*"))
      {
        if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Returns each asset once, without extension, as a path relative to the folder with '/'
    /// between its parts, e.g. "Awards/A1" for Content/UI/Extras/Awards/A1.xml asked as
    /// "UI/Extras", sorted by ordinal comparison; a missing folder gives no names.
    /// </summary>
    public IEnumerable<string> GetAssetNames(string folderName)
    {
      string folder = GetFullPath(folderName);
      List<string> names = new List<string>();
      if (!Directory.Exists(folder))
        return names;
      foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
      {
        string name = Path.GetRelativePath(folder, file);
        name = Path.Combine(Path.GetDirectoryName(name), Path.GetFileNameWithoutExtension(name)).Replace('\\', '/');
        if (!names.Contains(name))
          names.Add(name);
      }
      names.Sort(StringComparer.Ordinal);
      return names;
    }

    /// <see cref="IContentManager.Unload"/>
    public void Unload()
    {
      contentManager.Unload();
    }

    /// <summary>
    /// Resolves a name under the root directory, which, like the ContentManager's, is relative
    /// to the program's folder unless rooted.
    /// </summary>
    private string GetFullPath(string name)
    {
      return Path.Combine(AppContext.BaseDirectory, contentManager.RootDirectory ?? string.Empty, name);
    }
  }
}
