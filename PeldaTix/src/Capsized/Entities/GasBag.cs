/*
 * A floating, hookable bag that picks one of three skins at random, loses health from Pain and
 * from its own hard impacts, and emits particles while looping a sound. Think draws the bag
 * smaller as health drops and calls Die when health reaches zero. Die stops the sound, explodes
 * with the FireType built in the constructor and may spawn one or two GasBagSmall entities near
 * the bag. The dead check in Die makes later calls return early.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework.Content;
using PeldaTix.XNA;
using PeldaTix;
using PeldaTix.Capsized;
using PeldaTix.Capsized.Entities;

namespace PeldaTix.Capsized.Entities {
    public class GasBag : Entity {
        CapsizedGame game;

        /// <summary>
        /// These explosion parameters are handed to ProjectileExplode when the bag dies.
        /// </summary>
        FireType gasbagexplosion;

        string AnimationName;
        AnimatedTexture MainAnim;
        public GasBag(Engine engine, Vector2 Position, string type, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;
            this.startRotation = rotation;
            this.Classname = "GasBag";

            // The skins are chosen 30%, 30% and 40%. NextDouble is below 1, so the last branch
            // takes every remaining value and each texture and animation name is always set.
            Random Randomizer = new Random();
            double randomvalue = Randomizer.NextDouble();
            if (randomvalue < 0.3)
            {
                DefaultTextureName = "Misc\\gasbag1";
                AnimationName = "Misc\\gasbag1-animation";
            }
            else if (randomvalue < 0.6)
            {
                DefaultTextureName = "Misc\\gasbag2";
                AnimationName = "Misc\\gasbag2-animation";
            }
            else if (randomvalue < 1.0)
            {
                DefaultTextureName = "Misc\\gasbag3";
                AnimationName = "Misc\\gasbag3-animation";
            }
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            // Loaded only to cache it; the result is not kept.
            engine.Content.Load<Texture2D>("Misc\\gasbag_small");
            MainAnim = new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);
            MainAnim.Load(engine.Content, (string)(AnimationName), 8, 9);

            this.width = 100;
            this.height = 100;
            this.mass = 70;
            this.health = 40;
            this.allowrotation = true;
            this.IgnoreGravity = true;
            this.NoPlayerCollide = true;
            this.Hookable = true;
            HookableGrav = true;

            // Bags float by default, and a type of "1" makes them subject to gravity.
            if (type == "1")
            {
                IgnoreGravity = false;
            }

            gasbagexplosion = new FireType();
            gasbagexplosion.ExplodeSound = "gasbag_large";
            gasbagexplosion.explosiontype = 5;
            gasbagexplosion.expforce = 6000000;
            gasbagexplosion.expsize = 230;
            gasbagexplosion.expdamage = 70;
        }

        public override void Pain(Vector2 Location, float amount)
        {
            health -= amount;
            game.GreenBlood.Trigger(Location);
        }
        
        /// <summary>
        /// Contacts with the TempNoCollide geometry or with bullets are rejected. Otherwise, damage
        /// depends on this bag's own speed or force, not the other body's: speed over 900 or force
        /// over 100000 costs 50, which is more than the starting 40 health.
        /// </summary>
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (TempNoCollide == geom2)
            {
                return false;
            }

            if ((int)geom2.CollisionCategories == (int)FireType.GroupTypes.Bullet)
            {
                return false;
            }
            if (Body.LinearVelocity.Length() > 900 || Body.Force.Length() > 100000)
            {
                health -= 50;
            }
            return true;
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, Body.DrawRotation, MainAnim.Origin,
                MainAnim.Scale, effects, MainAnim.Depth);
        }

        /// <summary>
        /// The small bag spawns at a random point inside this bag's box and inherits its type. It
        /// is then pushed with an independent random force of up to 2000000 on each axis.
        /// </summary>
        public void SpawnSmallBag()
        {
            Entity newbag = new GasBagSmall(engine, 
                new Vector2(Body.Position.X + Engine.RandomBetween(-width / 2, width / 2), 
                    Body.Position.Y + Engine.RandomBetween(-height / 2, height / 2)),
                this.type, 0f);
            engine.AddEntity(newbag);
            newbag.Body.ApplyForce(new Vector2(Engine.RandomBetween(-2000000, 2000000),
                Engine.RandomBetween(-2000000, 2000000)));
        }
        
        public override void Die()
        {
            // Think keeps calling Die while health stays at or below zero, so this early return
            // prevents a second explosion and extra spawns.
            if (dead)
            {
                return;
            }
            if (MainSound != null)
            {
                if (MainSound.IsPlaying)
                {
                    MainSound.Stop(AudioStopOptions.Immediate);
                }
            }
            game.ProjectileExplode(this, this, Body, null, gasbagexplosion);

            Random Randomizer = new Random();
            double randomvalue = Randomizer.NextDouble();
            // Splits into one small bag 30% of the time and two 30% of the time; the remaining 40%
            // leave nothing.
            if (randomvalue < 0.3)
            {
                //one small new
                SpawnSmallBag();
            }
            else if (randomvalue < 0.6)
            {
                //two small new
                SpawnSmallBag();
                SpawnSmallBag();
            }

            engine.EntitiesToRemove.Add(this);
            dead = true;
        }
        public override void Think()
        {
            if (health <= 0)
            {
                Die();
            }

            // The drawn scale follows the share of the starting 40 health. At 40 the bag is full
            // size, and below 20 the scale is held at 0.5.
            MainAnim.Scale = (health / 40);
            if (MainAnim.Scale < 0.5f)
            {
                MainAnim.Scale = 0.5f;
            }

            if (nextparticle < engine.TotalSeconds)
            {
                game.GasBagsEmit.Trigger(Body.Position);

                // The next emit time advances by 0.2 from its previous value, not from now. If it
                // falls behind the clock, particles fire every frame until it catches up.
                nextparticle += 0.2f;
            }

            Geom.CollisionCategories = FireType.GroupTypes.Cult;
            if (MainAnim.IsPaused)
            {
                MainAnim.Play();
            }
            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            // The sound is created on the first Think; afterwards it is only repositioned, never
            // restarted.
            if (MainSound == null)
            {
                MainSound = engine.Sound.GetCue("gasbag sliming-PiSh_01-01");
                MainSound.Apply3D(engine.listener, emitter);
                MainSound.Play();
            }
            else
            {
                MainSound.Apply3D(engine.listener, emitter);
            }
        }
    }
}
