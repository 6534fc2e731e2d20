/*
 * A lever body pinned by one end that opens doors once it is turned. It ignores gravity and stays
 * awake. Think cancels its linear motion and damps its spin so it can only swing about the pin,
 * which Think creates on its first call. Once the body has rotated more than 0.25 radians from its
 * start angle, the latch switches to its lit texture, notifies the player's HUD and plays a sound.
 * It also marks each thinking brush with the same type string and a joint as latch-open and swaps
 * its texture.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

using FarseerGames.FarseerPhysics.Mathematics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;

namespace PeldaTix.Capsized.Entities
{
    public class Latch : Entity
    {
        CapsizedGame game;
        Texture2D LatchOn;

        Texture2D blockdooroff;
        Texture2D blockdooroff_button;

        /// <summary>
        /// Set once the latch has turned far enough and never cleared here, so the opening runs a
        /// single time.
        /// </summary>
        bool active = false;

        public FixedRevoluteJoint Joint;

        public Latch(Engine engine, Vector2 Position, string type, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            this.StartPosition = Position;
            this.startRotation = rotation;
            this.type = type;

            Classname = "Latch";
            DefaultTextureName = @"misc\latch";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            LatchOn = engine.Content.Load<Texture2D>(@"misc\latch_on");

            blockdooroff = engine.Content.Load<Texture2D>(@"Brushes\block-door-off");
            blockdooroff_button = engine.Content.Load<Texture2D>(@"Brushes\block-button-off");

            width = 215;
            height = 50;

            this.mass = 150;

            allowrotation = true;

            IsStatic = false;
            IgnoreGravity = true;
            NoDisable = true;
            Hookable = true;
            IgnoreExplosions = true;
        }


        public override void Draw(SpriteBatch SpriteBatch)
        {
            // Both textures are drawn around the centre of MainTexture, so the lit one is placed
            // exactly like the unlit one.
            if (!active)
            {
                SpriteBatch.Draw(MainTexture, Body.DrawPosition, null, Color, Body.DrawRotation,
                new Vector2(MainTexture.Width / 2, MainTexture.Height / 2), scale, SpriteEffects.None, 0f);
            }
            else
            {
                SpriteBatch.Draw(LatchOn, Body.DrawPosition, null, Color, Body.DrawRotation,
                new Vector2(MainTexture.Width / 2, MainTexture.Height / 2), scale, SpriteEffects.None, 0f);
            }
        }


        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Only moving bodies push the latch; static level geometry is ignored so the lever can
            // swing through it.
            if (!geom2.Body.IsStatic)
            {
                return true;
            }

            return false;
        }

        public override void Think()
        {
			// Losing 1% of angular velocity each Think makes a push coast to a stop; zeroing
			// linear velocity keeps the body beside its pin.
			Body.AngularVelocity = Body.AngularVelocity * 0.99f;
            Body.LinearVelocity = Vector2.Zero;

            if (nextparticle < engine.TotalSeconds)
            {
                game.LatchSparkle.Trigger(Body.Position);
            }

            // Compared against the start angle, so turning either way by more than 0.25 radians
            // opens it.
            if (Math.Abs(Body.Rotation - startRotation) > 0.25f && !active)
            {
                game.Player1Ent.Hud.ConsoleNotify(Properties.Resources.LatchOpened);
                engine.Sound.PlayCue("latch");

                foreach (Brush brush in engine.ThinkingBrushes)
                {
                    if (brush.type == this.type)
                    {
                        if (brush.Joint != null)
                        {
                            brush.LatchOpen = true;

                            // Button-style brushes get the button-off texture, all others the
                            // door-off one; TextureName is updated to match.
                            if (brush.TextureName.Contains("button"))
                            {
                                brush.Texture = blockdooroff_button;
                                brush.TextureName = blockdooroff_button.Name;
                            }
                            else
                            {
                                brush.Texture = blockdooroff;
                                brush.TextureName = blockdooroff.Name;
                            }
                        }
                    }
                }

                active = true;
            }

            // The pin sits half the width back along the body's rotated x-axis: at rotation 0 it
            // is width/2 left of the centre, so the latch turns about that end.
            if (Joint == null)
            {
                Joint = JointFactory.Instance.CreateFixedRevoluteJoint(engine.Physics, Body, Body.Position + Vector2.Transform(new Vector2(-width / 2, 0), Matrix.CreateRotationZ(Body.Rotation)));
            }
        }
    }
}
