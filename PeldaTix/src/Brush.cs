/*
 * Holds one level object's settings together with the Farseer physics body and collision geometry
 * that stand for it, and runs its per-frame behaviour. The constructor only copies settings; Body
 * and Geom are assigned after construction. Think then acts on them each frame: it scrolls a tiled
 * texture, damps spin, locks horizontal motion or moves the body up and down along its Y axis,
 * depending on which settings are non-zero. Dispose releases Body and Geom.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix
{
    public class Brush : IDisposable
    {
        public string TextureName;
        public bool light;
        public float push;        

        public Microsoft.Xna.Framework.Graphics.Texture2D Texture;
        public float width;
        public float height;
        public float rotation;
        /// <summary>
        /// Texture scroll position; it starts at zero and each Think call advances it by
        /// TextureOffsetSpeed.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 Offset;
        /// <summary>
        /// Never zero after construction, because a mass of 0 is replaced by 1.
        /// </summary>
        public float mass;
        public float x;
        public float y;
        public FarseerGames.FarseerPhysics.Dynamics.Body Body;   ////Real Farseer object
        public FarseerGames.FarseerPhysics.Collisions.Geom Geom;
        public FarseerGames.FarseerPhysics.Dynamics.Body OldBody; ////Real Farseer object
        public FarseerGames.FarseerPhysics.Dynamics.Springs.FixedLinearSpring Spring;
        public FarseerGames.FarseerPhysics.Dynamics.Joints.FixedRevoluteJoint Joint;
        public string type;
        public string collisiontype;
        public float solid;
        public bool OffScreen;
        public float staticview_y;
        public float staticview_x;
        public float movable;
        public bool LatchOpen;
        /// <summary>
        /// Only the Y component drives motion in Think; a zero vector turns that motion off.
        /// </summary>
        public Vector2 MoveTo;
        public float RestitutionCoefficient;
        public Vector4 color;
        public float health;
        /// <summary>
        /// Direction flag for the MoveTo motion; false makes Think add to Body.Position.Y, true
        /// makes it subtract.
        /// </summary>
        public bool movingdown, movingleft;
        public bool tiled;
        public bool ignoregravity;
        /// <summary>
        /// Any value above zero makes Think clear the body's horizontal velocity on every call.
        /// </summary>
        public float attachedtoworld;
        /// <summary>
        /// A non-zero value makes Think damp the body's spin on every call.
        /// </summary>
        public Vector2 JointPosition;
        public bool norotate;
        public bool texturegeom;
        public bool foreground;
        public bool water;
        public float hurt;
        public int hitcount;
        public Vector2 TextureOffsetSpeed;
        public bool MemoryManage;
        public Geom TempNoCollide;

        // Constructor
        public Brush(string TextureName, Texture2D Texture, float width, float height,
            float x, float y, Vector4 color, float solid, float staticview_y, float staticview_x, float movable,
            float mass, Vector2 MoveTo, float rotation, float health, bool tiled, bool ignoregravity,
            float RestitutionCoefficient, float attachedtoworld, bool norotate, bool texturegeom, bool foreground, 
            bool water, float hurt, Vector2 TextureOffsetSpeed, bool light, float push, Vector2 JointPosition, 
            string type, string collisiontype, bool MemoryManage)
        {
            this.TextureName = TextureName;

            if (Texture != null)
            {
                this.Texture = Texture;
                // The texture object also takes on the brush's texture name.
                Texture.Name = TextureName;
            }

            this.width = width;
            this.height = height;
            this.x = x;
            this.y = y;
            this.rotation = (float)rotation;
            this.MoveTo = MoveTo;
            this.solid = solid;
            this.staticview_y = staticview_y;
            this.staticview_x = staticview_x;
            this.movable = movable;

            // A zero mass becomes 1, so code reading mass never gets 0 from here.
            if (mass == 0f)
            {
                this.mass = 1f;
            }
            else
            {
                this.mass = mass;
            }
            this.color = color;
            this.health = health;
            this.tiled = tiled;
            this.ignoregravity = ignoregravity;
            this.attachedtoworld = attachedtoworld;
            this.RestitutionCoefficient = RestitutionCoefficient;

            this.norotate = norotate;
            this.texturegeom = texturegeom;
            this.foreground = foreground;
            this.water = water;
            this.hurt = hurt;
            Offset = new Vector2(0, 0);
            this.TextureOffsetSpeed = TextureOffsetSpeed;
            this.light = light;
            this.push = push;
            this.JointPosition = JointPosition;
            this.type = type;
            this.collisiontype = collisiontype;
            this.MemoryManage = MemoryManage;
            LatchOpen = false;
        }

        /// <summary>
        /// Needs Body to be set before it is called, whenever JointPosition, attachedtoworld or
        /// MoveTo is non-zero; a tiled brush with a scroll speed also needs Texture.
        /// </summary>
        public void Think()
        {
            if (TextureOffsetSpeed != Vector2.Zero && tiled == true)
            {
                Offset += TextureOffsetSpeed;

                // Each axis goes back to 0 once it passes the texture size. For example, with a
                // 64-wide texture and a speed of 3, X goes 63, 66, 0.
                if (Offset.X > Texture.Width)
                {
                    Offset.X = 0;
                }
                if (Offset.Y > Texture.Height)
                {
                    Offset.Y = 0;
                }
            }

            // Auto level angular dampening
            if (JointPosition != Vector2.Zero)
            {
                // Keeps 90% of the spin on each call, so 10 becomes 9, then 8.1, and the spin
                // falls off quickly.
                Body.AngularVelocity = Body.AngularVelocity * .9f;
            }

            if (attachedtoworld > 0)
            {
                Body.LinearVelocity.X = 0;
            }

            // The body moves 4 units per call between the constructor's y and MoveTo.Y. For
            // example, with y = 100 and MoveTo.Y = 40, it climbs from 100 to 104, turns, then
            // falls by 4 each call until it drops below 40, and turns again. Each end can
            // overshoot by up to 4.
            if (MoveTo != Vector2.Zero)
            {
                if (movingdown == true)
                {
                    if (Body.Position.Y < MoveTo.Y)
                    {
                        movingdown = false;
                    }
                    else
                    {

                        Body.Position -= new Vector2(0, 4f);
                    }
                }
                else
                {
                    if (Body.Position.Y > y)
                    {
                        movingdown = true;
                    }
                    else
                    {
                        Body.Position += new Vector2(0, 4f);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes Body and then Geom when each is set, so it can be called before either is
        /// assigned.
        /// </summary>
        public void Dispose()
        {
            if (Body != null)
            {
                Body.Dispose();
            }
            if (Geom != null)
            {
                Geom.Dispose();
            }
        }
    }
}
