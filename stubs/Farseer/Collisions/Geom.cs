// Replacement for Farseer Physics 2.x (written from the game's callers): the collision shape of a
// body (a convex polygon), its collision handlers and its categories.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>Called every step while two geoms touch; false from either geom's handler cancels the response.</summary>
    public delegate bool CollisionEventHandler(Geom geom1, Geom geom2, ContactList contactList);

    /// <summary>Called once when two touching geoms stop touching.</summary>
    public delegate void SeparationEventHandler(Geom geom1, Geom geom2);

    public class Geom
    {
        private static int nextId;

        public object Tag;

        public CollisionCategory CollisionCategories = CollisionCategory.All;

        public bool CollisionEnabled = true;

        public float RestitutionCoefficient;

        public float FrictionCoefficient = 0.2f;

        public CollisionEventHandler OnCollision;

        public SeparationEventHandler OnSeparation;

        /// <summary>Creation order: the earlier geom is first in a pair.</summary>
        internal readonly int Id;

        internal readonly float Area;

        private readonly Vertices localVertices;

        private readonly Vertices worldVertices;

        private readonly List<Geom> ignored = new List<Geom>();

        private AABB aabb;

        private Vector2 posedAt;

        private float posedRotation = float.NaN;

        internal Geom(Body body, Vertices vertices)
        {
            Body = body;
            Id = ++nextId;
            localVertices = new Vertices();
            localVertices.AddRange(vertices);
            if (Polygon.Area(localVertices) < 0)
            {
                localVertices.Reverse();
            }
            Area = Polygon.Area(localVertices);
            worldVertices = new Vertices();
            worldVertices.AddRange(localVertices);
        }

        public Body Body { get; private set; }

        internal bool IsDisposed { get; private set; }

        /// <summary>The bounds in world coordinates.</summary>
        public AABB AABB
        {
            get
            {
                Pose();
                return aabb;
            }
        }

        /// <summary>The polygon in world coordinates (for the debug view).</summary>
        public Vertices WorldVertices
        {
            get
            {
                Pose();
                return worldVertices;
            }
        }

        public void IgnoreCollisionWith(Geom geom)
        {
            ignored.Add(geom);
        }

        /// <summary>The simulator drops the geom at its next step.</summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        internal bool Ignores(Geom geom)
        {
            return ignored.Contains(geom);
        }

        /// <summary>Whether the geom takes part in collisions now.</summary>
        internal bool IsActive
        {
            get { return !IsDisposed && CollisionEnabled && Body.Enabled && !Body.IsDisposed; }
        }

        /// <summary>Moves the world polygon and bounds to the body, if it moved since the last time.</summary>
        private void Pose()
        {
            if (Body.Position == posedAt && Body.Rotation == posedRotation)
            {
                return;
            }
            posedAt = Body.Position;
            posedRotation = Body.Rotation;
            aabb.Min = new Vector2(float.MaxValue, float.MaxValue);
            aabb.Max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < localVertices.Count; i++)
            {
                Vector2 v = posedAt + Calculator.Rotate(localVertices[i], posedRotation);
                worldVertices[i] = v;
                aabb.Min.X = Math.Min(aabb.Min.X, v.X);
                aabb.Min.Y = Math.Min(aabb.Min.Y, v.Y);
                aabb.Max.X = Math.Max(aabb.Max.X, v.X);
                aabb.Max.Y = Math.Max(aabb.Max.Y, v.Y);
            }
        }
    }
}
