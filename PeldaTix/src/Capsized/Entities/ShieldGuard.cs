/*
 * Drives a shield-carrying tribal enemy that counts toward the game's tribal tally from
 * construction to death. Pain decides whether a hit lands on the shield or the body. Think turns
 * shieldtime, shieldhealth and shield into behaviour each frame. A hit while unshielded sets
 * shieldtime two seconds ahead, and Think keeps the shield up while that time is in the future.
 * Think also walks toward a chosen staypoint or the enemy, and fires only while the shield is down
 * and the enemy is seen.
 */
using System;
using System.Collections.Generic; using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
namespace PeldaTix.Capsized.Entities
{
    public class ShieldGuard : Character
    {
        /// <summary>
        /// Staypoint the guard is walking to, or null to close in on the enemy directly.
        /// </summary>
        Staypoint UsedStaypoint;
        float waydistance;
        /// <summary>
        /// Offsets from a staypoint to the guard, rotated into the guard's body frame. Current is
        /// scratch during the search; Used belongs to UsedStaypoint.
        /// </summary>
        Vector2 CurrentRelativeStaypoint;
        Vector2 UsedRelativeStaypoint;
        Texture2D HeadPain;
        Texture2D HeadOriginal;
        /// <summary>
        /// Game time before which another shield-hit sound is not played.
        /// </summary>
        public double NextShieldNoise;
        /// <summary>
        /// Set once the broken-shield debris has been thrown, so it is thrown only once.
        /// </summary>
        public bool shield_broke;
        public ShieldGuard(Engine engine, Vector2 Position, float rotation)
        {
            Classname = "ShieldGuard";
            runFrames = 8;
            StartPosition = Position;
            startRotation = rotation;
            // Initialize runs first. The lines after it use game and Head, which this constructor
            // never assigns itself.
            Initialize(engine, Position);
            engine.Enemies.Add(this);
            game.Tribals.Add(this);
            // Each guard raises the tribals needed; Die raises tribalsGot to match.
            game.tribalsNeeded++;
            HeadPain = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\head_pain");
            // Keeps the normal head so Think can switch back from HeadPain.
            HeadOriginal = Head;
            width = 114;
            height = 190;
            mass = 80;
            health = 100;
            shieldhealth = 75;
            enemysight = 1000;
            shotoffset = 5;
            projoffset = 25;
            MovementSpeed = 100000;
            TorsoRotationConstant = 2f;
            HeadRotationConstant = 1.25f;
            WeaponRotationConstant = 1.25f;
            LegShiftConstant = 10;
            headInfrontOfTorso = true;

            Hookable = true;

            this.Weapons = new Weapon[10];
            this.Weapons[0] = new PeldaTix.Capsized.Weapons.W_ShieldGuard(engine.Content.Load<Texture2D>("Characters\\shieldguard\\arm"),
                engine.Content.Load<Texture2D>("Projectiles\\gasbomb"));
            CurrentWeaponIndex = 0;
            CurrentWeapon = Weapons[CurrentWeaponIndex];

            // Loading the gib textures now, with the results discarded, fills the content
            // manager's cache before the gibs are needed at death.
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib1");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib2");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib3");
        }
        public override void Die()
        {
            // Without this check a second call would count the kill, score and gibs twice.
            if (dead)
            {
                return;
            }
            // Removal is deferred through EntitiesToRemove, so the body still exists for the
            // survival item and gibs spawned below.
            engine.EntitiesToRemove.Add(this);
            game.Tribals.Remove(this);
            game.tribalsGot++;
            engine.PlayCue("gib", engine.listener, emitter);
            TribalDie();
            game.SurvivalItem(Body.Position);
            game.currentKills += 1;
            dead = true;
            game.BunchOGibs(this);
        }
        public override void Pain(Vector2 Location, float amount)
        {
            // Any hit widens sight from 1000 to 1500, so a guard shot from afar can still find the
            // shooter.
            enemysight = 1500;
            if (shield)
            {
                // Only hits within 50 units above or below the body centre, on the side the guard
                // faces, are blocked. E.g. facing right at x=500, a hit at x=520 is blocked, but
                // one at x=480 goes to health.
                if (Location.Y < Body.Position.Y + 50 && Location.Y > Body.Position.Y - 50 && ((!facingright && Location.X < Body.Position.X) || (facingright && Location.X > Body.Position.X)))
                {
                    shieldhealth -= amount;
                    // Zeroing amount means a blocked hit costs no health and earns no survival
                    // score below.
                    amount = 0;
                    // Shield-hit sounds play at most once per second, picking one of two cues at
                    // even odds.
                    if (NextShieldNoise < engine.TotalSeconds)
                    {
                        Random rand = new Random();
                        double next = rand.NextDouble();
                        if (next < .5)
                        {
                            engine.PlayCue("shield_hit", engine.listener, emitter);
                        }
                        else
                        {
                            engine.PlayCue("shield_hit2", engine.listener, emitter);
                        }
                        NextShieldNoise = engine.TotalSeconds + 1;
                    }
                }
            }
            else
            {
                // A hit while the shield is down raises it for the next two seconds, through
                // Think's shieldtime check.
                shieldtime = engine.TotalSeconds + 2;
            }

            health -= amount;
            // A hit from behind while shielded still costs health but shows no blood.
            if (!shield)
            {
                game.GreenBlood.Trigger(Location);
            }

            LastPainLocation = Location;
            LastPainLocationBody = LastPainLocation - Body.Position;
            // Once health is below zero, the pain animation, voice and score are skipped. Die is
            // not called here.
            if (health < 0)
            {
                return;
            }
            if (PainAnimTime < engine.TotalSeconds)
            {
                PainAnimTime = engine.TotalSeconds + .5;
            }

            if (NextPainNoise < engine.TotalSeconds)
            {
                TribalPain();
                NextPainNoise = engine.TotalSeconds + 3;
            }

            // In survival, player one earns the damage that reached health: a 30-point body hit
            // gives 30, a blocked one 0.
            if (engine.gametype == GameType.SURVIVAL)
            {
                if (LastAttacker == game.Player1Ent)
                {
                    game.Player1Ent.Score += (int)amount;
                }
            }
        }
        public override void Crushed(float amount, float mass, Vector2 Velocity)
        {
            // A downward push (Y velocity over 10) from amount over 10 or mass over 120 kills
            // outright. E.g. mass 100 with amount 5 only does the 25-point Pain below.
            if (amount > 10 || mass > 120)
            {
                if (Velocity.Y > 10)
                {
                    Die();
                    return;
                }
            }
            // With height 190 this point is 95 units above the centre, outside the ±50 shield
            // band, so the shield never blocks crush damage.
            Pain(Body.Position - new Vector2(0, height/2), 25);
        }
        /// <summary>
        /// Empty override: landings do nothing, and the base Landing is not called.
        /// </summary>
        public override void Landing(float Amount)
        {

        }
        public override void Think()
        {
            base.Think();
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
            {
                enemydistance = enemy.Body.Position - Body.Position;
            }

            // Below 75 health the pain head is shown; otherwise the saved original returns.
            if (health < 75)
            {
                Head = HeadPain;
            }
            else
            {
                Head = HeadOriginal;
            }
            if (enemy != null)
            {
                if (NextTalk < engine.TotalSeconds)
                {
                    TribalTalk();
                    NextTalk = engine.TotalSeconds + 3;
                }
                // shield follows shieldtime each frame, dropping two seconds after the last
                // unshielded hit.
                if (shieldtime > engine.TotalSeconds)
                {
                    shield = true;
                }
                else
                {
                    shield = false;
                }
                // A spent shield stays down from then on. The two halves are thrown once, away
                // from the weapon direction, the first with an extra upward push.
                if (shieldhealth <= 0)
                {
                    if (!shield_broke)
                    {
                        game.WoodBreak.Trigger(Body.Position);
                        Entity debris = new Debris(engine, "Misc\\shield_part1", this.projPosition + new Vector2(0, 40), 1, 35, false, 0);
                        Entity debris2 = new Debris(engine, "Misc\\shield_part2", this.projPosition + new Vector2(0, -10), 1, 35, false, 0);
                        debris.width = 50;
                        debris.height = 50;
                        debris2.width = 50;
                        debris2.height = 50;
                        debris.health = 100;
                        debris2.health = 100;
                        engine.AddEntity(debris);
                        engine.AddEntity(debris2);
                        debris.Body.ApplyForce(new Vector2((float)Math.Cos(WeaponRotation) * -1000000, (float)Math.Sin(WeaponRotation) * -1000000) + new Vector2(0, -2000000));
                        debris2.Body.ApplyForce(new Vector2((float)Math.Cos(WeaponRotation) * -1000000, (float)Math.Sin(WeaponRotation) * -1000000));
                        shield_broke = true;
                    }
                    shield = false;
                }
                if (UsedStaypoint != null)
                {
                    // The staypoint is dropped once the enemy is nearer to the guard than the
                    // staypoint is.
                    UsedRelativeStaypoint = CurrentRelativeStaypoint = Vector2.Transform(this.Body.Position - UsedStaypoint.Body.Position, Matrix.CreateRotationZ(-this.Body.Rotation));
                    if (enemydistance.Length() < Vector2.Distance(Body.Position, UsedStaypoint.Body.Position))
                    {
                        UsedStaypoint = null;
                    }
                }
                // Candidates must be within 800 units, no nearer the enemy than to the guard, and
                // within 200 units across the body frame. The one nearest the enemy wins.
                foreach (Staypoint staypoint in game.Staypoints)
                {
                    if (staypoint != UsedStaypoint)
                    {
                        waydistance = Vector2.Distance(Body.Position, staypoint.Body.Position);
                        if (waydistance > 800)
                        {
                            continue;
                        }
                        if (Vector2.Distance(staypoint.Body.Position, enemy.Body.Position) < waydistance)
                        {
                            continue;
                        }
                        CurrentRelativeStaypoint = Vector2.Transform(this.Body.Position - staypoint.Body.Position, Matrix.CreateRotationZ(-this.Body.Rotation));
                        if (Math.Abs(CurrentRelativeStaypoint.Y) > 200)
                        {
                            continue;
                        }
                        // A newly picked staypoint only gets its UsedRelativeStaypoint on the next
                        // frame; movement below uses the value from the top of this one.
                        if (UsedStaypoint == null || Vector2.Distance(staypoint.Body.Position, enemy.Body.Position) < Vector2.Distance(UsedStaypoint.Body.Position, enemy.Body.Position))
                        {
                            UsedStaypoint = staypoint;
                        }
                    }
                }
                if (UsedStaypoint != null)
                {
                    // A negative offset means the target lies along positive body X, so force goes
                    // that way. There is a ±5 dead zone and a 300 speed cap.
                    if (UsedRelativeStaypoint.X < -5)
                    {
                        if (RelativeLinearVelocity.X < 300)
                        {
                            Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * MovementSpeed, (float)Math.Sin(Body.Rotation) * MovementSpeed));
                        }
                    }
                    else if (UsedRelativeStaypoint.X > 5)
                    {
                        if (RelativeLinearVelocity.X > -300)
                        {
                            Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * -MovementSpeed, (float)Math.Sin(Body.Rotation) * -MovementSpeed));
                        }
                    }
                }
                else
                {
                    // Without a staypoint the guard advances only while the enemy is over 300
                    // units away, steering by RelativeFocus the same way.
                    if (this.enemydistance.Length() > 300)
                    {
                        if (RelativeFocus.X < -5)
                        {
                            if (RelativeLinearVelocity.X < 300)
                            {
                                Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * MovementSpeed, (float)Math.Sin(Body.Rotation) * MovementSpeed));
                            }
                        }
                        else if (RelativeFocus.X > 5)
                        {
                            if (RelativeLinearVelocity.X > -300)
                            {
                                Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * -MovementSpeed, (float)Math.Sin(Body.Rotation) * -MovementSpeed));
                            }
                        }
                    }
                }
                // Beyond 100 units the raycast must see the enemy, or the frame ends without
                // firing.
                if (enemydistance.Length() > 100)
                {
                    RayCast();
                    if (!SeesEnemy) { return; }
                }

                if (!shield && !Body.IsStatic)
                {
                    firingPrimary = true;
                }

            }
            else
            {
                // With no enemy the shield drops and the guard faces where it was last hit.
                shield = false;
                focus = LastPainLocation;
            }
        }
    }
}
