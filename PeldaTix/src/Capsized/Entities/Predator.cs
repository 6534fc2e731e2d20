/*
 * Defines a flying enemy that, on construction, registers itself with the engine's enemy list and
 * the game's tribal tally, carries one weapon and preloads its textures. Pain and Crushed turn
 * hits into damage, effects and score, and Die unregisters it, updates the counters and spawns
 * gibs. Think runs after the base update: it looks for either player, swaps the head texture by
 * health, thrusts the body toward its focus and sets firingPrimary when in range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PeldaTix.Capsized.Weapons;

namespace PeldaTix.Capsized.Entities
{
    public class Predator : Character
    {
        /// <summary>
        /// Think swaps Head between these two textures. HeadOriginal holds whatever Head is once
        /// Initialize has run.
        /// </summary>
        Texture2D HeadPain = null;
        Texture2D HeadOriginal = null;


        public Predator(Engine engine, Vector2 Position, float rotation)
        {
            Classname = "Predator";
            runFrames = 8;

            StartPosition = Position;
            startRotation = rotation;
            Initialize(engine, Position);
            engine.Enemies.Add(this);
            game.Tribals.Add(this);
            // Each Predator adds one to tribalsNeeded, and Die adds one to tribalsGot, so the two
            // counters stay paired.
            game.tribalsNeeded++;
            HeadPain = engine.Content.Load<Texture2D>(@"Characters\" + Classname + @"\head_pain");
            HeadOriginal = Head;
            width = 114;
            height = 190;
            mass = 60f;
            health = 90f;
            enemysight = 1000f;
            shotoffset = 5f;
            projoffset = 25f;
            MovementSpeed = 100000f;
            TorsoRotationConstant = 2f;
            HeadRotationConstant = 1.25f;
            WeaponRotationConstant = 1.25f;
            LegShiftConstant = 10f;
            focusOffset = new Vector2(0f, -75f);
            headInfrontOfTorso = true;

            Hookable = true;

            // Ten slots exist, but only slot 0 is filled and selected.
            Weapons = new Weapon[10];

            Weapons[0] = new W_Predator(
                engine.Content.Load<Texture2D>(@"Characters\predator\musket"),
                engine.Content.Load<Texture2D>(@"Projectiles\venom"),
                engine.Content.Load<Texture2D>(@"Projectiles\gasbomb"));

            CurrentWeaponIndex = 0;
            CurrentWeapon = Weapons[CurrentWeaponIndex];

            //Load gibs
            for (int i = 1; i < 4; i++)
            {
                // Loads gib textures 1 to 3 and discards the results, so the content manager
                // already holds them when the Predator dies.
                engine.Content.Load<Texture2D>(@"Gibs\" + Classname + "_gib" + i);
            }

        }

        public override void Die()
        {
            // The dead flag makes repeated calls do nothing, so counters and gibs are applied only
            // once.
            if (dead) return;

            engine.EntitiesToRemove.Add(this);
            if (FlashLight != null)
            {
                engine.EntitiesToRemove.Add(FlashLight);
            }
            game.Tribals.Remove(this);
            game.tribalsGot++;

            engine.PlayCue("gib", engine.listener, emitter);
            TribalDie();

            game.SurvivalItem(Body.Position);
            game.currentKills++;

            dead = true;



            game.BunchOGibs(this);
           
        }

        /// <summary>
        /// Called when the Entity is hit by something causing damage.
        /// </summary>
        /// <param name="Location">World position where the pain is emitted from</param>
        /// <param name="amount">Amount of damage taken</param>
        public override void Pain(Vector2 Location, float amount)
        {
            // Any hit widens sight range from 1000 to 1500.
            enemysight = 1500;

            health -= amount;
            game.GreenBlood.Trigger(Location);
            LastPainLocation = Location;
            LastPainLocationBody = LastPainLocation - Body.Position;
            
            // Health below zero skips the pain animation, noise and score, while exactly zero
            // still gets them. Pain itself never calls Die.
            if (health < 0)
            {
                return;
            }

            // Starts a half-second pain animation only when the previous one has expired.
            if (PainAnimTime < engine.TotalSeconds) PainAnimTime = engine.TotalSeconds + .5;

            if (NextPainNoise < engine.TotalSeconds)
            {
                TribalPain();
                // Limits pain noises to one every 3 seconds.
                NextPainNoise = engine.TotalSeconds + 3;
            }

            // Casting to object forces a reference comparison. The score adds the damage
            // truncated, so a hit of 25.7 adds 25.
            if ((engine.gametype == GameType.SURVIVAL) && ((object)LastAttacker == (object)game.Player1Ent))
            {
                game.Player1Ent.Score += (int)amount;
            }
        }

        public override void Crushed(float amount, float mass, Vector2 Velocity)
        {
            // Dies only on a heavy impact moving downward. For example, amount 5, mass 150 and
            // Velocity.Y 20 kills; otherwise it takes a fixed 25 damage.
            if (amount > 10 || mass > 120)
            {
                if (Velocity.Y > 10)
                {
                    Die();
                    return;
                }
            }

            // The pain point is 95 units above the body centre, from the integer division 190 / 2.
            Pain(Body.Position - new Vector2(0, height / 2), 25);
        }

        public override void Think()
        {
            base.Think();

            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);

            if (enemy != null)
            {
                // enemydistance is refreshed only while an enemy exists, so it keeps its last
                // value otherwise.
                enemydistance = enemy.Body.Position - Body.Position;
            }

            // Switches to the pain head once health falls below 75 of the starting 90.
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

                //Attempt to maintain height above player

                if ((RelativeFocus.Y > -250) && (RelativeLinearVelocity.Y > -300))
                {
                    // At rotation 0 the force is (0, -100000), pushing up the screen. Both thrust
                    // checks can pass in one update, doubling the lift.
                    game.Jetpack_smoke_green.Trigger(Body.Position + JetPackOffset);
                    Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation + Math.PI / 2) * -100000f, (float)Math.Sin(Body.Rotation + Math.PI / 2) * -100000f));
                }

                if (RelativeLinearVelocity.Y > 200)
                {
                    game.Jetpack_smoke_green.Trigger(Body.Position + JetPackOffset);
                    Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation + Math.PI / 2) * -100000f, (float)Math.Sin(Body.Rotation + Math.PI / 2) * -100000f));
                }


                // X-Axis
                //  Fly to left
                if (RelativeFocus.X < -5)
                {
                    // A dead zone of ±5 stops jitter. Thrust stops adding once relative X velocity
                    // reaches the ±300 limit.
                    if (RelativeLinearVelocity.X < 300)
                    {
                        Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * MovementSpeed, (float)Math.Sin(Body.Rotation) * MovementSpeed));
                    }
                }
                //Fly to the right
                else if (RelativeFocus.X > 5)
                {
                    if (RelativeLinearVelocity.X > -300)
                    {
                        Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * -MovementSpeed, (float)Math.Sin(Body.Rotation) * -MovementSpeed));
                    }
                }

                // Shoot
                if (enemydistance.Length() < 700)
                {
                    // Within 700 units, no line of sight ends the update before the firing check.
                    RayCast();
                    if (!SeesEnemy) return;
                }

                if (Math.Abs(enemydistance.X) < 400)
                {
                    // firingPrimary is only ever set here, never cleared.
                    firingPrimary = true;
                    return;
                }
            }

            else
            {
                if (FlashLight != null)
                {
                    // With no target it drops the flashlight and hover, falls under gravity and
                    // looks toward where it was last hurt.
                    FlashLight.disabled = true;
                }

                Body.IgnoreGravity = false;
                focus = LastPainLocation;
            }
        }


    }
}
