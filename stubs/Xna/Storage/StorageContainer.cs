// Stand-in for XNA 3.1: StorageContainer, a real folder for saves.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string titleName)
        {
            this.Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), titleName);
            Directory.CreateDirectory(this.Path);
        }

        /// <summary>The program's folder.</summary>
        public static string TitleLocation { get { return AppContext.BaseDirectory; } }

        /// <summary>The save folder: &lt;local application data&gt;/&lt;title name&gt;, created on open.</summary>
        public string Path { get; private set; }

        public void Dispose()
        {
        }
    }
}
