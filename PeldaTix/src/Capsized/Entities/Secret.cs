using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PeldaTix.Properties;

namespace PeldaTix.Capsized.Entities
{
    /// <summary>
    /// Hidden pickup. The loader numbers the level's secrets 1, 2, 3... in the order it meets them
    /// and passes the number as the type. A living player within 120 units finds it: the level's
    /// SecretsFound goes up by one and, in the campaign, the level's Secret1 to Secret4 flag of that
    /// number is set. Numbers past 4 only count.
    /// </summary>
    public class Secret : Entity
    {
        private CapsizedGame game;

        public Secret(Engine engine, Vector2 Position, string type)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            this.type = type;
            Classname = "Secret";
            DefaultTextureName = "Items\\secret";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            width = 50f;
            height = 50f;
            scale = 1f;
            scaleIncrease = 0.01f;
            mass = 1f;
            IsStatic = true;
            IgnoreGravity = true;
            IgnoreCollisions = true;
            fullbright = true;
        }

        public override void Think()
        {
            // Keeps the sprite upright against gravity, like the other pickups.
            Body.Rotation = (float)Math.Atan2(Body.gravity.Y, Body.gravity.X) + (float)Math.PI + (float)Math.PI / 2;

            // Pulses between 0.8 and 1.2 in steps of 0.01 per frame.
            scale += scaleIncrease;
            if (scale <= 0.8)
                scaleIncrease = 0.01f;
            if (scale >= 1.2)
                scaleIncrease = -0.01f;

            // The first player found in range decides. If that player is dead, nobody finds it
            // this frame.
            Player finder = null;
            foreach (Player p in game.Players)
            {
                if (Vector2.Distance(p.Body.Position, Body.Position) < 120)
                {
                    finder = p;
                    break;
                }
            }

            if (finder != null && !finder.dead)
            {
                game.SecretsFound += 1;

                if (engine.gametype == GameType.MAIN)
                {
                    LevelInfo[] Levels = engine.Config.LevelInfos;
                    if (type == "1")
                        Levels[game.levelnumber - 1].Secret1 = true;
                    else if (type == "2")
                        Levels[game.levelnumber - 1].Secret2 = true;
                    else if (type == "3")
                        Levels[game.levelnumber - 1].Secret3 = true;
                    else if (type == "4")
                        Levels[game.levelnumber - 1].Secret4 = true;
                }

                if (finder.Hud != null)
                {
                    finder.Hud.ConsoleNotify(Resources.SECRET + " " + Resources.found);
                }
                game.ItemPickup.Trigger(Body.Position);
                engine.PlayCue("itempickup", engine.listener, emitter);
                engine.ScreenManager.LoadSaveConfig.AddLog(Body.Position, engine.TotalSeconds, "Secret" + type);
                Die();
                dead = true;
            }
        }
    }
}
