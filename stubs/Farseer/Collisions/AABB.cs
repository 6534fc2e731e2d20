// Replacement for Farseer Physics 2.x (written from the game's callers): an axis-aligned box, the
// bounds of a geom and the area of an explosion or of water.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    public struct AABB
    {
        public Vector2 Min;

        public Vector2 Max;

        public AABB(ref Vector2 min, ref Vector2 max)
        {
            Min = min;
            Max = max;
        }

        public bool Contains(Vector2 point)
        {
            return point.X >= Min.X && point.X <= Max.X && point.Y >= Min.Y && point.Y <= Max.Y;
        }

        internal bool Intersect(ref AABB other)
        {
            return Min.X <= other.Max.X && other.Min.X <= Max.X && Min.Y <= other.Max.Y && other.Min.Y <= Max.Y;
        }
    }
}
