/*
 * WeightLatch is a gravity-free block held near its start position by a fixed spring and drawn as
 * an on or off button. Each Think measures its distance from StartPosition. Beyond 20 units, it
 * switches off every steam emitter whose type matches its own and shows the off texture; otherwise
 * it switches those emitters back on. The spring is created on the first Think and, with rest
 * length 0 and heavy linear drag, pulls the block back toward where it started.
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
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Factories;

namespace PeldaTix.Capsized.Entities
{
    public class WeightLatch : Entity
    {
        CapsizedGame game = null;
        public FixedLinearSpring Spring = null;
        Texture2D OffTexture;
        bool off = false;

        public WeightLatch(Engine engine, Vector2 Position, String type, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            this.StartPosition = Position;
            this.startRotation = rotation;
            this.type = type;
            Classname = "WeightLatch";
            DefaultTextureName = "Brushes\\block-button-on";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            OffTexture = engine.Content.Load<Texture2D>("Brushes\\block-button-off");
            width = 186;
            height = 81;
            mass = 50f;
            IsStatic = false;
            IgnoreGravity = true;
            NoDisable = true;
            IgnoreExplosions = true;
            RectangleGeom = true;
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            if (off)
            {
                // Both textures take their origin from MainTexture's size.
                SpriteBatch.Draw(OffTexture, Body.DrawPosition, null, Color, Body.DrawRotation,
                new Vector2((float)(MainTexture.Width / 2), (float)(MainTexture.Height / 2)), scale, SpriteEffects.None, 0);
            }
            else
            {
                SpriteBatch.Draw(MainTexture, Body.DrawPosition, null, Color, Body.DrawRotation,
                new Vector2((float)(MainTexture.Width / 2), (float)(MainTexture.Height / 2)), scale, SpriteEffects.None, 0);
            }
        }

        public override void Think()
        {
            // off is assigned inside the loop, so with no steam emitters it keeps its previous
            // value.
            if (Vector2.Distance(Body.Position, StartPosition) > 20)
            {
                foreach (SteamEmitter emitter in game.SteamEmitters)
                {
                    if (emitter.type == this.type)
                    {
                        emitter.active = false;
                    }

                    off = true;
                }
            }
            else
            {
                foreach (SteamEmitter emitter in game.SteamEmitters)
                {
                    if (emitter.type == this.type)
                    {
                        emitter.active = true;
                    }

                    off = false;
                }
            }

            // Ties the local point (width/2, height/2) on the body to the world point at the same
            // offset from StartPosition, so the spring is slack while the block sits at its start
            // position.
            if (Spring == null)
            {
                Spring = SpringFactory.Instance.CreateFixedLinearSpring(engine.Physics, Body, new Vector2((float)width / 2, (float)height / 2), new Vector2(StartPosition.X + (float)width / 2, StartPosition.Y + (float)height / 2), 1800, 1200);
                Spring.RestLength = 0; //If not 0 then its not quite at the starting position
                Body.LinearDragCoefficient = 100;
            }
        }
    }
}
