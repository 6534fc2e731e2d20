/*
 * Ammo is a static, gravity-free pickup that maps its type string to a weapon slot and a round
 * count, and loads the matching item texture. Each Think looks through game.Players for one within
 * 120 units. A live player found there either gets rounds added to a weapon it already holds or
 * receives a new weapon for that slot. The pickup then logs itself, queues its own removal and, in
 * deathmatch, queues a fresh copy at its start position. Until it is collected it turns to face
 * against gravity and pulses in scale, and temporary pickups expire 35 seconds after creation
 * instead of respawning.
 */
using System;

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
    class Ammo : Entity
    {
        CapsizedGame game = null;

        /// <summary>
        /// Rounds granted on pickup, set from the type in the constructor.
        /// </summary>
        public int amount;

        /// <summary>
        /// Index into a player's Weapons array that this pickup feeds; every value the constructor
        /// can set (2 to 8) has a matching case in Think's weapon switch.
        /// </summary>
        int ammotype;

        /// <summary>
        /// Absolute expiry time in engine seconds; 0 means the pickup never expires and may be
        /// respawned in deathmatch.
        /// </summary>
        double lifetime = 0;

        /// <summary>
        /// Permanent pickup: forwards with temp false, so lifetime stays 0.
        /// </summary>
        public Ammo(Engine engine, Vector2 Position, String type)
            : this(engine, Position, type, false)
        { }

        public Ammo(Engine engine, Vector2 Position, String type, bool temp)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            this.StartPosition = Position;
            this.Classname = "Ammo";

            DefaultTextureName = "Items\\Bullets";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            this.type = type;

            amount = 0;

            // Type strings map to a slot and a count, and the slot number differs from the type
            // number: "6" gives slot 3 with 100 rounds, and "8" gives slot 8 with 3 rounds.
            if (type == "3")
            {
                amount = 10;
                MainTexture = engine.Content.Load<Texture2D>("Items\\Explosives");
                ammotype = 4;
            }
            else if (type == "4")
            {
                amount = 10;
                MainTexture = engine.Content.Load<Texture2D>("Items\\Slugs");
                ammotype = 5;
            }
            else if (type == "5")
            {
                amount = 25;
                MainTexture = engine.Content.Load<Texture2D>("Items\\Hagar");
                ammotype = 6;
            }
            else if (type == "6")
            {
                amount = 100;
                MainTexture = engine.Content.Load<Texture2D>("Items\\Immolator");
                ammotype = 3;
            }
            else if (type == "7")
            {
                amount = 50;
                MainTexture = engine.Content.Load<Texture2D>("Items\\nano");
                ammotype = 7;
            }
            else if (type == "8")
            {
                amount = 3;
                MainTexture = engine.Content.Load<Texture2D>("Items\\rpg");
                ammotype = 8;
            }
            else
            {
                //Bullets, or Anything Else
                amount = 250;
                MainTexture = engine.Content.Load<Texture2D>("Items\\Bullets");
                ammotype = 2;
                // Any unknown type becomes bullets, and the stored type is rewritten to "2", so a
                // deathmatch respawn built from this.type also recreates bullets.
                this.type = "2";
            }

            IsStatic = true;
            IgnoreGravity = true;
            width = 50;
            height = 50;
            mass = 20;
            scale = 1.0f;
            scaleIncrease = 0.01f;
            fullbright = true;
            IgnoreCollisions = true;

            // Timing fields are set only once engine.gameTime exists; without it a temporary
            // pickup keeps lifetime 0 and never expires.
            if (engine.gameTime != null)
            {
                RespawnTime = engine.TotalSeconds + 15;
                if (temp)
                    lifetime = engine.TotalSeconds + 35;
            }
        }

        public override void Think()
        {
            Player player1 = null;

            // Only the first player in list order within 120 units is taken. If that player is
            // dead, nothing is collected this tick, even when another live player is also in
            // range.
            foreach (Player p in game.Players)
                if (Vector2.Distance(p.Body.Position, Body.Position) < 120)
                {
                    player1 = p;
                    break;
                }

            // Expiry is checked before pickup, so an expired pickup is removed even if a player is
            // standing on it.
            if (lifetime != 0)
                if (lifetime < engine.TotalSeconds)
                {
                    engine.EntitiesToRemove.Add(this);
                    dead = true;
                    return;
                }

            if (player1 != null && player1.dead == false)
            {
                if (player1.Weapons[ammotype] != null)
                {
                    // A player whose weapon in this slot is empty is switched to it, whatever the
                    // auto-switch setting says.
                    if (player1.Weapons[ammotype].Ammo == 0)
                    {
                        player1.CurrentWeapon = player1.Weapons[ammotype];
                        player1.CurrentWeaponIndex = ammotype;
                    }

                    player1.Weapons[ammotype].Ammo += amount;

                    // Totals cap at 500: holding 450 and collecting 100 gives 500, not 550.
                    if (player1.Weapons[ammotype].Ammo > 500)
                        player1.Weapons[ammotype].Ammo = 500;
                }
                else
                {
                    // A missing weapon is created for the slot; each constructor takes a
                    // player-held texture and a projectile texture.
                    switch (ammotype)
                    {
                        case 2:
                            {
                                player1.Weapons[ammotype] = new PeldaTix.Capsized.Weapons.Pulse(engine.Content.Load<Texture2D>("Characters\\Player\\Pulse"), engine.Content.Load<Texture2D>("Projectiles\\pulsear"));
                                break;
                            }
                        case 3:
                            {
                                player1.Weapons[ammotype] = new PeldaTix.Capsized.Weapons.Immolator(engine.Content.Load<Texture2D>("Characters\\Player\\Immolator"), engine.Content.Load<Texture2D>("blank"));
                                break;
                            }
                        case 4:
                            {
                                player1.Weapons[ammotype] = new PeldaTix.Capsized.Weapons.Mortar(engine.Content.Load<Texture2D>("Characters\\Player\\Mortar"), engine.Content.Load<Texture2D>("Projectiles\\mortar"));
                                break;
                            }
                        case 5:
                            {
                                player1.Weapons[ammotype] = new PeldaTix.Capsized.Weapons.ParticleRifle(engine.Content.Load<Texture2D>("Characters\\Player\\Railgun"), engine.Content.Load<Texture2D>("Projectiles\\railgun"));
                                break;
                            }
                        case 6:
                            {
                                player1.Weapons[ammotype] = new PeldaTix.Capsized.Weapons.Hagar(engine.Content.Load<Texture2D>("Characters\\Player\\Hagar"), engine.Content.Load<Texture2D>("Projectiles\\Hagar"));
                                break;
                            }
                        case 7:
                            {
                                player1.Weapons[ammotype] = new PeldaTix.Capsized.Weapons.NanoGun(engine.Content.Load<Texture2D>("Characters\\Player\\Nano"), engine.Content.Load<Texture2D>("blank"));
                                break;
                            }
                        case 8:
                            {
                                player1.Weapons[ammotype] = new PeldaTix.Capsized.Weapons.GuidingRPG(engine.Content.Load<Texture2D>("Characters\\Player\\RPG"), engine.Content.Load<Texture2D>("blank"));
                                break;
                            }
                    }

                    // A newly created weapon starts with exactly this pickup's amount rather than
                    // adding to anything.
                    player1.Weapons[ammotype].Ammo = amount;

                    // Auto-switching to a new weapon can be turned off in the game config; the
                    // pickup is still consumed either way.
                    if (!engine.ScreenManager.LoadSaveConfig.GameCfg.NoAutoWeaponSwitch)
                    {
                        player1.CurrentWeapon = player1.Weapons[ammotype];
                        player1.CurrentWeaponIndex = ammotype;
                    }

                    engine.PlayCue("gun change-NORM_02", engine.listener, player1.emitter);

                    // The weapon switch is timed to finish a quarter second from now.
                    player1.WeaponSwitchTime = engine.TotalSeconds + 0.25;

                }

                engine.ScreenManager.LoadSaveConfig.AddLog(Body.Position, engine.TotalSeconds, "Ammo: " + ammotype.ToString());

                // Only permanent pickups respawn, and only in deathmatch. The copy is queued on
                // EntitiesToRespawn with the start position and the normalized type, and it is
                // itself permanent.
                if (lifetime == 0 && engine.gametype == GameType.DEATHMATCH)
                {
                    engine.EntitiesToRespawn.Add(new Ammo(engine, StartPosition, type));
                }

                engine.EntitiesToRemove.Add(this);

                engine.PlayCue("itempickup", engine.listener, emitter);

                game.ItemPickup.Trigger(Body.Position);

                dead = true;
            }
            else
            {
                // Turns the sprite to stand against gravity: with gravity (0, 1), Atan2 gives π/2,
                // and adding π + π/2 makes 2π, which is upright.
                Body.Rotation = (float)Math.Atan2(Body.gravity.Y, Body.gravity.X) + (float)Math.PI + MathHelper.PiOver2;

                // Scale swings between 0.8 and 1.2 by 0.01 per Think, about 40 ticks each way;
                // starting from 1.0 it grows first.
                scale += scaleIncrease;

                if (scale <= 0.8)
                    scaleIncrease = 0.01f;

                if (scale >= 1.2)
                    scaleIncrease = -0.01f;
            }
        }
    }
}
