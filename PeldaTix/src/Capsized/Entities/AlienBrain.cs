/*
 * A fixed, heavy enemy (health 600, static body) that adds itself to game.AlienBrains and loses
 * health only from hard impacts in OnCollide. Each frame, Think pushes nearby players and
 * projectiles away, sprays blood after a recent hit, keeps its looping cue playing and calls Die
 * once health reaches zero. Die counts the kill in game.brainsGot, reports progress to player 1's
 * HUD and removes the entity. On levels 4 and 11 the final required kill completes the level.
 * RailGunFire steps a probe from the body toward focus along WeaponRotation, which only Think
 * updates.
 */
using System;
using System.Collections.Generic;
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

namespace PeldaTix.Capsized.Entities
{
    public class AlienBrain : Entity
    {
        CapsizedGame game;
        /// <summary>
        /// Draw uses this animation's texture and frame rectangle rather than MainTexture, and
        /// OnCollide swaps its Texture for one with bullet holes added.
        /// </summary>
        AnimatedTexture MainAnim;

        /// <summary>
        /// Angle of the vector from focus to the body, recomputed in Think. RailGunFire subtracts
        /// its unit vector from the body position, so its samples move toward focus.
        /// </summary>
        float WeaponRotation;

        /// <summary>
        /// Looping sound. Think replaces it with a fresh cue of the same name whenever it stops
        /// rather than replaying it, and Die stops it.
        /// </summary>
        public Cue push;

        /// <summary>
        /// A type of "2" mirrors the sprite horizontally; any other value leaves it unflipped. The
        /// entity is added to game.AlienBrains immediately, and Die removes it.
        /// </summary>
        public AlienBrain(Engine engine, Vector2 Position, string type)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;
            this.type = type;
            game.AlienBrains.Add(this);
            Classname = "AlienBrain";
            this.DefaultTextureName = "Misc\\alienbrain_main";
            MainTexture = engine.LevelContent.Load<Texture2D>(DefaultTextureName);
            // The gib textures are loaded here only so they are already in LevelContent; the
            // results are not kept.
            engine.LevelContent.Load<Texture2D>("Gibs\\AlienBrain_gib1");
            engine.LevelContent.Load<Texture2D>("Gibs\\AlienBrain_gib2");
            engine.LevelContent.Load<Texture2D>("Gibs\\AlienBrain_gib3");
            MainAnim = new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);
            MainAnim.Load((ContentManager)engine.LevelContent, (string)"Misc\\alienbrain_anim", 4, 15);
            push = engine.Sound.GetCue("priest_push");
            // The cue is positioned and registered but not started; Think starts it on its first
            // run.
            push.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(push);

            this.width = 167;
            this.height = 138;
            this.mass = 400;
            this.health = 600;
            this.IsStatic = true;
            this.enemysight = 1500f;
            this.texturegeom = true;

            if (type == "2")
            {
                this.effects = SpriteEffects.FlipHorizontally;
            }

        }
        /// <summary>
        /// Deliberately empty, so damage sent through Pain (for example by RailGunFire-style hits)
        /// has no effect; health drops only in OnCollide.
        /// </summary>
        public override void Pain(Vector2 Location, float amount)
        {

        }
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // A hit counts if the other body weighs over 50 and moves faster than 1000 or carries
            // a force above 1000000, or weighs over 120 and moves faster than 500. For example,
            // mass 100 at speed 700 with small force fails both tests, while mass 150 at speed 600
            // passes the second.
            if ((geom2.Body.Mass > 50 && (geom2.Body.LinearVelocity.Length() > 1000 || geom2.Body.Force.Length() > 1000000))
                || (geom2.Body.Mass > 120 && geom2.Body.LinearVelocity.Length() > 500))
            {
                // Only the first contact is used, both for the hit location and, further down, for
                // the spray direction.
                Vector2 loc = contactList[0].Position;
                float pain = 200;
                // Pain sounds are limited to one every 1.5 s. The draw picks sounds 1–3 at 20%
                // each, 4 at 15%, 5 at 10% and 6 at 15%, and because NextDouble is below 1 some
                // sound always plays.
                if (NextPainNoise < engine.TotalSeconds)
                {
                    System.Random r = new System.Random();
                    double rand = r.NextDouble();
                    if (rand < 0.2)
                    {
                        engine.PlayCue("Priest pain 1", engine.listener, emitter);
                    }
                    else if (rand < 0.4)
                    {
                        engine.PlayCue("Priest pain 2", engine.listener, emitter);
                    }
                    else if (rand < 0.6)
                    {
                        engine.PlayCue("Priest pain 3", engine.listener, emitter);
                    }
                    else if (rand < 0.75)
                    {
                        engine.PlayCue("Priest pain 4", engine.listener, emitter);
                    }
                    else if (rand < 0.85)
                    {
                        engine.PlayCue("Priest pain 5", engine.listener, emitter);
                    }
                    else if (rand < 1)
                    {
                        engine.PlayCue("Priest pain 6", engine.listener, emitter);
                    }

                    // The same timestamp also bounds how long Think keeps spraying or bleeding
                    // from the last hit.
                    NextPainNoise = engine.TotalSeconds + 1.5;

                }

                if(game.NextBulletHole < engine.TotalSeconds)
                {
                    // The returned texture replaces the animation texture, so the holes stay
                    // visible in what Draw renders.
                    MainAnim.Texture = game.AddAnimatedBulletHole(MainAnim.Texture, 4,
                    Body, loc, game.bloodhole_pixels_2d, game.bloodhole);
                }
                

                // Every qualifying hit costs a flat 200, whatever its speed, so three such hits
                // take health from 600 to 0 and the next Think calls Die.
                health -= pain;

                game.GreenBlood.Trigger(loc);

                LastPainLocation = loc;
                // The hit point is stored relative to the body centre and clamped to a third of
                // the width and height. For example, a hit 90 units to the right is pulled in to
                // width / 3, so blood spawns inside the sprite.
                LastPainLocationBody = loc - Body.Position;

                //Keep it inside bounds
                if (LastPainLocationBody.X > width / 3)
                {
                    LastPainLocationBody.X = width / 3;
                }
                else if (LastPainLocationBody.X < -(width / 3))
                {
                    LastPainLocationBody.X = -(width / 3);
                }

                if (LastPainLocationBody.Y > height / 3)
                {
                    LastPainLocationBody.Y = height / 3;
                }
                else if (LastPainLocationBody.Y < -(height / 3))
                {
                    LastPainLocationBody.Y = -(height / 3);
                }

                // The angle of the contact normal becomes the spray direction in Think. A value of
                // zero there selects bleeding instead of spraying.
                LastPainDirection = (float)Math.Atan2(
                    contactList[0].Normal.Y,
                    contactList[0].Normal.X);
            }
            return true;
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, Body.DrawRotation, MainAnim.Origin,
                MainAnim.Scale, effects, MainAnim.Depth);
        }

        public override void Die()
        {
            // The counter is incremented before the HUD message so the text shows the new total,
            // for example "2 out of 3".
            game.brainsGot++;
            if (push.IsPlaying)
            {
                push.Stop(AudioStopOptions.Immediate);
            }
            game.Player1Ent.Hud.ConsoleNotify(game.brainsGot.ToString() + " " + Properties.Resources.OutOf + " " + game.brainsNeeded.ToString() + " " + Properties.Resources.AlienIdolsDestroyed);
            engine.PlayCue("capture", engine.listener, emitter);
            // The level is completed only when the count exactly equals brainsNeeded, and only on
            // levels 4 and 11; on other levels the kill is just counted.
            if (game.brainsGot == game.brainsNeeded)
            {
                if(game.levelnumber == 4 || game.levelnumber == 11)
                {
                    game.CompletedLevel();
                }
            }
            game.BunchOGibs(this);
            // The entity leaves game.AlienBrains at once, but removal from the engine is queued
            // through EntitiesToRemove; dead marks it in the meantime.
            game.AlienBrains.Remove(this);
            engine.EntitiesToRemove.Add(this);
            engine.PlayCue("gib", engine.listener, emitter);
            dead = true;
        }

        public override void Think()
        {
            // Returning straight after Die stops forces, effects and sound from running on an
            // entity already queued for removal.
            if (health <= 0)
            {
                Die();
                return;
            }

            // Both players are offered to findenemy, which decides which of them, if either,
            // becomes enemy.
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
            {
                enemydistance = enemy.Body.Position - Body.Position;
            }
            // The collision category is reassigned on every frame rather than set once.
            Geom.CollisionCategories = FireType.GroupTypes.Generic2;

            // Blood is shown only while a hit location is recorded and the 1.5 s pain-sound window
            // is still open. Once the window closes, the else branch clears the direction.
            if (LastPainLocationBody != Vector2.Zero && NextPainNoise > engine.TotalSeconds)
            {
                if (LastPainDirection != 0)
                {
                    // The cone emitter's direction is aimed along the last contact normal before
                    // the spray fires.
                    ProjectMercury.Emitters.ConeEmitter coneEmitter = game.GreenBlood_spray["Emitter02"] as ProjectMercury.Emitters.ConeEmitter;
                    coneEmitter.Direction = LastPainDirection;
                    game.GreenBlood_spray.Trigger(Body.Position + LastPainLocationBody);
                }
                else
                {
                    if (nextbloodparticle < engine.TotalSeconds)
                    {
                        game.GreenBlood_bleed.Trigger(Body.Position + LastPainLocationBody);
                    }
                    nextbloodparticle += 0.05f;
                }
            }
            else
            {
                LastPainDirection = 0;
            }
            WeaponRotation = (float)Math.Atan2(
                        Body.Position.Y - focus.Y,
                        Body.Position.X - focus.X);
            // The sprite is turned to match gravity: the gravity angle plus 3π/2. For example,
            // gravity (0, 1) gives π/2 + 3π/2 = 2π, which is the same as 0, so the sprite stays
            // upright.
            Body.Rotation = (float)Math.Atan2(Body.gravity.Y, Body.gravity.X) + (float)Math.PI + (float)Math.PI / 2f;

            if (enemy != null)
            {
                game.PriestShield.Trigger(Body.Position);
            }

            // Restarts the loop with a new cue once the old one has finished, and otherwise only
            // updates its 3D position.
            if (!push.IsPlaying)
            {
                push = engine.Sound.GetCue(push.Name);
                push.Apply3D(engine.listener, emitter);
                push.Play();
            }
            else
            {
                push.Apply3D(engine.listener, emitter);
            }

            if (enemy != null && enemydistance.Length() < 250)
            {
                // Within 250 units the enemy is pushed away with 300000 × (1 − d/1000). For
                // example, d = 200 gives 240000, so inside the cutoff the factor only ranges from
                // 0.75 to 1.
                enemy.Body.ApplyForce(Vector2.Normalize(enemy.Body.Position - Body.Position) * 300000 * (1 - (enemydistance.Length() / 1000)));
            }

            for (int i = 0; i < game.Projectiles.Count; i++)
            {
                float distance = (game.Projectiles[i].Body.Position - Body.Position).Length();
                // Projectiles within 400 units are repelled unless they have no WeaponType or are
                // hooks.
                if (distance < 400 && game.Projectiles[i].WeaponType != null && !game.Projectiles[i].firetype.isHook)
                {
                    // Light projectiles (mass under 10) get a quarter of the heavier scale. At
                    // distance 100, the force is 45000 instead of 180000.
                    if (game.Projectiles[i].Body.Mass < 10)
                    {
                        game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(game.Projectiles[i].Body.Position - Body.Position) * 50000 * (1 - (distance / 1000)));
                    }
                    else
                    {
                        game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(game.Projectiles[i].Body.Position - Body.Position) * 200000 * (1 - (distance / 1000)));
                    }

                }
            }

            if (MainAnim.IsPaused)
            {
                MainAnim.Play();
            }
            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
        }


        public void RailGunFire()
        {
            // Samples start 100 units out and advance 50 per step until their distance reaches the
            // distance to focus. A static, non-bullet geometry other than the brain's own ends the
            // ray early.
            int distance = 100;
            Geom temp = null;
            do
            {
                Vector2 RayPosition = Body.Position - (distance * new Vector2((float)Math.Cos(WeaponRotation), (float)Math.Sin(WeaponRotation)));
                Geom coll = engine.Physics.Collide(RayPosition);
                game.HeavyGuardRail.Trigger(RayPosition);
                if (coll != null)
                {
                    // The brain's own geometry and bullet-category geometry are passed over
                    // without stopping the ray.
                    if (coll != Geom && (int)coll.CollisionCategories != (int)FireType.GroupTypes.Bullet)
                    {
                        if (!coll.Body.IsStatic)
                        {
                            // A body hit at the previous damaging sample is skipped, so one body
                            // is not damaged again at once; the distance is advanced before
                            // continue because continue jumps straight to the loop condition.
                            if (coll == temp)
                            {
                                distance += 50;
                                continue;
                            }
                            // A tagged body is cast to Entity and takes 30 damage at its own
                            // centre.
                            if (coll.Body.Tag != null)
                            {
                                ((Entity)coll.Body.Tag).Pain(coll.Body.Position, 30);
                            }
                            // The force acts along the brain's rotation axis, with its sign set by
                            // which side of the brain the sample lies on. It is applied at the
                            // sample point, so off-centre hits also spin the body.
                            if (RayPosition.X < Body.Position.X)
                            {
                                coll.Body.ApplyForceAtWorldPoint(-10000000 * new Vector2((float)Math.Cos(Body.Rotation), (float)Math.Sin(Body.Rotation)), RayPosition);
                            }
                            else
                            {
                                coll.Body.ApplyForceAtWorldPoint(10000000 * new Vector2((float)Math.Cos(Body.Rotation), (float)Math.Sin(Body.Rotation)), RayPosition);
                            }
                            temp = coll;

                        }
                        else
                        {
                            break;
                        }
                    }
                }
                distance += 50;
            } while (distance < (Body.Position - focus).Length() && distance < (Body.Position - focus).Length());
        }
    }
}
