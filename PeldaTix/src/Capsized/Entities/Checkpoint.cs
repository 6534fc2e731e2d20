/*
 * Places a pulsing marker that snapshots the player's state once the player comes within 300
 * units. Each Think turns the marker against the current gravity and grows or shrinks its scale.
 * In range, it copies fuel, ammo for weapon slots 2 to 6 and jetpack recharge into the game
 * object. It then stores a level save as the last checkpoint, notifies, logs, calls Die and plays
 * its sound.
 */
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace PeldaTix.Capsized.Entities
{
    public class Checkpoint : Entity
    {
        private CapsizedGame game;

        public Checkpoint(Engine engine, Vector2 Position)
        {
            this.engine = engine;
            this.game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;

            Classname = "Checkpoint";
            DefaultTextureName = @"misc\checkpoint";

            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            width = 50;
            height = 50;
            scale = 1f;
            scaleIncrease = 0.01f;
            
            this.mass = 1;
            IsStatic = true;
            IgnoreGravity = true;
            IgnoreCollisions = true;

            fullbright = true;
        }

        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            return false;
        }

        public override void Think()
        {
            // Adding 3π/2 to the gravity angle keeps the sprite upright relative to gravity:
            // gravity (0, 1) gives π/2 + 3π/2 = 2π, the same as no rotation.
            Body.Rotation = (float)System.Math.Atan2(Body.gravity.Y, Body.gravity.X) + MathHelper.Pi + MathHelper.PiOver2;
            // Scale starts at 1 and rises by 0.01 per tick to 1.2, then falls to 0.8 and climbs
            // again, about 40 ticks each way.
            scale += scaleIncrease;
            if (scale <= 0.8)
                scaleIncrease = 0.01f;
            if (scale >= 1.2)
                scaleIncrease = -0.01f;

            if (Vector2.Distance(game.Player1Ent.Body.Position, Body.Position) < 300)
            {
                Player plrent = game.Player1Ent;

                game.checkpoint = true;
                game.fuel = plrent.jetpackfuel;
                // Empty slots are skipped, so the matching game ammo fields keep whatever they
                // held before.
                if (plrent.Weapons[2] != null)
                {
                    game.ammo2 = plrent.Weapons[2].Ammo;
                }

                if (plrent.Weapons[3] != null)
                {
                    game.ammo3 = plrent.Weapons[3].Ammo;
                }

                if (plrent.Weapons[4] != null)
                {
                    game.ammo4 = plrent.Weapons[4].Ammo;
                }

                if (plrent.Weapons[5] != null)
                {
                    game.ammo5 = plrent.Weapons[5].Ammo;
                }

                if (plrent.Weapons[6] != null)
                {
                    game.ammo6 = plrent.Weapons[6].Ammo;
                }

                game.jetpackrecharge = plrent.JetpackRecharge;

                engine.ScreenManager.LastCheckpoint = engine.Levels.SaveLevel();

                game.Player1Ent.Hud.ConsoleNotify("Checkpoint Used");
                engine.ScreenManager.LoadSaveConfig.AddLog(Body.Position, engine.TotalSeconds, Classname+"/Life");
                Die();
                engine.PlayCue("checkpoint", engine.listener, emitter);
            }
        }
    }
}
