/*
 * Drives a static level sprite that ignores collisions and whose animation opens and closes when
 * triggered. The constructor picks a behaviour code from the type name. Each Think first decides
 * whether the brush is triggered this tick, then plays or pauses the animation by that code's
 * rule. It then advances the frames by the elapsed time and clears the trigger. Pain only raises
 * the trigger flag, so a hit counts in the next Think.
 */
using System;
using System.Linq;

using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using PeldaTix.XNA;

namespace PeldaTix.Capsized.Entities
{
    public class AnimatedBrush : Entity
    {
        private CapsizedGame game;
        private AnimatedTexture MainAnim;

        int thinktype = 0;

        public AnimatedBrush(Engine engine, Vector2 Position, string type, float Rotation)
        {
            this.engine = engine;
            this.game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;

            startRotation = Rotation;

            this.type = type;
            // An empty type loads the shroomtree-1 textures; that name matches none of the checks
            // below, so such a brush keeps thinktype 0.
            if (type == "")
            {
                type = "shroomtree-1";
            }
            Classname = "AnimatedBrush";
            DefaultTextureName = @"Brushes\animated\"+type;

            MainTexture = engine.LevelContent.Load<Texture2D>(DefaultTextureName);

            MainAnim = new PeldaTix.XNA.AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1f);
            MainAnim.LoadWithBase(engine.LevelContent, DefaultTextureName+"-animated", MainTexture.Width, 10);

            // urchinbulb-2 must be tested before urchinbulb, because every urchinbulb-2 name also
            // contains urchinbulb; in the other order type 4 could never be chosen.
            if (type.Contains("funnelsponge"))
                thinktype = 1;
            else if (type.Contains("vine"))
                thinktype = 2;
            else if (type.Contains("urchinbulb-2"))
                thinktype = 4;
            else if(type.Contains("urchinbulb"))
                thinktype = 3;

            width = MainTexture.Width;
            height = MainTexture.Height;

            mass = 1;
            IsStatic = true;
            IgnoreCollisions = true;

            if (type.Contains("baglarge"))
                InForeground = true;
            else
                InBackground = true;
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, Body.DrawRotation, MainAnim.Origin,MainAnim.Scale, effects, MainAnim.Depth);
        }

        public override void Pain(Vector2 location, float amount)
        {
            colliding = true;
        }

        public override void Think()
        {
            // Types 0, 2 and 3 also trigger themselves at random on about 2.5% of ticks; types 1
            // and 4 react only to the player's range and to Pain.
            if (!colliding && thinktype != 1 && thinktype != 4)
                colliding = Engine.Random.NextDouble() < 0.025;
            if ((game.Player1Ent.Body.Position - Body.Position).Length() < 200)
                colliding = true;
            // Type 1 plays toward frame 2 and holds there while triggered, and plays toward frame
            // 0 and holds there otherwise; Backwards is not touched, so both runs go in the
            // sheet's current direction.
            if (thinktype == 1)
            {
                if (colliding)
                {
                    if (MainAnim.Frame == 2)
                    {
                        MainAnim.Pause();
                    }
                    else if(MainAnim.IsPaused)
                    {
                        MainAnim.Play();
                    }
                }
                else
                {
                    if (MainAnim.Frame == 0)
                    {
                        MainAnim.Pause();
                    }
                    else if(MainAnim.IsPaused)
                    {
                        MainAnim.Play();
                    }
                }
            }
            else if (thinktype == 2)
            {
                if (colliding)
                {
                    MainAnim.Backwards = false;
                    if (MainAnim.Frame == MainAnim.framecount-1)
                    {
                        MainAnim.Pause();
                    }
                    else if (MainAnim.IsPaused)
                    {
                        MainAnim.Play();
                    }
                }
                else
                {
                    MainAnim.Backwards = true;
                    if (MainAnim.Frame == 0)
                    {
                        MainAnim.Pause();
                    }
                    else if (MainAnim.IsPaused)
                    {
                        MainAnim.Play();
                    }
                }
            }
            else if (thinktype >= 3)
            {
                if (colliding)
                {
                    MainAnim.Backwards = false;
                    // Frame equal to framecount also counts as the end. When untriggered,
                    // Backwards is set only when resuming from a pause, so a run already under way
                    // keeps its direction.
                    if (MainAnim.Frame == MainAnim.framecount - 1 || MainAnim.Frame == MainAnim.framecount)
                        MainAnim.Pause();
                    else if (MainAnim.IsPaused)
                        MainAnim.Play();
                }
                else if (MainAnim.Frame == 0)
                {
                    MainAnim.Pause();
                }
                else if (MainAnim.IsPaused)
                {
                    MainAnim.Backwards = true;
                        MainAnim.Play();
                }
            }
            else
            {
                // Type 0 plays whenever triggered and, once started, keeps playing until it is
                // back at frame 0 before pausing.
                if (colliding || MainAnim.Frame != 0)
                {
                    if (MainAnim.IsPaused)
                        MainAnim.Play();
                }
                else
                    MainAnim.Pause();
            }

            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
            // Cleared every tick, so a state lasts only while its trigger keeps firing; only the
            // held frame persists between ticks.
            colliding = false;
        }

    }
}
