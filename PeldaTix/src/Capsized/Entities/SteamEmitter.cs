/*
 * Runs a fixed jet of steam that, while the first player is within 1000 units, sprays particles,
 * loops a hiss and launches projectiles from the shared free-projectile pool. The type string sets
 * the timing. "2" and "3" pulse on and off for 2 or 1 seconds; "9" and "10" switch every whole
 * second in opposite phase. Every other type is always on. When the player is far away or the jet
 * is off, the hiss stops and nothing fires.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using PeldaTix;
using PeldaTix.XNA;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;
using PeldaTix.Capsized.Weapons;

namespace PeldaTix.Capsized.Entities
{
    public class SteamEmitter : Entity
    {
        CapsizedGame game;
        /// <summary>
        /// Whether the jet is spraying; the constructor sets it and Think's type rules change it.
        /// </summary>
        public bool active;
        /// <summary>
        /// Time at which a type "2" or "3" emitter turns back on.
        /// </summary>
        double nextBurst;
        Weapon Flame;
        Projectile LastProjectile;
        /// <summary>
        /// engine.TotalSeconds before which no projectile is launched; the next time comes from the
        /// weapon's FireType.NextFire.
        /// </summary>
        public double NextFire;
        public SteamEmitter(Engine engine, Vector2 Position, float rotation, string type)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            this.type = type;

            StartPosition = Position;
            this.startRotation = rotation;

            // Registers itself in game.SteamEmitters as it is built.
            game.SteamEmitters.Add(this);

            this.Classname = "SteamEmitter";
            DefaultTextureName = "Misc\\latch";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            width = 50;
            height = 50;
            mass = 50;

            IsStatic = true;
            onlyDebug = true;
            additive = true;
            IgnoreGravity = true;
            IgnoreCollisions = true;

            active = true;

            // Firing parameters come from this weapon's Primary FireType.
            Flame = new W_SteamEmitter(engine.Content.Load<Texture2D>("Characters\\Player\\Immolator"), engine.Content.Load<Texture2D>("Projectiles\\Hagar"));
        }

        public override void Think()
        {
            // Burst types turn on once nextBurst passes; the burst-ending code further down turns
            // them off.
            if (type == "2" || type == "3")
            {
                if (nextBurst < engine.TotalSeconds)
                {
                    active = true;
                }
            }
            // Whole seconds alternate: type "9" sprays on even seconds and type "10" on odd ones.
            if (type == "9")
            {
                if ((int)engine.TotalSeconds % 2 == 0)
                {
                    active = true;
                }
                else
                {
                    active = false;
                }
            }
            else if (type == "10")
            {
                if ((int)engine.TotalSeconds % 2 == 0)
                {
                    active = false;
                }
                else
                {
                    active = true;
                }
            }
            // All work, including the burst timers, happens only while player 1 is within 1000
            // units, so bursts pause while the player is away.
            if (Vector2.Distance(Body.Position, game.Player1Ent.Body.Position) <= 1000)
            {
                if (active == false)
                {
                    if (MainSound != null)
                    {
                        MainSound.Stop(AudioStopOptions.Immediate);
                        MainSound = null;
                    }
                    return;
                }
                // Runs at most every 0.01 seconds.
                if (nextparticle < engine.TotalSeconds)
                {
                    if (MainSound == null)
                    {
                        MainSound = engine.Sound.GetCue("steam hiss loop");
                        MainSound.Apply3D(engine.listener, emitter);
                        MainSound.Play();
                    }

                    MainSound.Apply3D(engine.listener, emitter);

                    Emitter em = game.FlamerSteam["smoke"];
                    // The particle emitters point opposite the placed rotation, startRotation plus
                    // pi.
                    em.ReleaseRotation = startRotation + (float)Math.PI;

                    ConeEmitter emi = game.FlamerSteam["flames"] as ConeEmitter;
                    emi.Direction = startRotation + (float)Math.PI;

                    ConeEmitter emi2 = game.FlamerSteam["Copy of flames"] as ConeEmitter;
                    emi2.Direction = startRotation + (float)Math.PI;

                    game.FlamerSteam.Trigger(Body.Position);

                    if (NextFire < engine.TotalSeconds)
                    {
                        FireType fire = Flame.Primary;

                        // With an empty pool the method returns before nextparticle is advanced,
                        // so the next update tries again.
                        if (game.FreeProjectiles.Count == 0)
                        {
                            return;
                        }
                        LastProjectile = (Projectile)game.FreeProjectiles[0];
                        LastProjectile.Initialize(Flame, fire, this, Body.Position);
                        LastProjectile.Body.Rotation = Body.Rotation + Engine.RandomBetween(-fire.spread, fire.spread);
                        // Pushes the projectile along the negated rotation vector with fireforce,
                        // after a random spread of up to fire.spread either way.
                        LastProjectile.Body.ApplyForce(new Vector2((float)(Math.Cos(LastProjectile.Body.Rotation) * -fire.fireforce), (float)(Math.Sin(LastProjectile.Body.Rotation) * -fire.fireforce)));
                        NextFire = engine.TotalSeconds + fire.NextFire;
                    }
                    nextparticle = engine.TotalSeconds + 0.01f;
                }
                // With nextBurst 0 at t=10, the test 0 < 8 holds, so nextBurst becomes 12 and the
                // jet goes off. It turns on again after t=12 and off after t=14: 2 seconds on, 2
                // off. Type "3" does the same with 1-second steps.
                if (type == "2")
                {
                    if (nextBurst < engine.TotalSeconds - 2)
                    {
                        nextBurst = engine.TotalSeconds + 2;
                        active = false;
                    }
                }
                else if (type == "3")
                {
                    if (nextBurst < engine.TotalSeconds - 1)
                    {
                        nextBurst = engine.TotalSeconds + 1;
                        active = false;
                    }
                }
            }
            else
            {
                if (MainSound != null)
                {
                    MainSound.Stop(AudioStopOptions.Immediate);
                    MainSound = null;
                }
                return;
            }
        }
    }
}
