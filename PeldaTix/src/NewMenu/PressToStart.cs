using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PeldaTix.Capsized;

namespace PeldaTix.NewMenu
{
    class PressToStart : GameScreen
    {
        Texture2D textbackground1;
        Texture2D textbackground2;
        float printout; // Where the cursor is at in the objective text.
        string objectivetext;
        string printedtext;

        // Used for the level name position.
        string nametext;
        Vector2 nameoffset;

        // Used for the instructions position.
        Vector2 instructionsoffset;

        // Used for the press to continue thingy.
        string bottomtext;
        Vector2 bottomtextoffset;

        float scaleIncrease = 0.01f;

        float scale = 1f;

        string instructions;

        PlayerIndex Selector;

        bool firstkey = true;

        Engine engine;

        /// <summary>
        /// Prompts player to press to start. Used for level intros mostly.
        /// </summary>
        /// <param name="name">Name of the level.</param>
        /// <param name="objective">The objective of the level to display.</param>
        /// <param name="instructions">Instructions to display.</param>
        /// <param name="TransOn">How long should it take to fade on?</param>
        public PressToStart(Engine engine, string name, string objective, string instructions, float TransOn)
        {
            this.engine = engine;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            objectivetext = objective;
            nametext = name;
            this.instructions = instructions;
            IsPopup = true;
            // Take custom values for the fade on if they are available.
            if (TransOn != 0)
                TransitionOnTime = TimeSpan.FromSeconds(TransOn);
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuCancel(null, out Selector) || input.IsMenuSelect(null, out Selector))
            {
                if (firstkey)
                {
                    printout = objectivetext.Length;
                    firstkey = false;
                }
                else
                {
                    ExitScreen();
                    engine.Gamecode.SpawnPlayer(Selector);
                    engine.allowPause = true;
                }
            }
        }

        public override void LoadContent()
        {
            instructionfont = ScreenManager.ContentManager.Load<SpriteFont>("Fonts/Franklin15Ital");
            levelinfofont = ScreenManager.ContentManager.Load<SpriteFont>("Fonts/Franklin14");
            largelevelinfofont = ScreenManager.ContentManager.Load<SpriteFont>("Fonts/Franklin22");
            textbackground1 = ScreenManager.ContentManager.Load<Texture2D>("Menu/level_ingame");
            textbackground2 = ScreenManager.ContentManager.Load<Texture2D>("Menu/level_ingame2");

            objectivetext = parseText(objectivetext, levelinfofont, textbackground2.Width);
            printedtext = "";

            if (instructions != null)
            {
                instructions = parseText(instructions, instructionfont, textbackground2.Width);
                if (instructionfont.MeasureString("a").X * instructions.Length / 2 < 350)
                    instructionsoffset = new Vector2(-(instructionfont.MeasureString("a").X * instructions.Length / 2), -20);
                else
                    instructionsoffset = new Vector2(-350, -20);
            }

            nameoffset = new Vector2(-(largelevelinfofont.MeasureString("a").X * nametext.Length / 2), -75);

            // No localization for this!
#if PSM
            bottomtext = "Press Square";
#else
            bottomtext = "Press Space";
#endif
            bottomtextoffset = new Vector2(-(instructionfont.MeasureString("a").X * bottomtext.Length / 2), 100);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            ScreenManager.SpriteBatch.Draw(textbackground2, ScreenManager.ScreenCenter - new Vector2(textbackground2.Width / 2, 90 + textbackground2.Height / 2), new Color(Color.White, TransitionAlpha));
            ScreenManager.SpriteBatch.DrawString(largelevelinfofont, nametext, ScreenManager.ScreenCenter + nameoffset, new Color(Color.White, TransitionAlpha));
            if (objectivetext.Length < 3)
            {
                if (instructions != null)
                    ScreenManager.SpriteBatch.DrawString(instructionfont, instructions, ScreenManager.ScreenCenter + instructionsoffset, new Color(Color.White, TransitionAlpha), 0f, Vector2.Zero, scale, SpriteEffects.None, 1f);
            }
            else
            {
                ScreenManager.SpriteBatch.DrawString(levelinfofont, printedtext, ScreenManager.ScreenCenter + new Vector2(-350, -165), new Color(Color.White, TransitionAlpha));
                if (instructions != null)
                {
                    ScreenManager.SpriteBatch.DrawString(instructionfont, instructions, ScreenManager.ScreenCenter + instructionsoffset, new Color(Color.White, TransitionAlpha), 0f, Vector2.Zero, scale, SpriteEffects.None, 1f);
                }
            }
            ScreenManager.SpriteBatch.End();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (ScreenState == ScreenState.Active)
            {
                scale += scaleIncrease;
                if (scale <= 1.0)
                    scaleIncrease = 0.0005f;
                if (scale >= 1.025)
                    scaleIncrease = -0.0005f;
                if (printout < objectivetext.Length + 1)
                {
                    printedtext = objectivetext.Substring(0, (int)printout);
                    printout += 0.35f;
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
