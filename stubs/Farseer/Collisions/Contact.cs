// Replacement for Farseer Physics 2.x (written from the game's callers): the contact points that
// the collision handlers read.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    public struct Contact
    {
        /// <summary>The world point.</summary>
        public Vector2 Position;

        /// <summary>Unit normal pointing from the pair's first geom (the one added earlier) to the second.</summary>
        public Vector2 Normal;

        /// <summary>Negative while the geoms overlap: minus the depth.</summary>
        public float Separation;

        /// <summary>Which edges and end made the point, to match it with last step's point.</summary>
        internal int Feature;

        internal Contact(Vector2 position, Vector2 normal, float separation, int feature)
        {
            Position = position;
            Normal = normal;
            Separation = separation;
            Feature = feature;
        }
    }

    /// <summary>
    /// The contacts of one touching pair. The simulator refills the same list every step while the
    /// pair touches and empties it when they separate, so a handler may keep it.
    /// </summary>
    public class ContactList : List<Contact>
    {
        public ContactList(int capacity) : base(capacity)
        {
        }
    }
}
