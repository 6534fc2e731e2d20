// Replacement for Farseer Physics 2.x (written from the game's callers): polygon vertices, and the
// polygon made from a texture's opaque pixels.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    public class Vertices : List<Vector2>
    {
        /// <summary>
        /// One polygon: the convex hull of the pixels whose alpha is above AlphaTolerance, with
        /// vertices closer than HullTolerance to the line through their neighbours dropped, centred
        /// on the middle of the texture (where the body's origin is drawn). Holes and separate parts
        /// are not looked for.
        /// </summary>
        public static List<Vertices> CreatePolygon(ref PolygonCreationAssistance assistance)
        {
            List<Vector2> points = new List<Vector2>();
            for (int y = 0; y < assistance.Height; y++)
            {
                int first = -1;
                int last = -1;
                for (int x = 0; x < assistance.Width; x++)
                {
                    if ((assistance.Data[y * assistance.Width + x] >> 24) > assistance.AlphaTolerance)
                    {
                        if (first < 0)
                        {
                            first = x;
                        }
                        last = x;
                    }
                }
                if (first >= 0)
                {
                    points.Add(new Vector2(first, y));
                    points.Add(new Vector2(first, y + 1));
                    points.Add(new Vector2(last + 1, y));
                    points.Add(new Vector2(last + 1, y + 1));
                }
            }
            if (points.Count == 0)
            {
                points.Add(Vector2.Zero);
                points.Add(new Vector2(assistance.Width, 0));
                points.Add(new Vector2(assistance.Width, assistance.Height));
                points.Add(new Vector2(0, assistance.Height));
            }

            Vertices hull = ConvexHull.Create(points, assistance.HullTolerance);
            Vector2 centre = new Vector2(assistance.Width, assistance.Height) / 2;
            for (int i = 0; i < hull.Count; i++)
            {
                hull[i] -= centre;
            }
            return new List<Vertices> { hull };
        }
    }

    public class PolygonCreationAssistance
    {
        public float HullTolerance;

        public bool HoleDetection;

        public bool MultipartDetection;

        public byte AlphaTolerance;

        internal readonly uint[] Data;

        internal readonly int Width;

        internal readonly int Height;

        /// <summary>data holds width * height packed colours, row by row, alpha in the top byte.</summary>
        public PolygonCreationAssistance(uint[] data, int width, int height)
        {
            Data = data;
            Width = width;
            Height = height;
        }
    }
}
