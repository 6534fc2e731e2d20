// Replacement for Farseer Physics 2.x (written from the game's callers): polygon geometry for the
// geoms (area, inertia, point test, clipping to a box) and the polygon-versus-polygon contact test
// (separating axes, then the incident edge clipped against the reference edge).
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    internal static class Polygon
    {
        /// <summary>The signed area: positive for the winding Geom keeps.</summary>
        public static float Area(List<Vector2> vertices)
        {
            float area = 0;
            for (int i = 0; i < vertices.Count; i++)
            {
                area += Calculator.Cross(vertices[i], vertices[(i + 1) % vertices.Count]);
            }
            return area / 2;
        }

        public static Vector2 Centroid(List<Vector2> vertices)
        {
            Vector2 sum = Vector2.Zero;
            float area = 0;
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector2 a = vertices[i];
                Vector2 b = vertices[(i + 1) % vertices.Count];
                float cross = Calculator.Cross(a, b);
                area += cross;
                sum += (a + b) * cross;
            }
            return area == 0 ? vertices[0] : sum / (3 * area);
        }

        /// <summary>The moment of inertia about the origin of a uniform polygon of the given mass.</summary>
        public static float Inertia(List<Vector2> vertices, float mass)
        {
            float numerator = 0;
            float denominator = 0;
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector2 a = vertices[i];
                Vector2 b = vertices[(i + 1) % vertices.Count];
                float cross = Math.Abs(Calculator.Cross(a, b));
                numerator += cross * (Calculator.Dot(a, a) + Calculator.Dot(a, b) + Calculator.Dot(b, b));
                denominator += cross;
            }
            return mass * numerator / (6 * denominator);
        }

        public static bool Contains(List<Vector2> vertices, Vector2 point)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector2 a = vertices[i];
                Vector2 b = vertices[(i + 1) % vertices.Count];
                if (Calculator.Cross(b - a, point - a) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The part of the polygon inside the box (Sutherland-Hodgman).</summary>
        public static List<Vector2> ClipToBox(List<Vector2> vertices, AABB box)
        {
            List<Vector2> result = ClipHalfPlane(vertices, new Vector2(-1, 0), -box.Min.X);
            result = ClipHalfPlane(result, new Vector2(1, 0), box.Max.X);
            result = ClipHalfPlane(result, new Vector2(0, -1), -box.Min.Y);
            return ClipHalfPlane(result, new Vector2(0, 1), box.Max.Y);
        }

        /// <summary>Keeps the part where Dot(normal, p) is at most offset.</summary>
        private static List<Vector2> ClipHalfPlane(List<Vector2> vertices, Vector2 normal, float offset)
        {
            List<Vector2> result = new List<Vector2>(vertices.Count + 1);
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector2 a = vertices[i];
                Vector2 b = vertices[(i + 1) % vertices.Count];
                float da = Calculator.Dot(normal, a) - offset;
                float db = Calculator.Dot(normal, b) - offset;
                if (da <= 0)
                {
                    result.Add(a);
                }
                if ((da < 0 && db > 0) || (da > 0 && db < 0))
                {
                    result.Add(a + (b - a) * (da / (da - db)));
                }
            }
            return result;
        }

        /// <summary>
        /// Fills contacts with the points where the two polygons (world vertices, wound as Geom
        /// keeps them) overlap: at most two, each with the normal pointing from a to b and a negative
        /// separation (the depth).
        /// </summary>
        public static void Collide(List<Vector2> a, List<Vector2> b, ContactList contacts)
        {
            int edgeA;
            float separationA = MaxSeparation(a, b, out edgeA);
            if (separationA > 0)
            {
                return;
            }
            int edgeB;
            float separationB = MaxSeparation(b, a, out edgeB);
            if (separationB > 0)
            {
                return;
            }

            // The face with the smaller overlap is the reference; a keeps it on near ties so the
            // choice does not flicker between steps.
            bool flip = separationB > 0.95f * separationA + 0.01f;
            List<Vector2> reference = flip ? b : a;
            List<Vector2> incident = flip ? a : b;
            int edge = flip ? edgeB : edgeA;
            Vector2 v1 = reference[edge];
            Vector2 v2 = reference[(edge + 1) % reference.Count];
            Vector2 normal = Calculator.EdgeNormal(v1, v2);

            int incidentEdge = 0;
            float lowest = float.MaxValue;
            for (int i = 0; i < incident.Count; i++)
            {
                float dot = Calculator.Dot(Calculator.EdgeNormal(incident[i], incident[(i + 1) % incident.Count]), normal);
                if (dot < lowest)
                {
                    lowest = dot;
                    incidentEdge = i;
                }
            }
            Vector2 p1 = incident[incidentEdge];
            Vector2 p2 = incident[(incidentEdge + 1) % incident.Count];

            Vector2 tangent = v2 - v1;
            tangent.Normalize();
            if (!ClipSegment(ref p1, ref p2, tangent, Calculator.Dot(tangent, v1)) ||
                !ClipSegment(ref p1, ref p2, -tangent, -Calculator.Dot(tangent, v2)))
            {
                return;
            }

            Vector2 contactNormal = flip ? -normal : normal;
            int feature = ((edge * 1024 + incidentEdge) * 2 + (flip ? 1 : 0)) * 2;
            AddContact(contacts, p1, contactNormal, Calculator.Dot(normal, p1 - v1), feature);
            AddContact(contacts, p2, contactNormal, Calculator.Dot(normal, p2 - v1), feature + 1);
        }

        private static void AddContact(ContactList contacts, Vector2 position, Vector2 normal, float separation, int feature)
        {
            if (separation <= 0)
            {
                contacts.Add(new Contact(position, normal, separation, feature));
            }
        }

        /// <summary>The largest separation of b from an edge of a, and that edge.</summary>
        private static float MaxSeparation(List<Vector2> a, List<Vector2> b, out int edge)
        {
            edge = 0;
            float max = float.MinValue;
            for (int i = 0; i < a.Count; i++)
            {
                Vector2 v = a[i];
                Vector2 normal = Calculator.EdgeNormal(v, a[(i + 1) % a.Count]);
                float min = float.MaxValue;
                for (int j = 0; j < b.Count; j++)
                {
                    min = Math.Min(min, Calculator.Dot(normal, b[j] - v));
                }
                if (min > max)
                {
                    max = min;
                    edge = i;
                }
            }
            return max;
        }

        /// <summary>Keeps the part of the segment where Dot(direction, p) is at least offset.</summary>
        private static bool ClipSegment(ref Vector2 p1, ref Vector2 p2, Vector2 direction, float offset)
        {
            float d1 = Calculator.Dot(direction, p1) - offset;
            float d2 = Calculator.Dot(direction, p2) - offset;
            if (d1 < 0 && d2 < 0)
            {
                return false;
            }
            if (d1 < 0)
            {
                p1 = p1 + (p2 - p1) * (d1 / (d1 - d2));
            }
            else if (d2 < 0)
            {
                p2 = p2 + (p1 - p2) * (d2 / (d2 - d1));
            }
            return true;
        }
    }
}
