// Replacement for Farseer Physics 2.x (written from the game's callers): one touching pair of
// geoms and its contact response (impulses with restitution and friction, started from the last
// step's impulses, then a push apart).
using System;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    internal class Arbiter
    {
        /// <summary>Slower impacts do not bounce, so resting bodies stay put.</summary>
        private const float RestitutionThreshold = 60;

        /// <summary>The overlap left in place, so that resting pairs keep touching.</summary>
        private const float Slop = 0.5f;

        /// <summary>The share of the remaining overlap pushed out each step.</summary>
        private const float CorrectionFactor = 0.8f;

        public readonly Geom Geom1;

        public readonly Geom Geom2;

        public readonly ContactList Contacts = new ContactList(2);

        /// <summary>The simulator step that last found the pair touching.</summary>
        public int Step;

        private ContactState[] states = new ContactState[2];

        private ContactState[] previousStates = new ContactState[2];

        private float friction;

        private float restitution;

        private struct ContactState
        {
            public Vector2 Offset1;
            public Vector2 Offset2;
            public float NormalMass;
            public float TangentMass;
            public float Bounce;
            public float NormalImpulse;
            public float TangentImpulse;
        }

        public Arbiter(Geom geom1, Geom geom2)
        {
            Geom1 = geom1;
            Geom2 = geom2;
        }

        private Body Body1
        {
            get { return Geom1.Body; }
        }

        private Body Body2
        {
            get { return Geom2.Body; }
        }

        /// <summary>Takes this step's contacts, keeping the impulses of the points found last step too.</summary>
        public void Refill(ContactList found)
        {
            ContactState[] swap = previousStates;
            previousStates = states;
            states = swap;
            for (int i = 0; i < found.Count; i++)
            {
                states[i] = new ContactState();
                for (int j = 0; j < Contacts.Count; j++)
                {
                    if (Contacts[j].Feature == found[i].Feature)
                    {
                        states[i].NormalImpulse = previousStates[j].NormalImpulse;
                        states[i].TangentImpulse = previousStates[j].TangentImpulse;
                    }
                }
            }
            Contacts.Clear();
            Contacts.AddRange(found);
        }

        /// <summary>
        /// Readies the contacts for this step's impulses and applies last step's again; false if
        /// neither body can move.
        /// </summary>
        public bool PreStep()
        {
            float mass1 = Body1.InverseMass;
            float mass2 = Body2.InverseMass;
            if (mass1 + mass2 == 0)
            {
                return false;
            }
            float inertia1 = Body1.InverseMomentOfInertia;
            float inertia2 = Body2.InverseMomentOfInertia;
            friction = (float)Math.Sqrt(Geom1.FrictionCoefficient * Geom2.FrictionCoefficient);
            restitution = Math.Max(Geom1.RestitutionCoefficient, Geom2.RestitutionCoefficient);
            for (int i = 0; i < Contacts.Count; i++)
            {
                Contact contact = Contacts[i];
                ContactState state = states[i];
                state.Offset1 = contact.Position - Body1.Position;
                state.Offset2 = contact.Position - Body2.Position;
                float rn1 = Calculator.Cross(state.Offset1, contact.Normal);
                float rn2 = Calculator.Cross(state.Offset2, contact.Normal);
                state.NormalMass = 1 / (mass1 + mass2 + inertia1 * rn1 * rn1 + inertia2 * rn2 * rn2);
                Vector2 tangent = Tangent(contact.Normal);
                float rt1 = Calculator.Cross(state.Offset1, tangent);
                float rt2 = Calculator.Cross(state.Offset2, tangent);
                state.TangentMass = 1 / (mass1 + mass2 + inertia1 * rt1 * rt1 + inertia2 * rt2 * rt2);
                float approach = Calculator.Dot(RelativeVelocity(ref state), contact.Normal);
                state.Bounce = approach < -RestitutionThreshold ? -restitution * approach : 0;
                Apply(ref state, contact.Normal * state.NormalImpulse + tangent * state.TangentImpulse);
                states[i] = state;
            }
            return true;
        }

        /// <summary>One pass of the impulses; the simulator runs several per step.</summary>
        public void Solve()
        {
            for (int i = 0; i < Contacts.Count; i++)
            {
                Vector2 normal = Contacts[i].Normal;
                float approach = Calculator.Dot(RelativeVelocity(ref states[i]), normal);
                float previous = states[i].NormalImpulse;
                states[i].NormalImpulse = Math.Max(previous + states[i].NormalMass * (states[i].Bounce - approach), 0);
                Apply(ref states[i], normal * (states[i].NormalImpulse - previous));

                Vector2 tangent = Tangent(normal);
                float slide = Calculator.Dot(RelativeVelocity(ref states[i]), tangent);
                float limit = friction * states[i].NormalImpulse;
                previous = states[i].TangentImpulse;
                states[i].TangentImpulse = Math.Max(-limit, Math.Min(limit, previous - states[i].TangentMass * slide));
                Apply(ref states[i], tangent * (states[i].TangentImpulse - previous));
            }
        }

        /// <summary>
        /// After the bodies have moved: pushes them apart along the normal by most of the overlap
        /// still left beyond the slop (estimated from the contact depth and the step's motion).
        /// </summary>
        public void Correct(float dt)
        {
            float deepest = 0;
            for (int i = 0; i < Contacts.Count; i++)
            {
                float separation = Contacts[i].Separation + Calculator.Dot(RelativeVelocity(ref states[i]), Contacts[i].Normal) * dt;
                deepest = Math.Min(deepest, separation);
            }
            if (deepest >= -Slop)
            {
                return;
            }
            float mass1 = Body1.InverseMass;
            float mass2 = Body2.InverseMass;
            Vector2 push = Contacts[0].Normal * ((-deepest - Slop) * CorrectionFactor / (mass1 + mass2));
            Body1.Position -= push * mass1;
            Body2.Position += push * mass2;
        }

        private static Vector2 Tangent(Vector2 normal)
        {
            return new Vector2(-normal.Y, normal.X);
        }

        /// <summary>The velocity of the contact point on the second body relative to the first.</summary>
        private Vector2 RelativeVelocity(ref ContactState state)
        {
            return Body2.LinearVelocity + Calculator.Cross(Body2.AngularVelocity, state.Offset2)
                - Body1.LinearVelocity - Calculator.Cross(Body1.AngularVelocity, state.Offset1);
        }

        /// <summary>Applies the impulse to the second body and its opposite to the first.</summary>
        private void Apply(ref ContactState state, Vector2 impulse)
        {
            Body1.LinearVelocity -= impulse * Body1.InverseMass;
            Body1.AngularVelocity -= Body1.InverseMomentOfInertia * Calculator.Cross(state.Offset1, impulse);
            Body2.LinearVelocity += impulse * Body2.InverseMass;
            Body2.AngularVelocity += Body2.InverseMomentOfInertia * Calculator.Cross(state.Offset2, impulse);
        }
    }
}
