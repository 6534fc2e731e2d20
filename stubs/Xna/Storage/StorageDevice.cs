// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Storage): the game only imports this namespace and uses
// none of its types; this empty StorageDevice makes the namespace exist.
namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private StorageDevice()
        {
        }
    }
}
