/*
 * A ContentManager subclass that loads assets through ReadAsset rather than the base Load, then
 * disposes single items on request.
 */
using System;
using Microsoft.Xna.Framework.Content;
namespace PeldaTix
{
    public class ExclusiveContent : ContentManager
    {
        public ExclusiveContent(IServiceProvider serviceProvider, string RootDirectory) : base(serviceProvider, RootDirectory)
        {

        }
        public T LoadContentExclusive<T>(string AssetName)
        {
            // ReadAsset skips the base Load cache, and the null callback leaves disposables
            // untracked, so the caller owns each instance.
            return ReadAsset<T>(AssetName, null);
        }

        public void Unload(IDisposable ContentItem)
        {
            ContentItem.Dispose();
        }
    }
}
