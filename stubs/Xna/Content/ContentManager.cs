// Stand-in for XNA 3.1: ContentManager; art types load as blank placeholders (models from an XML file if any), other assets from XML files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Loads assets by name (relative to RootDirectory, which is relative to the program's folder
    /// unless rooted) and caches them per name until Unload.
    /// </summary>
    public class ContentManager
    {
        readonly IServiceProvider serviceProvider;
        readonly Dictionary<string, object> loadedAssets = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, string.Empty)
        {
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            this.serviceProvider = serviceProvider;
            this.RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; set; }

        /// <summary>
        /// A Model with a file "&lt;root&gt;/&lt;asset&gt;.xml" is read from it (Model.FromFile); any
        /// other XNA art type (texture, effect, model) gives a blank placeholder; any other
        /// type is read from "&lt;root&gt;/&lt;asset&gt;.xml" with XmlSerializer. A missing file
        /// throws ContentLoadException.
        /// </summary>
        public virtual T Load<T>(string assetName)
        {
            string key = assetName.Replace('\\', '/');
            object asset;
            if (this.loadedAssets.TryGetValue(key, out asset))
                return (T)asset;

            string root = Path.Combine(AppContext.BaseDirectory, this.RootDirectory ?? string.Empty);
            string file = Path.Combine(root, key.Replace('/', Path.DirectorySeparatorChar) + ".xml");
            asset = typeof(T) == typeof(Model) && File.Exists(file) ? Model.FromFile(file) : BlankArt.Create(typeof(T), this.FindDevice());
            if (asset == null)
            {
                if (!File.Exists(file))
                    throw new ContentLoadException("Error loading \"" + assetName + "\". File not found: " + file);
                using (FileStream stream = File.OpenRead(file))
                    asset = new XmlSerializer(typeof(T)).Deserialize(stream);
            }
            this.loadedAssets[key] = asset;
            return (T)asset;
        }

        /// <summary>Disposes and forgets every loaded asset.</summary>
        public virtual void Unload()
        {
            foreach (object asset in this.loadedAssets.Values)
            {
                IDisposable disposable = asset as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            this.loadedAssets.Clear();
        }

        GraphicsDevice FindDevice()
        {
            IGraphicsDeviceService service = this.serviceProvider == null ? null
                : this.serviceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            return service == null ? null : service.GraphicsDevice;
        }
    }
}
