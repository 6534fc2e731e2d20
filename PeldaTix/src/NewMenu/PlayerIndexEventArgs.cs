/*
 * Event data carrying a PlayerIndex, set once in the constructor and exposed read-only.
 */
using System;
using Microsoft.Xna.Framework;

namespace PeldaTix.NewMenu
{
   
    class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
