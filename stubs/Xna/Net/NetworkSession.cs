// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Net): the types the game names. No network session is
// ever made, so the game's NetworkSession references stay null.
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionState
    {
        Lobby,
        Playing,
        Ended
    }

    public sealed class NetworkSession
    {
        private NetworkSession()
        {
        }

        /// <summary>
        /// Fixed values: SessionState is always Ended, IsHost false and the gamer lists empty,
        /// where XNA reports the live session.
        /// </summary>
        public NetworkSessionState SessionState
        {
            get { return NetworkSessionState.Ended; }
        }

        public bool IsHost
        {
            get { return false; }
        }

        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers
        {
            get { return new ReadOnlyCollection<LocalNetworkGamer>(new LocalNetworkGamer[0]); }
        }

        public ReadOnlyCollection<LocalNetworkGamer> AllGamers
        {
            get { return LocalGamers; }
        }

        public void Update()
        {
        }

        public void EndGame()
        {
        }
    }

    public sealed class LocalNetworkGamer
    {
        private LocalNetworkGamer()
        {
        }

        public SignedInGamer SignedInGamer { get; }
    }
}
