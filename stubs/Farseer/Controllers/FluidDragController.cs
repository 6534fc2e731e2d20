// Replacement for Farseer Physics 2.x (written from the game's callers): water. Each geom added to
// it that reaches into the water's box is pushed up and slowed down.
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Controllers
{
    public class FluidDragController : Controller
    {
        private readonly List<Geom> geoms = new List<Geom>();

        private AABB container;

        private float density;

        private float linearDragCoefficient;

        private float rotationalDragCoefficient;

        /// <summary>
        /// container: the water, in world coordinates. density: mass per square unit of water; a
        /// body floats when its mass is less than density times its geom's area. Buoyancy is
        /// density times the area under water times the body's gravity, against that gravity, at
        /// the centre of the part under water. linearDragCoefficient and rotationalDragCoefficient:
        /// how much of its linear and angular velocity a body fully under water loses per second
        /// (in proportion to the part under water).
        /// </summary>
        public void Initialize(AABB container, float density, float linearDragCoefficient, float rotationalDragCoefficient)
        {
            this.container = container;
            this.density = density;
            this.linearDragCoefficient = linearDragCoefficient;
            this.rotationalDragCoefficient = rotationalDragCoefficient;
        }

        public void AddGeom(Geom geom)
        {
            geoms.Add(geom);
        }

        internal override void Update(PhysicsSimulator simulator, float dt)
        {
            geoms.RemoveAll(g => g.IsDisposed || g.Body.IsDisposed);
            foreach (Geom geom in geoms)
            {
                Body body = geom.Body;
                if (body.IsStatic || !body.Enabled || !geom.AABB.Intersect(ref container))
                {
                    continue;
                }
                List<Vector2> wet = Polygon.ClipToBox(geom.WorldVertices, container);
                if (wet.Count < 3)
                {
                    continue;
                }
                float area = Polygon.Area(wet);
                float fraction = area / geom.Area;
                if (!body.IgnoreGravity)
                {
                    body.ApplyForceAtWorldPoint((simulator.Gravity + body.gravity) * (-density * area), Polygon.Centroid(wet));
                }
                body.ApplyForce(body.LinearVelocity * (-linearDragCoefficient * fraction * body.Mass));
                if (!float.IsInfinity(body.MomentOfInertia))
                {
                    body.ApplyTorque(-rotationalDragCoefficient * fraction * body.MomentOfInertia * body.AngularVelocity);
                }
            }
        }
    }
}
