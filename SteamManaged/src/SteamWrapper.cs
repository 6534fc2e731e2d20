using SteamClient;

namespace SteamManaged
{
    // The game's entry to Steam: Start creates one, Init, Update while SteamUpdate, Shutdown in
    // ~Start; Config pushes its stats through GetUserStats.
    public class SteamWrapper
    {
        private SteamUserStats userStats = new SteamUserStats();

        public bool Init()
        {
            return Client.Start();
        }

        public void Update()
        {
            Client.RunCallbacks();
        }

        public void Shutdown()
        {
            Client.Shutdown();
        }

        public SteamUserStats GetUserStats()
        {
            return userStats;
        }
    }
}
