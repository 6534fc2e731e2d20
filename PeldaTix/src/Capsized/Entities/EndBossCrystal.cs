/*
 * Runs one stage of a three-stage end-boss crystal whose death happens in two steps. Die starts a
 * 1.3-second countdown, stops the body and plays a small cue. Think emits crystal particles, damps
 * motion and calls RealDeath once the countdown has passed. RealDeath either spawns the next-stage
 * EndBoss or ends the level, then plays sounds, adds gibs and queues removal; the dying and dead
 * flags keep each step from running twice.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

namespace PeldaTix.Capsized.Entities
{
    public class EndBossCrystal : Entity
    {
        CapsizedGame game;

        /// <summary>
        /// Stages 0 and 1 lead to another boss; any other value ends the level in RealDeath.
        /// </summary>
        public int stage;

        /// <summary>
        /// Engine time after which Think calls RealDeath; it only matters while dying is true.
        /// </summary>
        public double Deathtime = 0.0;
        public bool dying = false;

        public EndBossCrystal(Engine engine, Vector2 Position, int stage)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            this.stage = stage;

            Classname = "crystal";

            Random RndPlayer = new Random();
            double RandType;
            RandType = RndPlayer.NextDouble();
            // Stages 0 and 1 each have their own texture; every other stage uses the third one.
            if (stage == 0)
            {
                DefaultTextureName = "Misc\\deuscrystal-1";
            }
            else if (stage == 1)
            {
                DefaultTextureName = "Misc\\deuscrystal-2";
            }
            else
            {
                DefaultTextureName = "Misc\\deuscrystal-3";
            }

            MainTexture = engine.LevelContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(DefaultTextureName);

            width = 180;
            // Infinite health stays infinite under any finite subtraction, so damage alone can't
            // empty it.
            health = float.PositiveInfinity;
            height = 210;
            mass = 60;
            allowrotation = true;

            texturegeom = true;

            Hookable = true;
            HookableGrav = true;
        }

        public void RealDeath()
        {
            // Think keeps calling this each frame until the engine removes the entity, so the dead
            // flag makes later calls return at once.
            if (dead)
                return;

            // Stage 0 spawns a stage-1 EndBoss at (10337, 5779), and stage 1 spawns a stage-2 boss
            // at (7993, 3641); stage 2 completes the level instead.
            if (stage < 2)
            {
                game.EndBosses.Remove(this);

                Vector2 Pos;

                if (stage == 0)
                {
                    Pos = new Vector2(10337, 5779);
                }
                else
                {
                    Pos = new Vector2(7993, 3641);
                }
                EndBoss NewBoss = new EndBoss(engine, enemy, Pos);
                NewBoss.Stage = stage + 1;
                engine.AddEntity(NewBoss);
            }
            else
            {
                game.CompletedLevel();
            }

            engine.PlayCue("gasbag_large", engine.listener, emitter);
            game.DuesCrystalsExplode.Trigger(Body.Position);
            Random RndPlayer = new Random();
            double RandType = RndPlayer.NextDouble();
            // One random draw is split into five equal 0.2 bands to pick the death cue, e.g. 0.53
            // falls in the third band.
            if (RandType < 0.2)
            {
                engine.PlayCue("Alien God Pre-Death_01-04", engine.listener, emitter);
            }
            else if (RandType < 0.4)
            {
                engine.PlayCue("Alien God Pre-Death_01-06", engine.listener, emitter);
            }
            else if (RandType < 0.6)
            {
                engine.PlayCue("Alien God Pre-Death-NORM_06-01", engine.listener, emitter);
            }
            else if (RandType < 0.8)
            {
                engine.PlayCue("Alien God Pre-Death-NORM_07-04", engine.listener, emitter);
            }
            else
            {
                engine.PlayCue("Alien God Pre-Death-NORM_08-06", engine.listener, emitter);
            }

            //Blow up...
            //Add the gibs.
            game.BunchOGibs(this);

            dead = true;
            engine.EntitiesToRemove.Add(this);
        }

        public override void Die()
        {
            // The guard keeps repeated calls from pushing Deathtime later or applying the shove
            // again.
            if (dead || dying)
                return;

            dying = true;
            Deathtime = engine.TotalSeconds + 1.3f;

            Body.LinearVelocity = Vector2.Zero;
            Body.ApplyForce(new Vector2(0, -8000000));

            engine.PlayCue("gasbag_small", engine.listener, emitter);
        }

        public override void Think()
        {
            if (dying == true && Deathtime < engine.TotalSeconds)
            {
                RealDeath();
            }

            if (nextparticle < engine.TotalSeconds)
            {
                game.DuesCrystals.Trigger(Body.Position);
                nextparticle = engine.TotalSeconds + 0.01f;
            }

            // Damping by 0.96 each think bleeds off motion: a speed of 100 becomes 96, then about
            // 92.2.
            Body.LinearVelocity = Body.LinearVelocity * 0.96f;
            Body.AngularVelocity = Body.AngularVelocity * 0.96f;
        }
    }
}
