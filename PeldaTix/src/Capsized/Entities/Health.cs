/*
 * Implements a health pickup that heals the first player to come within 120 units and then removes
 * itself. The constructor picks the heal amount and texture from the type string and, when a game
 * clock exists, sets a respawn time and an optional expiry. Think runs each update: it turns and
 * pulses the sprite, expires temporary pickups, then applies the heal. In deathmatch, taking a
 * pickup queues a fresh small pickup at the same start position.
 */
using System;
using Cue = Microsoft.Xna.Framework.Audio.Cue;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PeldaTix.Capsized;

namespace PeldaTix.Capsized.Entities
{
    class Health:Entity
    {
        CapsizedGame game;
        int amount;
        double lifetime = 0;

        public Health(Engine engine, Vector2 Position, string type): this(engine, Position, type, false)
        {
        }

        public Health(Engine engine, Vector2 Position, string type, bool temp)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;
            Classname = "Health";
            this.type = type;

            // Only type "2" gives the big 25-point pickup; any other string gives the 10-point
            // one.
            if (type == "2")
            {
                amount = 25;
                DefaultTextureName = @"Items\Health_big";
            }
            else
            {
                amount = 10;
                DefaultTextureName = @"Items\Health";
            }
                
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            width = 40;
            height = 40;

            IsStatic = true;
            mass = 40;

            scale = 1;
            scaleIncrease = .01f;
            additive = true;

            IgnoreCollisions = true;

            // Without gameTime both times keep their defaults, so a temp pickup made then keeps
            // lifetime 0 and never expires.
            if (engine.gameTime != null)
            {
                RespawnTime = engine.TotalSeconds + 20;

                // Think reads a lifetime of 0 as "never expires", so only temp pickups get a
                // deadline, 20 seconds out.
                if (temp)
                    lifetime = engine.TotalSeconds + 20;
            }
        }

        public override void Think()
        {
            Player player = null;

            // Takes the first player in list order within 120 units and stops searching there.
            foreach (Player p in game.Players)
            {
                if (Vector2.Distance(p.Body.Position, Body.Position) < 120)
                {
                    player = p;
                    break;
                }
            }

            // Points the sprite away from gravity: for gravity (0,1), Atan2 gives π/2, and adding
            // π and π/2 gives 2π, which is upright.
            Body.Rotation = (float)Math.Atan2((double)Body.gravity.Y, (double)Body.gravity.X) + MathHelper.Pi + MathHelper.PiOver2;

            // Pulses between 0.8 and 1.2 by 0.01 per call: from the starting 1.0 it grows for 20
            // calls, then shrinks for 40.
            scale += scaleIncrease;

            if (scale <= .8)
                scaleIncrease = .01f;
            if (scale >= 1.2)
                scaleIncrease = -.01f;

            #region lifetime

            // The method returns right after queuing removal, so an expired pickup cannot also
            // heal in the same call.
            if (lifetime != 0 && lifetime < engine.TotalSeconds)
            {
                engine.EntitiesToRemove.Add(this);
                dead = true;
                return;
            }


            #endregion

            #region player ent

            if (player != null && !player.dead)
            {
                // A player at exactly 100 leaves the pickup in place for someone else.
                if (player.health == 100)
                    return;

                player.health += amount;
                // Caps the result at 100: for example, 90 plus a big pickup's 25 gives 115, which
                // is stored as 100.
                if (player.health > 100)
                    player.health = 100;
                RespawnTime = engine.TotalSeconds + 5;

                if (engine.gametype == GameType.DEATHMATCH)
                    engine.EntitiesToRespawn.Add(new Health(engine, StartPosition, "1"));

                engine.EntitiesToRemove.Add(this);
                engine.PlayCue("minihealth", engine.listener, emitter);
                game.ItemPickup.Trigger(Body.Position);
                dead = true;
            }
            #endregion
        }
    }
    
}
