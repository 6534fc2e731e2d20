// Replacement for Farseer Physics 2.x (written from the game's callers): the collision categories
// the game gives its geoms. The game names the type in FarseerGames.FarseerPhysics.
using System;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>CatN is bit N-1; All is every bit, a new geom's category. The game filters by category in its handlers.</summary>
    [Flags]
    public enum CollisionCategory
    {
        Cat1 = 1 << 0,
        Cat2 = 1 << 1,
        Cat3 = 1 << 2,
        Cat4 = 1 << 3,
        Cat5 = 1 << 4,
        Cat6 = 1 << 5,
        Cat7 = 1 << 6,
        Cat8 = 1 << 7,
        Cat9 = 1 << 8,
        Cat29 = 1 << 28,
        Cat30 = 1 << 29,
        Cat31 = 1 << 30,
        All = int.MaxValue
    }
}
