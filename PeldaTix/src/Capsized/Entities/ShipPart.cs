/*
 * Ship part the player brings to a portal. It registers in game.ShipParts and plays rock sounds on
 * hard impacts. Once atPortal is set it fades out, removes itself and raises the salvage count,
 * completing the level when the count reaches shippartsNeeded. While static it reminds player one
 * nearby how to latch on.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using PeldaTix.Properties;

namespace PeldaTix.Capsized.Entities
{
    public class ShipPart : Entity
    {
        CapsizedGame game;
        public Boolean atPortal = false;
        double nextuse;
        public ShipPart(Engine engine, Vector2 Position, String type, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            startRotation = rotation;
            game.ShipParts.Add(this);
            this.Classname = "ShipPart";
            // Types "1" and "2" pick their textures; any other value, including empty, uses
            // shippart3.
            if (type == "1")
            {
                DefaultTextureName = "Misc\\shippart1";
            }
            else if (type == "2")
            {
                DefaultTextureName = "Misc\\shippart2";
            }
            else
            {
                DefaultTextureName = "Misc\\shippart3";
            }
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            width = 180;
            height = 210;
            mass = 230;
            IsStatic = true;
            allowrotation = true;
            texturegeom = true;
            Hookable = true;
            InForeground = true;
        }
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // The rock-sound cooldown is on the engine, so it is shared with every other user of
            // NextRockNoise, not kept per part.
            if (engine.NextRockNoise < engine.TotalSeconds)
            {
                foreach (Contact contact in contactList)
                {
                    // A sound needs a static body on the other side, own speed over 60 and more
                    // than 2 units of penetration. The four cues have 25, 30, 20 and 25 percent
                    // chances.
                    if (geom2.Body.IsStatic && geom1.Body.LinearVelocity.Length() > 60 && contact.Separation < -2)
                    {
                        Random rand = new Random(); double next = rand.NextDouble();
                        if (next < .25) { engine.PlayCue("Rocks 1", engine.listener, emitter); }
                        else if (next < .55) { engine.PlayCue("Rocks 2", engine.listener, emitter); }
                        else if (next < .75) { engine.PlayCue("Rocks 3", engine.listener, emitter); }
                        else if (next < 1) { engine.PlayCue("Rocks 4", engine.listener, emitter); }
                        engine.NextRockNoise = engine.TotalSeconds + .2f;
                        return true;
                    }
                }
            }
            // Collisions are always accepted; this method only adds sound.
            return true;
        }
        public override void Think()
        {
            if (dead)
            {
                return;
            }
            if (Body.IsStatic)
            {
                // The latch hint repeats at most every five seconds while player one stays within
                // 200 units.
                if (Vector2.Distance(game.Player1Ent.Body.Position, Body.Position) < 200)
                {
                    if (nextuse < engine.TotalSeconds)
                    {
                        game.Player1Ent.Hud.ConsoleNotify(Resources.LatchOnPortal);
                        nextuse = engine.TotalSeconds + 5;
                    }
                }
            }

            if (atPortal)
            {
                Body.LinearVelocity = Vector2.Zero;
                // Alpha drops by 4 each Think. From 255 it takes 63 frames to reach 3, the first
                // value at or below 6.
                Color.A -= 4;
                if (Color.A <= 6)
                {
                    engine.EntitiesToRemove.Add(this);
                    game.ShipParts.Remove(this);
                    // dead makes later Think calls return early, so the count cannot rise twice
                    // while removal is pending.
                    dead = true;
                    game.shippartsGot += 1;
                    game.Player1Ent.Hud.ConsoleNotify(game.shippartsGot + " " + Resources.OutOf + " " + game.shippartsNeeded + " " + Resources.Salvaged);
                    if (game.shippartsGot == game.shippartsNeeded)
                    {
                        game.CompletedLevel();
                        
                    }
                    else
                    {
                        engine.PlayCue("capture", engine.listener, emitter);
                    }
                }
            }
        }

    }
}
