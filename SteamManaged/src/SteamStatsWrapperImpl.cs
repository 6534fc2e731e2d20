using System.Runtime.InteropServices;
using SteamClient;

namespace SteamManaged
{
    // The native half of SteamStatsWrapper. It holds no state of its own: the stats live in the
    // Steam client. SteamStatsWrapper never allocates one, so every call gets a null pointer.
    [StructLayout(LayoutKind.Sequential)]
    internal struct SteamStatsWrapperImpl
    {
        // Stats can be used once the client has been started (SteamWrapper.Init).
        public static unsafe bool Init(SteamStatsWrapperImpl* impl)
        {
            return Client.IsRunning;
        }

        public static unsafe void Update(SteamStatsWrapperImpl* impl)
        {
            Client.RunCallbacks();
        }

        // Nothing ever allocates an instance, so there is nothing to free.
        public static unsafe void DeleteInstance(SteamStatsWrapperImpl* impl, uint flags)
        {
        }
    }
}
