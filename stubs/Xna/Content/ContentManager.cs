// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Content): ContentManager. No built content exists:
// textures, fonts, effects, songs and videos are blank placeholders; any other type is read from
// <RootDirectory>/<name>.xml with XmlSerializer where that file exists, else is a new instance.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Loads each asset name once, caches it under its key with forward slashes, and Unload
    /// disposes what was recorded and clears the cache. Unlike XNA, which reads compiled .xnb files
    /// and throws ContentLoadException for an asset it cannot find, ReadAsset reads no built
    /// content: it makes textures, fonts, effects, songs and videos from nothing. Any other type
    /// comes from an XML file or is a new instance.
    /// </summary>
    public class ContentManager
    {
        private const int PlaceholderSize = 32;
        private const int DefaultFontSize = 16;

        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();
        private readonly List<IDisposable> disposables = new List<IDisposable>();

        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, string.Empty)
        {
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; set; }

        /// <summary>Loads an asset once per name; later calls give the same object.</summary>
        public virtual T Load<T>(string assetName)
        {
            string key = assetName.Replace('\\', '/');
            lock (loaded)
            {
                object asset;
                if (!loaded.TryGetValue(key, out asset))
                {
                    asset = ReadAsset<T>(assetName, disposables.Add);
                    loaded.Add(key, asset);
                }
                return (T)asset;
            }
        }

        protected virtual T ReadAsset<T>(string assetName, Action<IDisposable> recordDisposableObject)
        {
            string name = assetName.Replace('\\', '/');
            object asset;
            if (typeof(T) == typeof(Texture2D))
            {
                asset = new Texture2D(PlaceholderSize, PlaceholderSize);
            }
            else if (typeof(T) == typeof(SpriteFont))
            {
                // A font's size is the first run of digits in its file name, so Title24 gives 24
                // and a name with no digits gives 16; XNA takes the size from the compiled font.
                Match size = Regex.Match(Path.GetFileName(name), "[0-9]+");
                asset = new SpriteFont(size.Success ? int.Parse(size.Value) : DefaultFontSize, name.EndsWith("Strike"));
            }
            else if (typeof(T) == typeof(Effect))
            {
                asset = new Effect();
            }
            else if (typeof(T) == typeof(Song))
            {
                asset = new Song(name);
            }
            else if (typeof(T) == typeof(Video))
            {
                asset = new Video(name);
            }
            else
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RootDirectory, name + ".xml");
                if (File.Exists(file))
                {
                    using (FileStream stream = File.OpenRead(file))
                    {
                        asset = new XmlSerializer(typeof(T)).Deserialize(stream);
                    }
                }
                else
                {
                    asset = Activator.CreateInstance<T>();
                }
            }
            IDisposable disposable = asset as IDisposable;
            if (disposable != null && recordDisposableObject != null)
            {
                recordDisposableObject(disposable);
            }
            return (T)asset;
        }

        public virtual void Unload()
        {
            lock (loaded)
            {
                foreach (IDisposable disposable in disposables)
                {
                    disposable.Dispose();
                }
                disposables.Clear();
                loaded.Clear();
            }
        }
    }
}
