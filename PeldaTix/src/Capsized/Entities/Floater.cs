/*
 * Floater is a gravity-free flying enemy that bites players and wooden barriers on contact. Once
 * it has seen its target, it steers along waypoints or straight at its focus point. Think drives
 * it each tick: it picks an enemy, fades in, turns the head toward the focus, damps velocity,
 * refreshes waypoints on a timer and applies a steering force. OnCollide decides pass-through,
 * crushing, biting and impact deaths, and Pain records the hit spot that Think bleeds from. Die
 * does its work once, guarded by dead: it counts the kill, stops the looping flight sound, and
 * spawns gibs and a survival item.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using PeldaTix.XNA;
using PeldaTix.Debug.Drawing;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace PeldaTix.Capsized.Entities
{
    class Floater : Entity
    {
        CapsizedGame game = null;

        /// <summary>
        /// Engine time before which no further bite is allowed; each bite sets it 1 second ahead.
        /// </summary>
        double NextAttack = 0;

        AnimatedTexture MainAnim;

        /// <summary>
        /// Looping flight sound. When it has to restart, a fresh cue is fetched from the sound
        /// bank, because an XNA cue cannot be played again after it stops.
        /// </summary>
        public Cue idleflying;

        /// <summary>
        /// Expiry time, 7 seconds after creation; Think enforces it only for type "2".
        /// </summary>
        public double dietime = 0;

        public float MainRotation = 0;
        /// <summary>
        /// Target head angle derived from MainRotation; HeadRotation_final eases toward it and is
        /// the angle Draw uses.
        /// </summary>
        public double HeadRotation = 0;
        public double HeadRotation_final = 0;

        LineBrush Hookline = null;

        public Floater(Engine engine, Entity enemy, Vector2 Position, String type, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            this.StartPosition = Position;
            this.type = type;
            this.startRotation = rotation;

            // Registers itself in engine.Enemies when it is constructed.
            engine.Enemies.Add(this);
            Classname = "Floater";
            DefaultTextureName = "Enemies\\floater\\main";
            this.enemy = enemy;
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            engine.Content.Load<Texture2D>("Gibs\\floater_gib1");
            engine.Content.Load<Texture2D>("Gibs\\floater_gib2");
            engine.Content.Load<Texture2D>("Gibs\\floater_gib3");

            MainAnim = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1f);
            MainAnim.Load(engine.Content, "Enemies\\floater\\main_anim", 6, 15);

            idleflying = engine.Sound.GetCue("floater_idle-loop");
            idleflying.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(idleflying);

            IgnoreGravity = true;
            enemysight = 900;
            width = 75;
            height = 75;
            mass = 50;
            health = 35;
            NoPlayerCollide = true;
            Hookable = true;
            HookableGrav = true;

            dietime = engine.TotalSeconds + 7;

            focusOffset = new Vector2(Engine.RandomBetween(-10, 25), Engine.RandomBetween(-10, 25));

            MOI_Ratio = 10;

            Waypoints = new List<Waypoint>();

            Hookline = new LineBrush(4, new Color(new Vector4(0.29f, 0.89f, 0.89f, 0.80f)));
            Hookline.Load(engine.ScreenManager.GraphicsDevice);

            // In survival games and on level 12 it starts almost transparent (alpha 2). Think
            // fades it in by 5 per tick, so it reaches full alpha after about 50 ticks.
            if (engine.gametype == GameType.SURVIVAL || game.levelnumber == 12)
            {
                Color.A = 2;
            }
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            // Draws the current animation frame with the eased head angle instead of the body
            // rotation, and with the flip chosen in Think.
            SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, (float)HeadRotation_final, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);

            // In debug mode, draws the waypoint chain from the body through each waypoint in list
            // order.
            if (engine.DebugMode)
            {
                Vector2 previous = Body.Position;

                foreach (Waypoint w in Waypoints)
                {
                    Hookline.Draw(SpriteBatch, previous, w.Body.Position);

                    previous = w.Body.Position;
                }
            }
        }

        //This is how we respond to a collidable surface. Very important.
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (TempNoCollide == geom2)
                return false;

            // Think sets each floater's category to Cat9, so floaters do not collide with one
            // another.
            if (geom2.CollisionCategories == CollisionCategory.Cat9)
                return false;

            ContactList = contactList;

            foreach (Contact c in contactList)
            {
                Contact contact = c;

                // Crush test: a dynamic, gravity-affected body heavier than 80 and faster than 600
                // that overlaps by more than 1 unit within the top sixth of the floater. With
                // height 75, that band is the 12.5 units below the top edge.
                if (!geom2.Body.IsStatic && geom2.Body.Mass > 80 && geom2.Body.LinearVelocity.Length() > 600 && !geom2.Body.IgnoreGravity)
                {
                    if (contact.Separation < -1 && contact.Position.Y < (Body.Position.Y - height / 2) + height / 6)
                    {
                        // Separation is negative on overlap, so it is negated into a positive
                        // depth; Crushed itself only looks at the crushing body's downward
                        // velocity.
                        Crushed(contact.Separation * -1, geom2.Body.Mass, geom2.Body.LinearVelocity);
                    }
                }
            }

            // A floater that has already died ignores every contact from here on.
            if (dead)
                return false;

            if (geom2.Body.Tag != null)
            {
                Entity d = (Entity)geom2.Body.Tag;

                // Bite range uses the distance to the current enemy, not to the entity touched.
                // Within 500 units, a touched Player, Wood or WoodBarrier is bitten at most once
                // per second.
                if (enemydistance.Length() < 500)
                {
                    if (d.Classname == "Player" || d.Classname == "Wood" || d.Classname == "WoodBarrier")
                    {
                        if (NextAttack < engine.TotalSeconds)
                        {
                            // Knocks the victim away with a force of 1500000 and recoils the
                            // floater twice as hard, then deals 8 damage at the first contact
                            // point.
                            geom2.Body.ApplyForce(Vector2.Normalize(geom2.Body.Position - geom1.Body.Position) * 1500000);
                            Body.ApplyForce(Vector2.Normalize(Body.Position - geom2.Body.Position) * 3000000);

                            d.Pain(contactList[0].Position, 8);
                            engine.PlayCue("BITE", engine.listener, emitter);

                            NextAttack = engine.TotalSeconds + 1;
                        }
                    }
                }
            }

            // Players are passed through and other tagged entities collide. The two Die checks
            // below are reached only for untagged bodies: the floater dies on hitting one at over
            // 1200 speed, or when that body moves faster than 900 with mass over 50.
            if (geom2.Body.Tag != null)
            {
                Entity d = (Entity)geom2.Body.Tag;

                if (d.Classname == "Player")
                {
                    return false;
                }
                else return true;
            }
            else if (geom2.Body.Tag == null && Body.LinearVelocity.Length() > 1200)
                Die();

            if (geom2.Body.LinearVelocity.Length() > 900 && geom2.Body.Mass > 50)
                Die();

            return true;
        }

        public override void Pain(Vector2 Location, float amount)
        {
            // Taking damage widens sight to 1500 units.
            enemysight = 1500;

            this.health -= amount;

            game.GreenBlood.Trigger(Location);
            LastPainLocation = Location;
            // The hit point relative to the centre is clamped to a third of width and height (±25
            // units on a 75-unit floater), and Think bleeds from that spot.
            LastPainLocationBody = Location - Body.Position;

            if (LastPainLocationBody.X > (width / 3))
            {
                LastPainLocationBody.X = (width / 3);
            }
            else if (LastPainLocationBody.X < -(width / 3))
            {
                LastPainLocationBody.X = -(width / 3);
            }

            if (LastPainLocationBody.Y > (height / 3))
            {
                LastPainLocationBody.Y = (height / 3);
            }
            else if (LastPainLocationBody.Y < -(height / 3))
            {
                LastPainLocationBody.Y = -(height / 3);
            }

            // Pain sounds play at most every 3 seconds: 30% pain1, 30% pain2, 40% pain3. The same
            // 3-second window also limits bleeding in Think.
            if (NextPainNoise < engine.TotalSeconds)
            {
                Random random = new Random();

                double chance = random.NextDouble();

                if (chance < 0.30)
                {
                    engine.PlayCue("floater_pain1", engine.listener, emitter);
                }
                else if (chance < 0.60)
                {
                    engine.PlayCue("floater_pain2", engine.listener, emitter);
                }
                else if (chance < 1.0)
                {
                    engine.PlayCue("floater_pain3", engine.listener, emitter);
                }

                NextPainNoise = engine.TotalSeconds + 3;
            }
            // In survival, damage dealt by player 1 is added to that player's score, truncated to
            // an int, so 8.7 damage adds 8.
            if (engine.gametype == GameType.SURVIVAL)
                if (LastAttacker == game.Player1Ent)
                {
                    game.Player1Ent.Score += (int)amount;
                }
        }

        public override void Crushed(float amount, float mass, Vector2 Velocity)
        {
            // Dies only when the crushing body moves downward, faster than 10 on Y.
            if (Velocity.Y > 10)
                Die();
        }

        public override void Die()
        {
            if (dead == false)
            {
                // Counts the kill and queues removal; the dead guard keeps this to once.
                game.currentKills++;
                engine.EntitiesToRemove.Add(this);

                Random random = new Random();

                double chance = random.NextDouble();

                if (chance < 0.30)
                {
                    engine.PlayCue("floater_die1", engine.listener, emitter);
                }
                else if (chance < 0.60)
                {
                    engine.PlayCue("floater_die2", engine.listener, emitter);
                }
                else if (chance < 1.0)
                {
                    engine.PlayCue("floater_die3", engine.listener, emitter);
                }

                if (idleflying.IsPlaying)
                    idleflying.Stop(AudioStopOptions.Immediate);

                game.BunchOGibs(this);
                game.SurvivalItemSmall(Body.Position);

                dead = true;
            }
        }

        public override void Think()
        {
            // Both players are offered to findenemy each tick, and enemydistance then tracks
            // whichever enemy is set.
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);

            if (enemy != null)
            {
                enemydistance = enemy.Body.Position - Body.Position;
            }

            this.Geom.CollisionCategories = CollisionCategory.Cat9;

            if (Color.A < 250)
                Color.A += 5;
            else Color.A = 255;

            // Angle of the vector from the focus point to the floater; adding π/2 gives
            // MainRotation.
            focus_angle = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);

            MainRotation = focus_angle + MathHelper.PiOver2;

            // The head target updates only while MainRotation lies strictly between −π/2 and π/2,
            // divided by 1.3; outside that range the last target is kept.
            if (MainRotation > -(Math.PI / 2) && MainRotation < (Math.PI / 2))
            {
                HeadRotation = MainRotation / 1.3;
            }

            // Eases by 0.025 rad per tick toward the target, so it can hover within 0.025 of it
            // rather than settling exactly.
            if (HeadRotation_final < HeadRotation)
            {
                HeadRotation_final += 0.025f;
            }
            else if (HeadRotation_final > HeadRotation)
            {
                HeadRotation_final -= 0.025f;
            }

            // Bleeds from the clamped hit spot while the 3-second pain-sound window is open.
            if (LastPainLocationBody != Vector2.Zero)
            {
                if (NextPainNoise > engine.TotalSeconds)
                {
                    if (nextbloodparticle < engine.TotalSeconds)
                        game.GreenBlood_bleed.Trigger(this.Body.Position + LastPainLocationBody);

                    nextbloodparticle += 0.05f;
                }
            }

            idleflying.Apply3D(engine.listener, emitter);

            // Dying ends the tick early, skipping animation and steering.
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

            if (type == "2")
                if (dietime < engine.TotalSeconds)
                {
                    Die();
                }

            // Damping multiplies speed by 0.975 every tick, roughly halving it in 28 ticks.
            Body.LinearVelocity = Body.LinearVelocity * 0.975f;

            if (enemy != null && !enemy.dead)
            {
                // Waypoints are recomputed every 0.5 seconds until the enemy has been seen, then
                // every 3 seconds.
                if (NextAICheck < engine.TotalSeconds)
                {
                    FindWaypoints();

                    if (!seenEnemy)
                        NextAICheck = engine.TotalSeconds + 0.5;
                    else
                        NextAICheck = engine.TotalSeconds + 3;
                }

                if (SeesEnemy)
                    seenEnemy = true;

                // seenEnemy latches once SeesEnemy is true and is never cleared in this class;
                // until then the floater does not steer.
                if (!seenEnemy)
                    return;

                if (focusdistance.X < 0)
                    effects = SpriteEffects.None;
                else
                    effects = SpriteEffects.FlipHorizontally;

                // Within 400 units of the focus, the flight loop is restarted with a new cue if it
                // has stopped.
                if (focusdistance.Length() < 400)
                {
                    if (idleflying.IsPlaying == false)
                    {
                        idleflying = engine.Sound.GetCue(idleflying.Name);
                        idleflying.Apply3D(engine.listener, emitter);
                        idleflying.Play();
                    }
                }

                if (CurrentWaypoint != null)
                {
                    // A waypoint within 100 units counts as reached and is dropped. The first
                    // remaining waypoint becomes next only if more than one is left; otherwise the
                    // floater heads for the focus.
                    if (Vector2.Distance(CurrentWaypoint.Body.Position, Body.Position) < 100f)
                    {
                        Waypoints.Remove(CurrentWaypoint);

                        if (Waypoints.Count > 1)
                            CurrentWaypoint = Waypoints[0];
                        else
                            CurrentWaypoint = null;
                    }

                    if (CurrentWaypoint == null)
                    {
                        Body.ApplyForce(50000 * Vector2.Normalize(focus - Body.Position));
                        return;
                    }

                    // Steering is a constant force of 50000 toward the current target.
                    Body.ApplyForce(50000 * Vector2.Normalize(CurrentWaypoint.Body.Position - Body.Position));
                }
                else
                {
                    Body.ApplyForce(50000 * Vector2.Normalize(focus - Body.Position));
                }
            }
            else
            {
                // Without a live enemy, SeesEnemy resets and the flight loop stops, but seenEnemy
                // keeps its value.
                SeesEnemy = false;

                if (idleflying.IsPlaying)
                    idleflying.Stop(AudioStopOptions.Immediate);
            }
        }
    }
}
