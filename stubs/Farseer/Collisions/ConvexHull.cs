// Replacement for Farseer Physics 2.x (written from the game's callers): the convex hull that
// Vertices.CreatePolygon turns a texture outline into (every geom must be convex for the contact
// test).
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    internal static class ConvexHull
    {
        /// <summary>
        /// The hull of the points (monotone chain), wound as Geom keeps it, without the vertices
        /// that lie closer than tolerance to the line through their neighbours.
        /// </summary>
        public static Vertices Create(List<Vector2> points, float tolerance)
        {
            points.Sort((a, b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));
            Vertices hull = new Vertices();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                for (int k = 0; k < points.Count; k++)
                {
                    Vector2 p = points[pass == 0 ? k : points.Count - 1 - k];
                    while (hull.Count >= start + 2 && Calculator.Cross(hull[hull.Count - 1] - hull[hull.Count - 2], p - hull[hull.Count - 2]) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
            }

            bool removed = true;
            while (removed && hull.Count > 3)
            {
                removed = false;
                for (int i = 0; i < hull.Count && hull.Count > 3; i++)
                {
                    Vector2 previous = hull[(i + hull.Count - 1) % hull.Count];
                    Vector2 next = hull[(i + 1) % hull.Count];
                    Vector2 line = next - previous;
                    if (Calculator.Cross(hull[i] - previous, line) / line.Length() < tolerance)
                    {
                        hull.RemoveAt(i);
                        removed = true;
                    }
                }
            }
            return hull;
        }
    }
}
