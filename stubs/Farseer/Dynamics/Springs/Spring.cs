// Replacement for Farseer Physics 2.x (written from the game's callers): damped springs between a
// body and a world point or between two bodies (the hook and the grabs).
using System;
using FarseerGames.FarseerPhysics.Controllers;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics.Springs
{
    public abstract class Spring : Controller
    {
        /// <summary>The length at which the spring pulls nothing; the factories start it at the current length.</summary>
        public float RestLength;

        /// <summary>The spring disposes itself once it is stretched or squeezed by more than this.</summary>
        public float Breakpoint = float.MaxValue;

        internal float SpringConstant;

        internal float DampingConstant;

        /// <summary>
        /// The force on the end at one point, given the offset and the velocity of the other end
        /// relative to it. The damping is held to what the mass can take in one step so that stiff
        /// damping does not blow up.
        /// </summary>
        internal Vector2 Pull(Vector2 offset, Vector2 relativeVelocity, float effectiveMass, float dt)
        {
            float length = offset.Length();
            if (Math.Abs(length - RestLength) > Breakpoint)
            {
                Dispose();
            }
            if (IsDisposed || length == 0)
            {
                return Vector2.Zero;
            }
            Vector2 direction = offset / length;
            float damping = Math.Min(DampingConstant, effectiveMass / dt);
            return direction * (SpringConstant * (length - RestLength) + damping * Calculator.Dot(relativeVelocity, direction));
        }
    }

    /// <summary>Pulls a point of a body toward a world point.</summary>
    public class FixedLinearSpring : Spring
    {
        public readonly Body Body;

        /// <summary>The point on the body, in its own coordinates.</summary>
        public readonly Vector2 BodyAttachPoint;

        public Vector2 WorldAttachPoint;

        internal FixedLinearSpring(Body body, Vector2 bodyAttachPoint, Vector2 worldAttachPoint, float springConstant, float dampingConstant)
        {
            Body = body;
            BodyAttachPoint = bodyAttachPoint;
            WorldAttachPoint = worldAttachPoint;
            SpringConstant = springConstant;
            DampingConstant = dampingConstant;
            RestLength = (worldAttachPoint - body.GetWorldPosition(bodyAttachPoint)).Length();
        }

        internal override void Update(PhysicsSimulator simulator, float dt)
        {
            if (Body.IsDisposed)
            {
                Dispose();
            }
            if (IsDisposed || Body.IsStatic || !Body.Enabled)
            {
                return;
            }
            Vector2 point = Body.GetWorldPosition(BodyAttachPoint);
            Vector2 velocity = Body.LinearVelocity + Calculator.Cross(Body.AngularVelocity, point - Body.Position);
            Body.ApplyForceAtWorldPoint(Pull(WorldAttachPoint - point, -velocity, Body.Mass, dt), point);
        }
    }

    /// <summary>Pulls two bodies together at a point of each.</summary>
    public class LinearSpring : Spring
    {
        public readonly Body Body1;

        public readonly Body Body2;

        /// <summary>The point on Body1, in its own coordinates.</summary>
        public readonly Vector2 AttachPoint1;

        /// <summary>The point on Body2, in its own coordinates.</summary>
        public Vector2 AttachPoint2;

        /// <summary>Scales the force on Body1.</summary>
        public float Body1Multiply = 1;

        /// <summary>Scales the force on Body2.</summary>
        public float Body2Multiply = 1;

        internal LinearSpring(Body body1, Vector2 attachPoint1, Body body2, Vector2 attachPoint2, float springConstant, float dampingConstant)
        {
            Body1 = body1;
            AttachPoint1 = attachPoint1;
            Body2 = body2;
            AttachPoint2 = attachPoint2;
            SpringConstant = springConstant;
            DampingConstant = dampingConstant;
            RestLength = (body2.GetWorldPosition(attachPoint2) - body1.GetWorldPosition(attachPoint1)).Length();
        }

        internal override void Update(PhysicsSimulator simulator, float dt)
        {
            if (Body1.IsDisposed || Body2.IsDisposed)
            {
                Dispose();
            }
            if (IsDisposed)
            {
                return;
            }
            Vector2 point1 = Body1.GetWorldPosition(AttachPoint1);
            Vector2 point2 = Body2.GetWorldPosition(AttachPoint2);
            Vector2 velocity1 = Body1.LinearVelocity + Calculator.Cross(Body1.AngularVelocity, point1 - Body1.Position);
            Vector2 velocity2 = Body2.LinearVelocity + Calculator.Cross(Body2.AngularVelocity, point2 - Body2.Position);
            Vector2 force = Pull(point2 - point1, velocity2 - velocity1, 1 / (Body1.InverseMass + Body2.InverseMass), dt);
            Body1.ApplyForceAtWorldPoint(force * Body1Multiply, point1);
            Body2.ApplyForceAtWorldPoint(-force * Body2Multiply, point2);
        }
    }
}
