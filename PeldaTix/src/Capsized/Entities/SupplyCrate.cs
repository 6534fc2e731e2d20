/*
 * Pickup crate counted toward a level goal. Each crate registers in game.SupplyCrates, and Think
 * collects it when a living player comes within 120 units, raising supplycratesGot and completing
 * the level at supplycratesNeeded. In time trial the crates form a chain: only type "1" starts
 * visible, and each pickup reveals the crate whose type is the next count.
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
    public class SupplyCrate : Entity
    {
        CapsizedGame game;
        public SupplyCrate(Engine engine, Vector2 Position, float rotation, String type)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            startRotation = rotation;
            this.type = type;
            game.SupplyCrates.Add(this);
            this.Classname = "SupplyCrate";
            DefaultTextureName = "Misc\\supplykit";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            IgnoreGravity = true;
            IsStatic = true;
            width = 142;
            height = 178;
            mass = 1;
            health = 1;
            IgnoreCollisions = true;
            // Hidden crates are also skipped by Think, so they cannot be collected until revealed.
            if (engine.gametype == GameType.TIMETRIAL)
            {
                if (type != "1")
                {
                    nodraw = true;
                }
            }
        }
        public override void Draw(SpriteBatch SpriteBatch)
        {
            // Drawn at texture size around its centre; width and height are not used.
            SpriteBatch.Draw(MainTexture, Body.DrawPosition, null, Color, Body.DrawRotation, new Vector2(MainTexture.Width / 2, MainTexture.Height / 2), 1f, effects, 0);

        }
        public override void Think()
        {
            Player playerbuf = null;
            if (!nodraw)
            {
                foreach (Player buf in game.Players)
                {
                    // Only the first player in range is taken; if that player is dead, nothing is
                    // collected this frame.
                    if (Vector2.Distance(buf.Body.Position, Body.Position) < 120)
                    {
                        playerbuf = buf;
                        break;
                    }
                }
            }
            if (playerbuf != null)
            {
                if (!playerbuf.dead)
                {
                    game.supplycratesGot += 1;

                    if (engine.gametype == GameType.TIMETRIAL)
                    {
                        // Time trial refills health to 100 and makes this crate's spot a new start
                        // spot.
                        playerbuf.health = 100;
                        game.Player1Ent.Hud.ConsoleNotify(game.supplycratesGot + " " + Resources.OutOf + " " + game.supplycratesNeeded + " " + Resources.OxygenPacks);
                        game.StartSpots.Add(this.StartPosition);
                        SupplyCrate spr = null;
                        foreach (SupplyCrate suppy in game.SupplyCrates)
                        {
                            // E.g. after the second pickup supplycratesGot is 2, so the crate
                            // typed "3" is shown. If none matches, nothing is revealed.
                            if (suppy.type == (game.supplycratesGot +1).ToString())
                            {
                                spr = suppy;
                            }
                        }
                        if (spr != null)
                        {
                            spr.nodraw = false;
                        }
                    }
                    else
                    {
                        game.Player1Ent.Hud.ConsoleNotify(game.supplycratesGot + " " + Resources.OutOf + " " + game.supplycratesNeeded + " " + Resources.PowerCells);
                    }
                    engine.PlayCue("capture", engine.listener, emitter);
                    // The entity's own removal is deferred through EntitiesToRemove.
                    game.SupplyCrates.Remove(this);
                    engine.EntitiesToRemove.Add(this);
                    if (game.supplycratesGot == game.supplycratesNeeded)
                    {
                        game.CompletedLevel();
                    }
                }
            }
        }
    }
}
