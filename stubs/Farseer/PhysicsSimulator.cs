// Replacement for Farseer Physics 2.x (written from the game's callers): the world. Each Update
// applies the controllers and springs, integrates forces, gravity and drag, finds the touching
// geoms and calls their handlers, solves contacts and joints with impulses, moves the bodies and
// pushes overlapping pairs apart.
using System.Collections.Generic;
using System.Diagnostics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics
{
    public class PhysicsSimulator
    {
        private const int Iterations = 10;

        /// <summary>The quadratic drag factor of bodies with IsQuadraticDragEnabled.</summary>
        private const float QuadraticDragCoefficient = 0.0001f;

        /// <summary>Added to every body's own gravity.</summary>
        public Vector2 Gravity;

        /// <summary>When set, Update measures itself in UpdateTime.</summary>
        public bool EnableDiagnostics;

        /// <summary>Milliseconds the last Update took, while EnableDiagnostics is set (for the debug view).</summary>
        public float UpdateTime;

        public readonly List<Body> BodyList = new List<Body>();

        public readonly List<Geom> GeomList = new List<Geom>();

        /// <summary>Messages about bodies that had to be reset; the game logs and removes them.</summary>
        public readonly List<string> Errors = new List<string>();

        /// <summary>Every contact found by the last Update (for the debug view).</summary>
        public readonly ContactList Contacts = new ContactList(64);

        private readonly List<Joint> joints = new List<Joint>();

        private readonly List<Controller> controllers = new List<Controller>();

        private readonly Dictionary<long, Arbiter> arbiters = new Dictionary<long, Arbiter>();

        private readonly List<Arbiter> responding = new List<Arbiter>();

        private readonly List<Joint> solving = new List<Joint>();

        private readonly List<Geom> candidates = new List<Geom>();

        private readonly List<long> separated = new List<long>();

        private readonly ContactList found = new ContactList(2);

        private int step;

        public PhysicsSimulator(Vector2 gravity)
        {
            Gravity = gravity;
        }

        public void Add(Body body)
        {
            BodyList.Add(body);
        }

        public void Add(Geom geom)
        {
            GeomList.Add(geom);
        }

        public void Add(Joint joint)
        {
            joints.Add(joint);
        }

        /// <summary>Controllers and springs.</summary>
        public void Add(Controller controller)
        {
            controllers.Add(controller);
        }

        public void Clear()
        {
            BodyList.Clear();
            GeomList.Clear();
            joints.Clear();
            controllers.Clear();
            arbiters.Clear();
            responding.Clear();
            Contacts.Clear();
        }

        /// <summary>The first geom that takes part in collisions and holds the point, or null.</summary>
        public Geom Collide(Vector2 point)
        {
            for (int i = 0; i < GeomList.Count; i++)
            {
                Geom geom = GeomList[i];
                if (geom.IsActive && geom.AABB.Contains(point) && Polygon.Contains(geom.WorldVertices, point))
                {
                    return geom;
                }
            }
            return null;
        }

        /// <summary>
        /// Steps the world by dt seconds. Bodies, geoms and springs made by the handlers during the
        /// step take part from the next one; disposed ones are dropped at the start.
        /// </summary>
        public void Update(float dt)
        {
            if (dt <= 0)
            {
                return;
            }
            Stopwatch watch = EnableDiagnostics ? Stopwatch.StartNew() : null;

            BodyList.RemoveAll(b => b.IsDisposed);
            GeomList.RemoveAll(g => g.IsDisposed || g.Body.IsDisposed);
            joints.RemoveAll(j => j.IsDisposed);
            controllers.RemoveAll(c => c.IsDisposed);

            int bodyCount = BodyList.Count;
            int controllerCount = controllers.Count;
            for (int i = 0; i < controllerCount; i++)
            {
                controllers[i].Update(this, dt);
            }
            for (int i = 0; i < bodyCount; i++)
            {
                IntegrateVelocity(BodyList[i], dt);
            }

            FindContacts();

            solving.Clear();
            int jointCount = joints.Count;
            for (int i = 0; i < jointCount; i++)
            {
                if (joints[i].PreStep(dt))
                {
                    solving.Add(joints[i]);
                }
            }
            responding.RemoveAll(a => !a.PreStep());
            for (int iteration = 0; iteration < Iterations; iteration++)
            {
                foreach (Arbiter arbiter in responding)
                {
                    arbiter.Solve();
                }
                foreach (Joint joint in solving)
                {
                    joint.Solve();
                }
            }

            for (int i = 0; i < bodyCount; i++)
            {
                IntegratePosition(BodyList[i], dt);
            }
            foreach (Arbiter arbiter in responding)
            {
                arbiter.Correct(dt);
            }

            if (watch != null)
            {
                UpdateTime = (float)watch.Elapsed.TotalMilliseconds;
            }
        }

        private void IntegrateVelocity(Body body, float dt)
        {
            if (body.IsStatic || !body.Enabled)
            {
                return;
            }
            Vector2 acceleration = body.force * body.InverseMass;
            if (!body.IgnoreGravity)
            {
                acceleration += Gravity + body.gravity;
            }
            // Drag is applied implicitly, so that it only ever slows the body down.
            float drag = body.LinearDragCoefficient;
            if (body.IsQuadraticDragEnabled)
            {
                drag += QuadraticDragCoefficient * body.LinearVelocity.Length();
            }
            body.LinearVelocity = (body.LinearVelocity + acceleration * dt) / (1 + drag * body.InverseMass * dt);
            body.AngularVelocity += (body.torque * dt + body.angularImpulse) * body.InverseMomentOfInertia;
            body.angularImpulse = 0;
        }

        private void IntegratePosition(Body body, float dt)
        {
            if (!body.IsStatic && body.Enabled)
            {
                if (body.IsAutoIdle && body.LinearVelocity.Length() < body.MinimumVelocity)
                {
                    body.LinearVelocity = Vector2.Zero;
                }
                Vector2 position = body.Position;
                float rotation = body.Rotation;
                body.Position += body.LinearVelocity * dt;
                body.Rotation += body.AngularVelocity * dt;
                float check = body.Position.X + body.Position.Y + body.Rotation;
                if (float.IsNaN(check) || float.IsInfinity(check))
                {
                    Errors.Add("Physics: a body (" + body.Tag + ") got an invalid position; it was put back and stopped.");
                    body.Position = position;
                    body.Rotation = rotation;
                    body.ResetDynamics();
                }
                body.UpdatedOnce = true;
            }
            body.ClearForce();
            body.ClearTorque();
        }

        /// <summary>
        /// Sweeps the active geoms' bounds along x, tests the overlapping pairs, calls the handlers
        /// of the touching ones and the separation handlers of the pairs that stopped touching.
        /// </summary>
        private void FindContacts()
        {
            step++;
            Contacts.Clear();
            responding.Clear();
            candidates.Clear();
            int geomCount = GeomList.Count;
            for (int i = 0; i < geomCount; i++)
            {
                if (GeomList[i].IsActive)
                {
                    candidates.Add(GeomList[i]);
                }
            }
            candidates.Sort((a, b) => a.AABB.Min.X.CompareTo(b.AABB.Min.X));
            for (int i = 0; i < candidates.Count; i++)
            {
                AABB box = candidates[i].AABB;
                for (int j = i + 1; j < candidates.Count; j++)
                {
                    AABB other = candidates[j].AABB;
                    if (other.Min.X > box.Max.X)
                    {
                        break;
                    }
                    if (box.Intersect(ref other))
                    {
                        Touch(candidates[i], candidates[j]);
                    }
                }
            }

            separated.Clear();
            foreach (KeyValuePair<long, Arbiter> pair in arbiters)
            {
                if (pair.Value.Step != step)
                {
                    separated.Add(pair.Key);
                }
            }
            foreach (long key in separated)
            {
                Arbiter arbiter = arbiters[key];
                arbiters.Remove(key);
                arbiter.Contacts.Clear();
                if (!arbiter.Geom1.IsDisposed && !arbiter.Geom2.IsDisposed)
                {
                    if (arbiter.Geom1.OnSeparation != null)
                    {
                        arbiter.Geom1.OnSeparation(arbiter.Geom1, arbiter.Geom2);
                    }
                    if (arbiter.Geom2.OnSeparation != null)
                    {
                        arbiter.Geom2.OnSeparation(arbiter.Geom2, arbiter.Geom1);
                    }
                }
            }
        }

        private void Touch(Geom geom1, Geom geom2)
        {
            if (geom1.Body == geom2.Body || (geom1.Body.IsStatic && geom2.Body.IsStatic) || geom1.Ignores(geom2) || geom2.Ignores(geom1))
            {
                return;
            }
            if (geom1.Id > geom2.Id)
            {
                Geom swap = geom1;
                geom1 = geom2;
                geom2 = swap;
            }
            found.Clear();
            Polygon.Collide(geom1.WorldVertices, geom2.WorldVertices, found);
            if (found.Count == 0)
            {
                return;
            }
            long key = ((long)geom1.Id << 32) | (uint)geom2.Id;
            Arbiter arbiter;
            if (!arbiters.TryGetValue(key, out arbiter))
            {
                arbiter = new Arbiter(geom1, geom2);
                arbiters.Add(key, arbiter);
            }
            arbiter.Step = step;
            arbiter.Refill(found);
            Contacts.AddRange(found);
            if (Handle(geom1, geom2, arbiter.Contacts) & Handle(geom2, geom1, arbiter.Contacts))
            {
                responding.Add(arbiter);
            }
        }

        /// <summary>Calls every handler of the geom; false if any of them refuses the response.</summary>
        private static bool Handle(Geom geom, Geom other, ContactList contacts)
        {
            bool respond = true;
            if (geom.OnCollision != null)
            {
                foreach (CollisionEventHandler handler in geom.OnCollision.GetInvocationList())
                {
                    respond &= handler(geom, other, contacts);
                }
            }
            return respond;
        }
    }
}
