/*
 * A checkpoint marker that pulses and turns with gravity until a living player comes within 120
 * units. It then adds a life to player one and adds its position to StartSpots unless its type is
 * "2". Finally it calls Die.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using PeldaTix.Capsized;
using FarseerGames.FarseerPhysics.Mathematics;
using System;
using PeldaTix.XNA;
using PeldaTix.Capsized.Weapons;
using System.Xml.Serialization;
using PeldaTix.Properties;

namespace PeldaTix.Capsized.Entities
{
    public class Spawnpoint : Entity
    {
        private CapsizedGame game;

        public Spawnpoint(Engine engine, Vector2 Position,string type)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            this.type = type;
            Classname = "Spawnpoint";
            DefaultTextureName = "misc\\checkpoint";
            MainTexture = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(DefaultTextureName);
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
            // The angle of gravity plus 3π/2; gravity (0, 1) gives π/2 + 3π/2 = 2π, the same as
            // rotation 0.
            Body.Rotation = (float)Math.Atan2(Body.gravity.Y, Body.gravity.X) + (float)Math.PI + (float)Math.PI / 2;

            // Scale moves by 0.01 per Think between 0.8 and 1.2, about 40 ticks each way.
            scale += scaleIncrease;
            if (scale <= 0.8)
                scaleIncrease = 0.01f;
            if (scale >= 1.2)
                scaleIncrease = -0.01f;

            Player setPlayer = null;
            foreach (Player ply in game.Players){
                // Only the first player within range is taken; if that player is dead, nothing
                // happens this tick.
                if (Vector2.Distance(ply.Body.Position, Body.Position) < 120){
                    setPlayer = ply;
                    break;
                }
            }
            if (setPlayer != null && !setPlayer.dead){
                game.Player1Ent.Hud.ConsoleNotify("+1 " + Resources.LIFE);
                if(type != "2")
                    game.StartSpots.Add(StartPosition);
                game.Player1Ent.Lives += 1;
                Die();
                game.ItemPickup.Trigger(Body.Position);
                engine.PlayCue("checkpoint", engine.listener, emitter);
            }
        }
    }
}
