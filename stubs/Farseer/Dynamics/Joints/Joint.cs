// Replacement for Farseer Physics 2.x (written from the game's callers): joints, solved with the
// contacts in the simulator's velocity iterations.
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics.Joints
{
    public abstract class Joint
    {
        /// <summary>A disabled joint holds nothing until enabled again.</summary>
        public bool Enabled = true;

        /// <summary>Set once the joint's body is disposed; the simulator then drops the joint.</summary>
        internal bool IsDisposed;

        /// <summary>Readies the joint for this step; false if it has nothing to do.</summary>
        internal abstract bool PreStep(float dt);

        internal abstract void Solve();
    }

    /// <summary>Pins a point of a body to a fixed world point; the body may turn about it.</summary>
    public class FixedRevoluteJoint : Joint
    {
        private const float BiasFactor = 0.2f;

        private readonly Body body;

        private readonly Vector2 anchor;

        private readonly Vector2 localAnchor;

        private Vector2 offset;

        private Vector2 bias;

        private float k11, k12, k22;

        internal FixedRevoluteJoint(Body body, Vector2 anchor)
        {
            this.body = body;
            this.anchor = anchor;
            localAnchor = body.GetLocalPosition(anchor);
        }

        internal override bool PreStep(float dt)
        {
            IsDisposed = body.IsDisposed;
            if (!Enabled || IsDisposed || body.IsStatic || !body.Enabled)
            {
                return false;
            }
            offset = Calculator.Rotate(localAnchor, body.Rotation);
            float m = body.InverseMass;
            float i = body.InverseMomentOfInertia;
            float a = m + i * offset.Y * offset.Y;
            float b = -i * offset.X * offset.Y;
            float c = m + i * offset.X * offset.X;
            float det = a * c - b * b;
            // The inverse of the 2x2 mass matrix [a b; b c].
            k11 = c / det;
            k12 = -b / det;
            k22 = a / det;
            bias = (body.Position + offset - anchor) * (BiasFactor / dt);
            return true;
        }

        internal override void Solve()
        {
            Vector2 error = body.LinearVelocity + Calculator.Cross(body.AngularVelocity, offset) + bias;
            Vector2 impulse = new Vector2(-(k11 * error.X + k12 * error.Y), -(k12 * error.X + k22 * error.Y));
            body.LinearVelocity += impulse * body.InverseMass;
            body.AngularVelocity += body.InverseMomentOfInertia * Calculator.Cross(offset, impulse);
        }
    }
}
