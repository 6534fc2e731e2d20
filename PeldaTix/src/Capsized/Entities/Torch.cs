/*
 * Implements a wall torch entity that starts static and becomes a physics body once hit or touched
 * by a moving body. Think moves a flame point along the torch's rotation, emits flame particles
 * there and keeps a looping 3D sound playing. OnCollide sets on fire any tagged entity whose
 * contact lies near that flame point. It also turns impacts into damage through Pain, which
 * throttles wood sounds. When health reaches zero, Die plays break effects, stops the loop and
 * queues the torch for removal, once only.
 */
using System;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework.Audio;

namespace PeldaTix.Capsized.Entities
{
    public class Torch : Entity
    {
        CapsizedGame game;
        /// <summary>
        /// Flame point, recomputed by every Think and read by OnCollide to decide which contacts
        /// ignite the other body.
        /// </summary>
        private Vector2 flamepostion;
        /// <summary>
        /// Engine time before which no new wood sound plays; Pain moves it forward, and OnCollide
        /// reads it too, which also limits collision damage.
        /// </summary>
        private double NextNoise;
        public Torch(Engine engine, Vector2 Position, string type, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            this.StartPosition = Position;
            // Pi is added to the given rotation, turning the torch upside down; together with the
            // vertical flip below it is drawn the right way up.
            startRotation = rotation + MathHelper.Pi;
            Classname = "Torch";

            DefaultTextureName = "Misc\\torch";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            width = 90;
            height = 120;
            mass = 70;

            health = 100;
            this.allowrotation = true;
            this.Hookable = true;
            this.HookableGrav = true;
            this.NoPlayerCollide = true;

            this.texturegeom = true;
            this.IsStatic = true;

            this.effects = SpriteEffects.FlipVertically;


        }
        /// <summary>
        /// The first hit frees a static torch: forces, impulses and torque left on the body are
        /// cleared before it turns dynamic, so it starts from rest.
        /// </summary>
        public override void Pain(Vector2 Location, float amount)
        {
            if (this.Body.IsStatic)
            {
                Body.ClearForce();
                Body.ClearImpulse();
                Body.ClearTorque();
                Body.IsStatic = false;


            }
            health -= amount;
            // Bullet holes are stamped into the texture only when the game's NextBulletHole time
            // has passed, and the texture is swapped for the result.
            if (game.NextBulletHole < engine.TotalSeconds)
            {
                this.MainTexture = game.AddBulletHole(this.MainTexture, this.Body, Location, game.bullethole_pixels_2d, game.bullethole);
            }
            game.ObjectHit.Trigger(Location);
            // NextNoise is moved forward only inside this branch, so sounds come at most once
            // every 0.2 seconds however often Pain is called.
            if (NextNoise < engine.TotalSeconds)
            {
                Random rand = new Random();



                // NextDouble is in [0,1), so the four ranges give 25%, 30%, 20% and 25% for cues 1
                // to 4, e.g. 0.6 picks cue 3.
                double chance = rand.NextDouble();
                if (chance < 0.25)
                {
                    engine.PlayCue("Wood Moves Medium 1", engine.listener, this.emitter);

                }
                else if (chance < 0.55)
                {
                    engine.PlayCue("Wood Moves Medium 2", engine.listener, this.emitter);

                }
                else if (chance < 0.75)
                {
                    engine.PlayCue("Wood Moves Medium 3", engine.listener, this.emitter);

                }
                else if (chance < 1.00)
                {
                    engine.PlayCue("Wood Moves Medium 4", engine.listener, this.emitter);
                }
                NextNoise = engine.TotalSeconds + 0.2f;
            }
        }
        /// <summary>
        /// Returning false makes the physics ignore this contact; the temporarily excluded geometry
        /// and category 30 never collide with the torch.
        /// </summary>
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (TempNoCollide == geom2)
            {
                return false;
            }
            if (geom2.CollisionCategories == CollisionCategory.Cat30)
            {
                return false;
            }
            // Only bodies tagged with an Entity can catch fire: any contact within 60 units of the
            // flame point sets their fire timer 3 seconds ahead and stores the contact offset from
            // their centre.
            if (geom2.Body.Tag != null)
            {
                foreach (Contact contact in contactList)
                {
                    if (Vector2.Distance(contact.Position, flamepostion) < 60)
                    {
                        ((Entity)geom2.Body.Tag).onFireGreenTime = engine.TotalSeconds + 3;
						((Entity)geom2.Body.Tag).LastFlameLocation = (contact.Position - geom2.Body.Position);
                    }
                }
            }
            // A static torch takes no damage from contacts; a non-static body hitting it frees it,
            // and the early return skips the damage checks for this contact.
            if (Body.IsStatic)
            {
                if (!geom2.Body.IsStatic)
                {
                    Body.ClearForce();
                    Body.ClearImpulse();
                    Body.ClearTorque();
                    Body.IsStatic = false;


                }
                return true;
            }

            // A torch moving faster than 1200 into untagged geometry takes 50 damage.
            if (geom2.Body.Tag == null && (Body.LinearVelocity.Length() > 1200))
            {
                Pain(contactList[0].Position, 50);

            }
            // Mass times a third of the other body's velocity above 30000 deals 50 damage, e.g.
            // mass 100 at speed 1000 gives 33333.
            if ((geom2.Body.Mass * (geom2.Body.LinearVelocity / 3)).Length() > 30000)
            {
                Pain(contactList[0].Position, 50);
            }
            foreach (Contact contact in contactList)
            {
                // Once Pain plays a sound it sets NextNoise 0.2 seconds ahead, so this 20-damage
                // scrape hits at most once per call and once per 0.2 seconds.
                if (NextNoise < engine.TotalSeconds)
                {
                    if (geom2.Body.IsStatic && geom1.Body.LinearVelocity.Length() > 60 && contact.Separation < -2)
                    {
                        Pain(contact.Position, 20);
                    }
                }

                // A penetration deeper than 50 into static geometry that has a Tag destroys the
                // torch at once.
                if (geom2.Body.IsStatic && contact.Separation < -50 && geom2.Tag != null)
                {

                    this.Die();

                }
            }
            return true;
        }
        public override void Die()
        {
            // The dead flag makes further calls do nothing, since Think calls Die on every frame
            // while health stays at or below zero.
            if (this.dead)
            {
                return;
            }
			ProjectMercury.Emitters.LineEmitter breaklineemitter = game.WoodObjectBreak["stick2_line"] as ProjectMercury.Emitters.LineEmitter;
			// The break line emitter is turned at right angles to the torch before the wood-break
			// effect is triggered twice at its centre.
			breaklineemitter.Angle = Body.Rotation + MathHelper.PiOver2;
            game.WoodObjectBreak.Trigger(Body.Position);
            game.WoodObjectBreak.Trigger(Body.Position);
            if (this.MainSound != null)
            {
                if (MainSound.IsPlaying)
                {
                    this.MainSound.Stop(AudioStopOptions.Immediate);
                }
            }
            // The torch is queued for removal rather than removed here, then one of three break
            // sounds plays with odds of 30%, 30% and 40%.
            engine.EntitiesToRemove.Add(this);
            Random rand = new Random();
            double chance = rand.NextDouble();
            if (chance < 0.3)
            {
                engine.PlayCue("Wood Breaks_1", engine.listener, this.emitter);

            }
            else if (chance < 0.6)
            {
                engine.PlayCue("Wood Breaks_2", engine.listener, this.emitter);
            }
            else
            {
                engine.PlayCue("Wood Breaks_3", engine.listener, this.emitter);
            }
            this.dead = true;
        }
        public override void Think()
        {
            if (this.health <= 0)
            {
                this.Die();

            }
            // The offset (cos(r - pi/2), sin(r - pi/2)) times -85 equals (-85 sin r, 85 cos r); at
            // rotation 0 the flame sits 85 units along +Y.
            flamepostion = Body.Position + (-85) * new Vector2((float)Math.Cos(Body.Rotation - (Math.PI / 2)), (float)Math.Sin(Body.Rotation - (Math.PI / 2)));
            // Flame particles fire at most every 0.05 seconds, each jittered up to 20 units on
            // both axes.
            if (nextparticle < engine.TotalSeconds)
            {
                game.TorchFlame.Trigger(this.flamepostion + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)));

                nextparticle = engine.TotalSeconds + 0.05f;
            }
            // The loop cue is created and started on the first Think; after that only its 3D
            // position is refreshed each frame.
            if (this.MainSound == null)
            {
                MainSound = engine.Sound.GetCue("torch loop");
                this.MainSound.Apply3D(engine.listener, this.emitter);
                this.MainSound.Play();
            }
            else
            {
                this.MainSound.Apply3D(engine.listener, this.emitter);
            }
        }
    }
}
