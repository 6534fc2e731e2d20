/*
 * Drives a flying enemy that steers at a jittered point near its focus, turns to face it and bites
 * players it touches. Think picks an enemy from the two players, then updates rotation, the idle
 * buzz loop, a speed clamp and thrust, and calls Die once health runs out. OnCollide and Think
 * share NextAttack: a bite starts a one-second cooldown during which no further bite lands and
 * thrust stops. Die plays sounds, stops the loop, adds gibs and counts the kill.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
using ProjectMercury.Emitters;
using PeldaTix.XNA;

namespace PeldaTix.Capsized.Entities
{
    class Wasp : Entity
    {
        CapsizedGame game;

        /// <summary>
        /// Engine time after which the next bite may land; Think also uses it to gate thrust.
        /// </summary>
        double NextAttack = 0;

        AnimatedTexture MainAnim;

        /// <summary>
        /// Looping buzz cue; Think swaps in a fresh instance from the sound bank whenever the sound
        /// must restart.
        /// </summary>
        public Cue idleflying;

        /// <summary>
        /// Point the wasp steers toward: the focus shifted by up to 200 on each axis.
        /// </summary>
        Vector2 RandomFocus;
        double NextRandomFocus = 0;

        public Wasp(Engine engine, Entity enemy, Vector2 Position, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            startRotation = rotation;
            engine.Enemies.Add(this);
            Classname = "Wasp";

            DefaultTextureName = "Enemies\\wasp\\main";

            this.enemy = enemy;

            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            MainAnim = new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);
            MainAnim.Load(engine.Content, "Enemies\\wasp\\main_anim", 5, 15);


            // The cue is created here but not played; Think starts it once the wasp is near its
            // focus.
            idleflying = engine.Sound.GetCue("floater_idle-loop");
            idleflying.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(idleflying);

            IgnoreGravity = true;

            enemysight = 700;

            width = 85;
            height = 85;
            mass = 7;

            health = 5;

            allowrotation = true;

            InForeground = true;

            focusOffset = new Vector2(Engine.RandomBetween(-50,50), Engine.RandomBetween(50,-50));

            MOI_Ratio = 100;

            effects = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically;
        }

        /// <summary>
        /// This is called to draw the entity.
        /// </summary>
        /// <param name="SpriteBatch">The SpriteBatch object in which to draw an entity in.</param>
        public override void Draw(SpriteBatch SpriteBatch)
        {
            SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect,
                Color, Body.DrawRotation, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);
        }

        /// <summary>
        /// This is called if the entity ever collides.
        /// </summary>
        /// <param name="geom1">The first geom having collided.</param>
        /// <param name="geom2">The second geom having collided.</param>
        /// <returns>Returns true if collision is processed.</returns>
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (dead)
                return false;

            if (geom2.Body.Tag != null)
            {
                //was an entity!
                Entity target = (Entity)geom2.Body.Tag;

                if (target.Classname == "Player")
                {
                    // Bites have a one-second cooldown: a bite at 10.0 s blocks the next one until
                    // after 11.0 s.
                    if (NextAttack < engine.TotalSeconds)
                    {
                        // Knockback of 1,000,000 along the unit vector from the wasp to the
                        // player.
                        geom2.Body.ApplyForce(Vector2.Normalize(geom2.Body.Position - geom1.Body.Position) * 1000000f);
                        // Damage goes to the player whose body was touched.
                        target.Pain(geom1.Body.Position, 2f);
                        engine.PlayCue("BITE", engine.listener, emitter);
                        NextAttack = engine.TotalSeconds + 1f;
                    }
                }

            }
            // Every path returns false, whether or not a bite lands.
            return false;

        }
         
        /// <summary>
        /// Has the entity take some damage in a certain location.
        /// </summary>
        /// <param name="Location">A Vector2 object containing the location of the impact.</param>
        /// <param name="amount">The amount of damage taken.</param>
        public override void Pain(Vector2 Location, float amount)
        {
            health -= amount;
            // Blood appears at the hit location; Think handles death once health reaches zero.
            game.GreenBlood.Trigger(Location);
        }

        /// <summary>
        /// This is called when an entity's health reaches 0. Removes the entity from the game and adds a gib or two.
        /// </summary>
        public override void Die()
        {
            if (dead)
                return;

            game.GreenBlood.Trigger(Body.Position);

            // The dead guard above keeps a wasp from being counted twice.
            game.currentKills++;

            engine.EntitiesToRemove.Add(this);

            Random RndPlayer;
            double RandType;
            RndPlayer = new Random();
            RandType = RndPlayer.NextDouble();
            // The draws split 30/30/40 among the three death cues; the splat below splits
            // 30/35/35.
            if (RandType < 0.3)
            {
                engine.PlayCue("floater_die1", engine.listener, emitter);
            }
            else if (RandType < 0.6)
            {
                engine.PlayCue("floater_die2", engine.listener, emitter);
            }
            else if (RandType < 1)
            {
                engine.PlayCue("floater_die3", engine.listener, emitter);
            }

            // Stopping the loop here keeps the buzz from outliving the wasp.
            if (idleflying.IsPlaying)
            {
                idleflying.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);

            }

            RndPlayer = new Random();
            RandType = RndPlayer.NextDouble();
            if (RandType < 0.3)
            {
                engine.PlayCue("gib_splat01", engine.listener, emitter);
            }
            else if (RandType < 0.65)
            {
                engine.PlayCue("gib_splat02", engine.listener, emitter);
            }
            else if (RandType < 1)
            {
                engine.PlayCue("gib_splat03", engine.listener, emitter);
            }

            game.AddGib(this, "_gib1");
            game.AddGib(this, "_gib2");
            game.AddGib(this, "_gib3");

            dead = true;
        }

        /// <summary>
        /// This allows the entity to think, if it thinks.
        /// </summary>
        public override void Think()
        {
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);

            if (enemy != null)
            {
                enemydistance = enemy.Body.Position - Body.Position;
            }

            Geom.CollisionCategories = CollisionCategory.Cat9;

            Body.AngularVelocity = Body.AngularVelocity * 0.95f;

            // Angle of the vector from the focus to the wasp; adding 90 degrees below turns the
            // sprite toward the focus.
            focus_angle = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);

            // Returning right after Die skips animation, thrust and damping for the dying wasp.
            if (health <= 0)
            {
                Die();
                return;
            }

            if (MainAnim.IsPaused)
            {
                MainAnim.Play();
            }


            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            if (enemy != null)
            {
                if (NextRandomFocus < engine.TotalSeconds)
                {
                    // New target offset by up to 200 on each axis; a focus of (1000, 500) can give
                    // (1130, 380).
                    RandomFocus = focus + new Vector2(Engine.RandomBetween(-200, 200), Engine.RandomBetween(-200, 200));
                    NextRandomFocus++;
                }

                //This is for the blue trail.
                if (nextparticle < engine.TotalSeconds)
                {
                    game.Fly_trail.Trigger(Body.Position);
                    nextparticle += 0.01f;
                }

                //This is the line which makes it rotate its view so it looks at you.
                if (Body.Position.X < enemy.Body.Position.X)
                {
                    //Moving right
                    Body.Rotation = (float)focus_angle;
                    Body.Rotation += (float)(Math.PI / 2);
                }
                else
                {
                    //Moving left
                    Body.Rotation = (float)focus_angle;
                    Body.Rotation += (float)(Math.PI / 2);
                }

                // Within 150 of the focus the buzz restarts; a stopped XNA Cue can't be played
                // again, so a new one is fetched by name.
                if (focusdistance.Length() < 150)
                {
                    if (!idleflying.IsPlaying)
                    {
                        idleflying = engine.Sound.GetCue(idleflying.Name);
                        idleflying.Apply3D(engine.listener, emitter);
                        idleflying.Play();
                    }
                }

                // Each axis is clamped to ±800, so (1000, -900) becomes (800, -800); the diagonal
                // speed can still reach about 1131.
                if (Body.LinearVelocity.X > 800)
                    Body.LinearVelocity.X = 800;
                if (Body.LinearVelocity.Y > 800)
                    Body.LinearVelocity.Y = 800;
                if (Body.LinearVelocity.X < -800)
                    Body.LinearVelocity.X = -800;
                if (Body.LinearVelocity.Y < -800)
                    Body.LinearVelocity.Y = -800;

                // A thrust of 30000 toward RandomFocus is applied only outside the bite cooldown,
                // so the wasp drifts after a bite.
                if (NextAttack < engine.TotalSeconds)
                {

                    Body.ApplyForce(30000f * (Vector2.Normalize(RandomFocus - Body.Position)));
                }


                
            }
            else
            {
                // With no enemy the buzz stops and the wasp only coasts under damping.
                if (idleflying.IsPlaying)
                {
                    idleflying.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);

                }
            }
            // Damping of 0.95 per think, applied with or without an enemy.
            Body.LinearVelocity = Body.LinearVelocity * 0.95f;
        }
    }
}
