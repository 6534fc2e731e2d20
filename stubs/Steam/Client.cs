// Stand-in for the Steam client that the game's SteamManaged wrapper calls. There is no Steam
// client here: this one only starts, runs (no) callbacks, shuts down and keeps in memory the
// stats it is given, by name, so that a run or a test can read them back. No network, no files.
using System.Collections.Generic;

namespace SteamClient
{
    public static class Client
    {
        // Every stat set so far, by name; kept across Start and Shutdown.
        public static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();

        public static bool IsRunning { get; private set; }

        public static bool Start()
        {
            IsRunning = true;
            return true;
        }

        public static void RunCallbacks()
        {
            // Nothing is ever queued: there is no server to answer.
        }

        public static void Shutdown()
        {
            IsRunning = false;
        }

        public static bool SetStat(string name, int value)
        {
            Stats[name] = value;
            return true;
        }

        // The stored value; a name never set throws KeyNotFoundException.
        public static int GetStat(string name)
        {
            return Stats[name];
        }
    }
}
