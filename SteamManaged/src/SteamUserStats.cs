/*
 * Forwards a named integer stat to the Steam client and returns the client's result.
 */
using SteamClient;

namespace SteamManaged
{
    public class SteamUserStats
    {
        public bool SetStat(string name, int value)
        {
            return Client.SetStat(name, value);
        }
    }
}
