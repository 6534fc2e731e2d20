// Replacement for Farseer Physics 2.x (written from the game's callers): a rigid body, with the
// in-house additions the game uses (its own gravity, width/height and the draw cache).
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    public class Body
    {
        public Vector2 Position;

        public float Rotation;

        public Vector2 LinearVelocity;

        public float AngularVelocity;

        /// <summary>This body's own gravity, added to the simulator's each step unless IgnoreGravity.</summary>
        public Vector2 gravity;

        public bool IgnoreGravity;

        /// <summary>Drag force: minus this times the velocity.</summary>
        public float LinearDragCoefficient;

        /// <summary>Adds a drag force of 0.0001 times the squared speed against the velocity.</summary>
        public bool IsQuadraticDragEnabled;

        /// <summary>With IsAutoIdle, a body slower than this after a step is stopped.</summary>
        public float MinimumVelocity;

        public bool IsAutoIdle;

        /// <summary>A disabled body neither moves nor collides.</summary>
        public bool Enabled = true;

        public object Tag;

        public float width;

        public float height;

        /// <summary>Position and Rotation as of the last SynchronizeDrawCache, for drawing.</summary>
        public Vector2 DrawPosition;

        public float DrawRotation;

        internal Vector2 force;

        internal float torque;

        internal float angularImpulse;

        private float mass;

        private float inverseMass;

        private float momentOfInertia;

        private float inverseMomentOfInertia;

        private bool isStatic;

        internal Body()
        {
        }

        public float Mass
        {
            get { return mass; }
            set
            {
                mass = value;
                inverseMass = 1 / value;
            }
        }

        /// <summary>Infinity keeps the body from turning.</summary>
        public float MomentOfInertia
        {
            get { return momentOfInertia; }
            set
            {
                momentOfInertia = value;
                inverseMomentOfInertia = 1 / value;
            }
        }

        /// <summary>A static body never moves; making a body static stops it.</summary>
        public bool IsStatic
        {
            get { return isStatic; }
            set
            {
                isStatic = value;
                if (value)
                {
                    LinearVelocity = Vector2.Zero;
                    AngularVelocity = 0;
                }
            }
        }

        /// <summary>The force applied since the last step.</summary>
        public Vector2 Force
        {
            get { return force; }
        }

        public bool IsDisposed { get; private set; }

        /// <summary>Whether a step has moved the body yet.</summary>
        public bool UpdatedOnce { get; internal set; }

        internal float InverseMass
        {
            get { return isStatic ? 0 : inverseMass; }
        }

        internal float InverseMomentOfInertia
        {
            get { return isStatic ? 0 : inverseMomentOfInertia; }
        }

        public void ApplyForce(Vector2 force)
        {
            this.force += force;
        }

        public void ApplyForceAtWorldPoint(Vector2 force, Vector2 point)
        {
            this.force += force;
            torque += Calculator.Cross(point - Position, force);
        }

        public void ApplyTorque(float torque)
        {
            this.torque += torque;
        }

        /// <summary>Changes the angular velocity by impulse / MomentOfInertia at the next step.</summary>
        public void ApplyAngularImpulse(float impulse)
        {
            angularImpulse += impulse;
        }

        public void ClearForce()
        {
            force = Vector2.Zero;
        }

        public void ClearTorque()
        {
            torque = 0;
        }

        public void ClearImpulse()
        {
            angularImpulse = 0;
        }

        /// <summary>Stops the body and drops the forces, torque and impulse applied to it.</summary>
        public void ResetDynamics()
        {
            LinearVelocity = Vector2.Zero;
            AngularVelocity = 0;
            ClearForce();
            ClearTorque();
            ClearImpulse();
        }

        public Vector2 GetWorldPosition(Vector2 localPosition)
        {
            return Position + Calculator.Rotate(localPosition, Rotation);
        }

        public Vector2 GetLocalPosition(Vector2 worldPosition)
        {
            return Calculator.Rotate(worldPosition - Position, -Rotation);
        }

        public void SynchronizeDrawCache()
        {
            DrawPosition = Position;
            DrawRotation = Rotation;
        }

        /// <summary>The simulator drops the body, its geoms, joints and springs at its next step.</summary>
        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
