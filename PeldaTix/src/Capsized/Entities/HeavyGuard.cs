/*
 * A heavy enemy that joins the engine's enemy list and the game's guard and tribal lists when
 * built, fights the nearest player with a ranged weapon and a close-range shove, and drops two
 * health pickups when it dies. Outside survival mode, Pain adds up damage, and once the total
 * passes 300 it picks a telepoint. Think then runs the teleport over several ticks: it vanishes,
 * moves, and fades back in. While a teleport is pending, Think skips all targeting, movement and
 * firing. On main-game level 7, Die counts each kill toward finishing the level.
 */
using System;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using PeldaTix.Capsized.Weapons;

namespace PeldaTix.Capsized.Entities
{
    public class HeavyGuard : Character
    {
        // Animation...
        public double MeleeAnimTime, NextMeeleeTime;

        /// <summary>
        /// Think swaps Head between these two textures. It uses HeadPain below 75 health and
        /// HeadOriginal otherwise.
        /// </summary>
        public Texture2D HeadPain;
        public Texture2D HeadOriginal;

        public Texture2D ShouldersPain;
        public Texture2D ShouldersOriginal;

        /// <summary>
        /// Damage taken since the last teleport was triggered. It only grows outside survival mode,
        /// while no teleport is pending and an enemy is set. It resets to 0 when a teleport starts.
        /// </summary>
        public float PainTeleport;
        /// <summary>
        /// A non-null NextTeleport means a teleport is in progress. LastTeleport is left out of the
        /// next search, so the guard never picks the point it just arrived at unless the fallback
        /// picks it.
        /// </summary>
        Telepoint NextTeleport, LastTeleport;
        /// <summary>
        /// False while the guard is vanishing and moving; true while it fades back in at the new
        /// point.
        /// </summary>
        bool teleported = false;

        /// <summary>
        /// Initialize runs before the list registrations and the texture captures below, which read
        /// game and Head.
        /// </summary>
        public HeavyGuard(Engine engine, Vector2 Position, string type, float rotation)
        {
            StartPosition = Position;
            startRotation = rotation;
            this.type = type;
            Classname = "HeavyGuard";

            runFrames = 8;

            Initialize(engine, Position);

            // Add this to the gamecode testlevel entity list...
            engine.Enemies.Add(this);
            game.HeavyGuards.Add(this);
            game.Tribals.Add(this);
            // Counts this guard toward the tribal total. Die adds the matching tribalsGot.
            game.tribalsNeeded++;

            // Add a sound effect for his plasma charge...
            weaponcue = engine.Sound.GetCue("Guardian Plasma Charge");
            weaponcue.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(weaponcue);

            width = 220f;
            height = 275f;
            mass = 175f;
            // Survival mode gets 500 health; every other mode gets 1200.
            if (engine.gametype == GameType.SURVIVAL)
                health = 500f;
            else
                health = 1200f;
            enemysight = 1500f;
            projoffset = 140f;

            // Used as the force magnitude Think applies each tick to walk toward the focus.
            MovementSpeed = 800000f;
            TorsoRotationConstant = 4.8f;
            HeadRotationConstant = 1.85f;
            WeaponRotationConstant = 1.35f;
            LegShiftConstant = 30f;

            headInfrontOfTorso = true;
            legsInfrontOfTorso = true;

            shoulders = true;

            Hookable = true;

            // Ten slots, but only slot 0 is filled, so CurrentWeapon is always the guard weapon.
            Weapons = new Weapon[10];
            Weapons[0] = new W_HeavyGuard(
                engine.Content.Load<Texture2D>("Characters\\HeavyGuard\\arm"),
                engine.Content.Load<Texture2D>("Projectiles\\railgun")
                );

            CurrentWeaponIndex = 0;
            CurrentWeapon = Weapons[CurrentWeaponIndex];

            Torso_Shoulders = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\shoulders");
            Totem = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\totem");

            HeadPain = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\head_pain");
            // Keeps whatever Head holds after Initialize, so Think can restore it when health
            // rises back to 75 or more.
            HeadOriginal = Head;

            ShouldersPain = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\shoulders_pain");
            ShouldersOriginal = Torso_Shoulders;


            // The results are thrown away, but the content manager keeps the loaded gib textures
            // cached for later loads.
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib1");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib2");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib3");

        }

        public override void Die()
        {
            // dead is only set near the end, so this check stops a second call from counting the
            // kill twice or dropping more pickups.
            if (dead)
                return;

            // Each pickup lands at a random offset of up to 60 units on each axis from the body.
            engine.AddEntity(new Health(engine, Body.Position + new Vector2(Engine.RandomBetween(-60f, 60f), Engine.RandomBetween(-60f, 60f)), "2"));
            engine.AddEntity(new Health(engine, Body.Position + new Vector2(Engine.RandomBetween(-60f, 60f), Engine.RandomBetween(-60f, 60f)), "2"));

            engine.EntitiesToRemove.Add(this);
            game.HeavyGuards.Remove(this);
            game.Tribals.Remove(this);
            game.tribalsGot++;
            game.heavyguardsGot++;

            var rng = new Random();
            double randomValue = rng.NextDouble();

            // The four death cues each get an equal 25% band of the random value.
            if (randomValue < 0.25)
                engine.PlayCue("Heavy Guard Die 1", engine.listener, this.emitter);
            else if (randomValue < 0.5)
                engine.PlayCue("Heavy Guard Die 2", engine.listener, this.emitter);
            else if (randomValue < 0.75)
                engine.PlayCue("Heavy Guard Die 3", engine.listener, this.emitter);
            else
                engine.PlayCue("Heavy Guard Die 4", engine.listener, this.emitter);

            // Only level 7 of the main game counts guardian kills. Reaching heavyguardsNeeded
            // completes the level.
            if (engine.gametype == GameType.MAIN)
                if (game.levelnumber == 7)
                {
                    game.Player1Ent.Hud.ConsoleNotify(game.heavyguardsGot.ToString() + " " + Properties.Resources.OutOf + " " + game.heavyguardsNeeded.ToString() + " " + Properties.Resources.GuardiansDestroyed);
                    if (game.heavyguardsGot == game.heavyguardsNeeded)
                        game.CompletedLevel();
                }

        

            // Stops the charge sound so it does not keep playing after the body is removed.
            if (weaponcue != null && weaponcue.IsPlaying)
                weaponcue.Stop(AudioStopOptions.Immediate);

            game.currentKills++;

            dead = true;
            game.BunchOGibs(this);

            game.SurvivalItemLarge(Body.Position);
        }

        /// <summary>
        /// Health is lowered, and blood and the hit location are recorded, even for the hit that
        /// kills.
        /// </summary>
        public override void Pain(Vector2 Location, float amount)
        {
            LastPainLocation = Location;
            health -= amount;
            game.GreenBlood.Trigger(LastPainLocation);

            LastPainLocationBody = LastPainLocation - Body.Position;

            // A hit that leaves health below zero returns here, with no teleport, pain noise or
            // survival score.
            if (health < 0)
                return;

            if (PainAnimTime < engine.TotalSeconds)
                PainAnimTime = engine.TotalSeconds + 0.5;

            if (engine.gametype != GameType.SURVIVAL)
                if (NextTeleport == null && enemy != null)
                {
                    PainTeleport += amount;

                    // Example: with 250 stored, a hit of 60 makes 310 and starts a teleport. The
                    // search skips telepoints within 600 units of the guard and keeps the one
                    // nearest the enemy.
                    if (PainTeleport > 300.0f)
                    {
                        float distance = Single.PositiveInfinity, distance2;
                        NextTeleport = null;

                        foreach (Telepoint telepoint in game.Telepoints)
                            if (telepoint != LastTeleport)
                            {
                                if (Vector2.Distance(Body.Position, telepoint.Body.Position) <= 600f)
                                    continue;

                                distance2 = Vector2.Distance(enemy.Body.Position, telepoint.Body.Position);

                                if (distance2 < distance)
                                {
                                    NextTeleport = telepoint;
                                    distance = distance2;
                                }
                            }

                        // If every telepoint is too close or was the last one used, it falls back
                        // to the first in the list.
                        if (NextTeleport == null)
                            NextTeleport = game.Telepoints[0];

                        game.Heavyguard_teleport_out.Trigger(Body.Position);
                        engine.PlayCue("Teleport_02", engine.listener, this.emitter);
                        // Only the effect and sound start here. Think does the actual move,
                        // because it checks NextTeleport on the next tick.
                        PainTeleport = 0f;
                    }
                }
            
            // Throttled to one pain sound every 3 seconds. The bands are 20, 20, 20, 15, 10 and 15
            // percent. NextDouble is below 1, so the last band always catches the rest.
            if (NextPainNoise < engine.TotalSeconds)
            {
                var rng = new Random();
                double randomValue = rng.NextDouble();

                if (randomValue < 0.2)
                    engine.PlayCue("Priest pain 1", engine.listener, this.emitter);
                else if (randomValue < 0.4)
                    engine.PlayCue("Priest pain 2", engine.listener, this.emitter);
                else if (randomValue < 0.6)
                    engine.PlayCue("Priest pain 3", engine.listener, this.emitter);
                else if (randomValue < 0.75)
                    engine.PlayCue("Priest pain 4", engine.listener, this.emitter);
                else if (randomValue < 0.85)
                    engine.PlayCue("Priest pain 5", engine.listener, this.emitter);
                else if (randomValue < 1.0)
                    engine.PlayCue("Priest pain 6", engine.listener, this.emitter);

                NextPainNoise = engine.TotalSeconds + 3.0;
            }

            // In survival, player 1 scores the whole-number part of each damaging hit.
            if (engine.gametype == GameType.SURVIVAL)
                if (LastAttacker == game.Player1Ent)
                    game.Player1Ent.Score += (int)amount;
        }

        /// <summary>
        /// Crush mass and velocity are ignored; the amount is applied as plain pain at the body
        /// center.
        /// </summary>
        public override void Crushed(float amount, float mass, Vector2 Velocity)
        {
            Pain(Body.Position, amount);
        }

        /// <summary>
        /// Empty, so landing does no damage.
        /// </summary>
        public override void Landing(float Amount)
        {
        }

        // called once per logic cycle
        public override void Think()
        {
            base.Think();

            // Cleared every tick and set again only at the end of the enemy branch, so the guard
            // stops firing once it loses its target.
            firingPrimary = false;

            if (health < 75f)
            {
                Head = HeadPain;
                Torso_Shoulders = ShouldersPain;
            }
            else
            {
                Head = HeadOriginal;
                Torso_Shoulders = ShouldersOriginal;
            }

            if (NextTeleport != null)
            { 
                // The body is held static for the whole teleport, so physics cannot move it in the
                // meantime.
                Body.IsStatic = true;

                if (teleported)
                {
                    // Fade-in adds 4 alpha per tick. Starting at 0 that gives 4, 8, up to 252, and
                    // the next tick snaps to 255 and clears the teleport state.
                    if (Color.A < 250)
                        Color.A += 4;
                    else
                    {
                        Color.A = 255;
                        LastTeleport = NextTeleport;
                        NextTeleport = null;
                        Body.IsStatic = false;
                        teleported = false;
                    }
                }
                else
                {
                    // First vanish tick: alpha drops straight to 0 and collisions are narrowed to
                    // the single category bit 1 << 29. On the next tick alpha is 0, so the move
                    // branch runs.
                    if (Color.A > 5)
                    {
                        Color.A = 0;
                        Geom.CollisionCategories = (FarseerGames.FarseerPhysics.CollisionCategory)(1 << 29);
                    }
                    else
                    {
                        // Int32.MaxValue sets category bits 0 to 30, which restores collisions
                        // before the body is placed at the telepoint.
                        Geom.CollisionCategories = (FarseerGames.FarseerPhysics.CollisionCategory)Int32.MaxValue;
                        Body.Position = NextTeleport.Body.Position;
                        game.Heavyguard_teleport.Trigger(Body.Position);
                        teleported = true;
                    }
                }
            }
            else
            {
                // Both players are passed to findenemy. enemy may stay null if neither qualifies.
                findenemy(game.Player1Ent);
                findenemy(game.Player2Ent);

                if (enemy != null)
                    enemydistance = enemy.Body.Position - Body.Position;

                // The melee tilt decays with the time left. Right after a swing it is 0.7 * 1.25 =
                // 0.875, falling to 0. It is mirrored when facing right.
                if (MeleeAnimTime > engine.TotalSeconds)
                {
                    rotationoffset = (float)(MeleeAnimTime - engine.TotalSeconds) * 1.25f;
                    if (facingright) rotationoffset *= -1;
                }
                else
                    rotationoffset = 0f;

                // if he can see the player...
                if (enemy != null)
                {

                    // On first sighting it plays a vocal and holds off firing for 5 seconds and
                    // jumping for 7.
                    if (newenemy)
                    {
                        var rng = new Random();
                        double randomValue = rng.NextDouble();

                        if (randomValue < 0.35)
                            engine.PlayCue("Melee Vocal 1", engine.listener, this.emitter);
                        else if (randomValue < 0.65)
                            engine.PlayCue("Melee Vocal 2", engine.listener, this.emitter);
                        else
                            engine.PlayCue("Melee Vocal 3", engine.listener, this.emitter);


                        NextFire = engine.TotalSeconds + 5.0;
                        NextJump = engine.TotalSeconds + 7.0;
                    }

                    // While on the ground, it leaps toward the focus every 2.6 seconds.
                    if (onground && NextJump < engine.TotalSeconds)
                    {
                        Body.ApplyForce(9000000.0f * Vector2.Normalize(focus - Body.Position));

                        NextJump = engine.TotalSeconds + 2.6f;
                    }

                    // There is a 50-unit dead zone on the focus's X in the body's frame, and a 300
                    // speed cap. The force points along the body's rotated X axis, so walking
                    // follows tilted gravity.
                    if (RelativeFocus.X < -50.0f && RelativeLinearVelocity.X < 300.0f)
                        Body.ApplyForce(new Vector2(
                            (float)Math.Cos(Body.Rotation) * MovementSpeed,
                            (float)Math.Sin(Body.Rotation) * MovementSpeed));
                    else
                        if (RelativeFocus.X > 50.0f && RelativeLinearVelocity.X > -300.0f)
                            Body.ApplyForce(new Vector2(
                                (float)Math.Cos(Body.Rotation) * -MovementSpeed,
                                (float)Math.Sin(Body.Rotation) * -MovementSpeed));

                    // Melee happens at most every 3 seconds and only within 200 units. The swing
                    // animation lasts 0.7 seconds.
                    if (NextMeeleeTime < engine.TotalSeconds)
                        if (enemydistance.Length() < 200f)
                        {
                            MeleeAnimTime = engine.TotalSeconds + 0.7;
                            NextMeeleeTime = engine.TotalSeconds + 3;

                            // The direction is scaled per axis, then Y is forced negative.
                            // Example: direction (0.6, 0.8) gives (4.5e6, 1.4e7), and then Y
                            // becomes -1.4e7.
                            Vector2 impulse = Vector2.Normalize(enemy.Body.Position - Body.Position) * new Vector2(7500000.0f, 17500000f);
                            impulse.Y = -1f * Math.Abs(impulse.Y);
                            enemy.Body.ApplyForce(impulse);

                            // Melee damage goes to the enemy that is struck.
                            enemy.Pain(Body.Position, 8f);

                            var rng = new Random();
                            double randomValue = rng.NextDouble();

                            // The melee shouts use bands of 20, 10, 10, 20, 20 and 20 percent.
                            if (randomValue < 0.2)
                                engine.PlayCue("Melee Ha 1", engine.listener, this.emitter);
                            else if (randomValue < 0.3)
                                engine.PlayCue("Melee Ha 2", engine.listener, this.emitter);
                            else if (randomValue < 0.4)
                                engine.PlayCue("Melee Ha 3", engine.listener, this.emitter);
                            else if (randomValue < 0.6)
                                engine.PlayCue("Melee Ha 4", engine.listener, this.emitter);
                            else if (randomValue < 0.8)
                                engine.PlayCue("Melee Ha 6", engine.listener, this.emitter);
                            else
                                engine.PlayCue("Melee Ha 7", engine.listener, this.emitter);
                        }

                    // Beyond 100 units, firing needs a raycast sighting. The early return leaves
                    // firingPrimary false. Within 100 units it fires without a check.
                    if (enemydistance.Length() > 100.0f)
                    {
                        RayCast();

                        if (SeesEnemy == false)
                            return;
                    }

                    // No firing while the body is static.
                    if (Body.IsStatic == false)
                        firingPrimary = true;

                }
                else
                {
                    // With no target, it turns toward where it was last hit.
                    focus = LastPainLocation;
                }
            }
            return;
        }
    }
}
