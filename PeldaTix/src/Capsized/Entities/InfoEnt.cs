/*
 * Places a static marker that ignores gravity and collisions and pulses between 0.8 and 1.2 scale.
 * When the player comes within 100 units it plays a cue once, then fades the marker out and a
 * prompt image in. The prompt texture is chosen at construction by input device. Think drives all
 * timing and alpha through nextuse, and Draw paints with the values Think leaves.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Capsized.Entities
{
    public class InfoEnt : Entity
    {
        private CapsizedGame game;
        /// <summary>
        /// Time until which the player counts as near; Think pushes it one second past TotalSeconds
        /// each time the window is renewed.
        /// </summary>
        private double nextuse = 0;
        /// <summary>
        /// Set on the first approach so the info_point cue plays only once per entity.
        /// </summary>
        private bool used = false;
        private Texture2D Info;
        private Color InfoColor;
        public InfoEnt(Engine engine, Vector2 Position, string info,string info2)
        {
            
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            
            StartPosition = Position;
            type = info;
            type2 = info2;
            Classname = "InfoEnt";

            this.DefaultTextureName = "misc\\storypoint";
            this.MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            if (engine.UseGamePad)
                Info = engine.Content.Load<Texture2D>("hud\\xbox-" + info2);
            else
                Info = engine.Content.Load<Texture2D>("hud\\pc-" + info2);
            
            width = 75;
            height = 75;

            scale = 1;
            this.scaleIncrease = .01f;

            mass = 1;
            IsStatic = true;
            IgnoreGravity = true;
            IgnoreCollisions = true;

            fullbright = true;

            InfoColor = new Color(Color.White, (byte)0);
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            // The 419 by 190 prompt starts 210 left of the marker and ends 40 above its centre; it
            // is drawn first so the marker covers it.
            SpriteBatch.Draw(Info, new Rectangle((int)Body.DrawPosition.X - 210, (int)Body.DrawPosition.Y - 230, 419, 190), InfoColor);
            SpriteBatch.Draw(MainTexture, Body.DrawPosition, null, Color, Body.DrawRotation, new Vector2(MainTexture.Width / 2, MainTexture.Height / 2), scale, effects, 0);
        }

        public override void Think()
        {
            if (Vector2.Distance(game.Player1Ent.Body.Position, Body.Position) < 100 && nextuse < engine.TotalSeconds)
            {
                if (!used)
                    engine.PlayCue("info_point", engine.listener, emitter);
                nextuse = engine.TotalSeconds + 1;
                used = true;
            }

            // Alpha moves 5 per call: the marker goes from 255 to 0 in 51 calls while the prompt
            // climbs to 175 in 35, and both reverse once nextuse passes.
            if (nextuse > engine.TotalSeconds)
            {
                if (Color.A > 0)
                    Color.A-= 5;
                if (InfoColor.A < 175)
                    InfoColor.A += 5;
            }
            else
            {
                if (Color.A < 255)
                    Color.A += 5;
                if (InfoColor.A > 0)
                    InfoColor.A -= 5;
            }
            // Adds 3π/2 to the gravity angle, so gravity (0,1) gives π/2 + 3π/2 = 2π and the
            // marker stands upright.
            Body.Rotation = (float)Math.Atan2(Body.gravity.Y, Body.gravity.X) + (float)Math.PI + (float)(float)Math.PI / 2;
            this.scale += this.scaleIncrease;

            if (this.scale <= .8)
                this.scaleIncrease = .01f;
            if (this.scale >= 1.2)
                this.scaleIncrease = -.01f;

            if (engine.ScreenManager.LoadSaveConfig.GameCfg.NoStoryPoints == true)
                nodraw = true;
        }
    }
}
