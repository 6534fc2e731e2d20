/*
 * Builds a static, gravity-free level entity whose texture, size and kind come from editor data,
 * and emits particles each Think. The constructor casts engine.Gamecode to Editor, so it only
 * works while that is an Editor. Think reads that editor's Camera1.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using PeldaTix.LevelEditor;

namespace PeldaTix.Capsized.Entities
{
    class CustomEnt : Entity
    {
        Editor game;
        public CustomEnt(Engine engine, String Classname, String Texture, Vector2 Position, String type, String type2, int width, int height, float rotation)
        {
            this.engine = engine;
            game = (Editor)engine.Gamecode;
            StartPosition = Position;
            this.Classname = Classname;
            startRotation = rotation;
            DefaultTextureName = Texture;
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            this.type = type;
            this.type2 = type2;
            IgnoreGravity = true;
            IsStatic = true;
            this.width = width;
            this.height = height;
            // A width or height of zero means use the texture's own size; e.g. width 0 with a
            // 64-pixel-wide texture gives width 64.
            if (width == 0)
            {
                this.width = MainTexture.Width;
            }
            if (height == 0)
            {
                this.height = MainTexture.Height;
            }

            mass = 20f;
            if (Classname == "AnimatedBrush")
            {
                // AnimatedBrush swaps in the animated brush image and its size, ignoring the width
                // and height passed in. Only the type parameter gets the shroomtree-1 fallback, so
                // this.type stays empty.
                if (type == "")
                {
                    type = "shroomtree-1";
                }
                DefaultTextureName = "Brushes\\animated\\" + type;
                MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
                this.width = MainTexture.Width;
                this.height = MainTexture.Height;
            }
        }
        public override void Think()
        {
            // Rain always emits; any other kind stops emitting while its body is more than 1000
            // units from the camera.
            if (type != "Rain")
            {
                if (Vector2.Distance(Body.Position, game.Camera1.Position) > 1000)
                {
                    return;
                }
            }
            ParticleËmitter();
        }
    }
}
