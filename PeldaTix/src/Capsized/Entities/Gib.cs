/*
 * Models a physics-driven body chunk that bleeds particles on a timer, dies from age, impact,
 * accumulated collision force or damage, and is queued for removal on death. The constructor picks
 * one of two kinds. Gibs built from a large texture become hookable, texture-shaped bodies that
 * burst with a sound when they die. The rest are small bouncy debris that only touch static bodies
 * and fade out. OnCollide and Pain feed state (TotalForce, health) that Think checks each tick
 * before bleeding and fading.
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
    class Gib : Entity
    {
        float alpha;
        CapsizedGame game;
        double nextblood;
        /// <summary>
        /// Alpha lost per Think. Only the small-gib branch assigns it, so for large gibs it stays 0
        /// and Think skips fading.
        /// </summary>
        float FadeSpeed;
        float BloodSpeed;
        float TotalForce;
        /// <summary>
        /// Creation time in engine seconds; Think kills the gib 13 seconds later.
        /// </summary>
        double lifetime;

        public Gib(Engine engine, string TextureName, Vector2 Position, float FadeSpeed, float BloodSpeed, float mass, Boolean FromTexture, bool red)
        {
            this.engine = engine;
            this.game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;

            Classname = "Gib";
            DefaultTextureName = "Gibs\\" + TextureName;
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            width = 20;
            height = 20;


            this.MOI_Ratio = 2;

            this.allowrotation = true;

            this.alpha = 255;

            this.BloodSpeed = BloodSpeed;
            this.mass = mass;

            this.RedBlood = red;
            this.health = 80;

            // A texture over 70 pixels on either side makes a texture-built gib the large kind;
            // FromTexture false always gives the small kind.
            if (FromTexture && ((MainTexture.Width > 70) || (MainTexture.Height > 70)))
            {
                Hookable = true;
                HookableGrav = true;
                noprojectiles_selfdamage = true;
				texturegeom = true;

                this.RestitutionCoefficient = 0.3f;
            }
            else
            {
                this.FadeSpeed = FadeSpeed;
                noprojectiles = true;
                IgnoreExplosions = true;
                NoDisable = true;
                this.RestitutionCoefficient = 0.9f;
            }

            lifetime = engine.TotalSeconds;
        }

        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Large gibs only, since noprojectiles is set just for small ones.
            if (! noprojectiles)
            {
                // A deep overlap on a contact before the body has stepped once means the gib
                // spawned inside something, so the pair is ignored from then on rather than pushed
                // apart.
                if (contactList[0].Separation < -5 && !Body.UpdatedOnce)
                {
                    geom1.IgnoreCollisionWith(geom2);
                    return false;
                }

                if (Body.LinearVelocity.Length() > 1000)
                {
                    Die();
                }

                // Adds own speed times 3 plus the other body's force-per-mass multiplied
                // component-wise by its velocity. At speed 100 the first term alone adds 300, so
                // Think's 200000 limit takes sustained or violent contact.
                TotalForce = TotalForce + (geom1.Body.LinearVelocity.Length() * 3) + ((geom2.Body.Force / geom2.Body.Mass) * geom2.Body.LinearVelocity).Length();
            }
            else
            {
                // Small gibs collide only with static bodies, passing through every moving one.
                if (geom2.Body.IsStatic)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        public override void Pain(Vector2 Location, float amount)
        {
            health -= amount;
        }

        public override void Die()
        {
            // Only the large kind bursts, spawns more gibs and plays a sound; every gib is queued
            // for removal.
            if (texturegeom)
            {

                if (RedBlood)
                {
                    game.RedBlood_explode.Trigger(Body.Position);
                }
                else
                {
                    game.GreenBlood_explode.Trigger(Body.Position);
                    game.AddGib(this, "_gib1");
                    game.AddGib(this, "_gib2");
                }

                // The three ranges give 30%, 35% and 35%; NextDouble is below 1, so one cue always
                // plays.
                Random random = new Random();
                double rand = random.NextDouble();

                if (rand < 0.30)
                {
                    engine.PlayCue("gib_splat01", engine.listener, emitter);
                }
                else if (rand < 0.65)
                {
                    engine.PlayCue("gib_splat02", engine.listener, emitter);
                }
                else if (rand < 1)
                {
                    engine.PlayCue("gib_splat03", engine.listener, emitter);
                }
            }

			engine.EntitiesToRemove.Add(this);
        }

        public override void Think()
        {
            if (lifetime + 13 < engine.TotalSeconds)
            {
                Die();
            }
            if (TotalForce > 200000)
            {
                Die();
            }
            if (health <= 0)
            {
                Die();
            }

            // nextblood starts at 0, so the first Think bleeds at once, then again every
            // BloodSpeed seconds.
            if (nextblood < engine.TotalSeconds)
            {
                if (RedBlood)
                {
                    game.RedBlood_bleed.Trigger(Body.Position);
                }
                else
                {
                    game.GreenBlood_bleed.Trigger(Body.Position + new Vector2(Engine.RandomBetween(-30, 30), Engine.RandomBetween(-30, 30)));
                }
                

                nextblood = engine.TotalSeconds + BloodSpeed;
            }

            if (FadeSpeed != 0)
            {
                this.alpha -= FadeSpeed;

                // From 255 with FadeSpeed 5, alpha is 5 after 50 Thinks and 0 after 51, when the
                // gib is queued for removal.
                if (alpha <= 1)
                {
                    engine.EntitiesToRemove.Add(this);
                }

                this.Color = new Color(this.Color, (byte)this.alpha);
            }
        }
    }
}
