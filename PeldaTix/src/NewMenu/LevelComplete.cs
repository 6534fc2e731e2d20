/*
 * Runs a popup screen after a level ends. It shows a heading, a block of text lines that fade in
 * one after another, star ratings taken from numbers at the ends of lines, and an outro picture
 * for main-game levels. The constructor splits the text and parses the stars. LoadContent picks
 * the outro and centres the heading. Update advances the line fades and unlocks exit once the last
 * line shows. HandleInput saves the config once the screen is almost fully visible, then either
 * reveals all lines at once or leaves for the credits, the single-player menu or the arcade menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace PeldaTix.NewMenu
{
    class LevelComplete : GameScreen
    {
        string toptext;
        PlayerIndex Selector;
        float scale = 1;
        float scaleIncrease = 0.01f;
        int levelnumber;
        GameType gametype;
        bool lastlevel;
        bool allowexit;
        string[] lines;
        float offset1;
        List<float> LineAlphas;
        List<float> Stars;

        Texture2D star;
        Texture2D star_empty;
        Texture2D star_half;

        bool saved = false;

        public LevelComplete(GameType gametype, int levelnumber, string toptext, string maintext, bool lastlevel)
        {
            TransitionOnTime = TimeSpan.FromSeconds(4);
            TransitionOffTime = TimeSpan.FromSeconds(0.65);
            LineAlphas = new List<float>();
            Stars = new List<float>();
            // String.Split always returns at least one element, so lines, LineAlphas and Stars are
            // never empty. Update relies on this when it reads the last line.
            lines = maintext.Split('\n');

            for (int i = 0; i < lines.Length; i++)
            {
                LineAlphas.Add(0);
                float stars = 0;
                string[] split = lines[i].Split(' ');
                // When a line has more than one word and its last word parses as a float, that
                // number becomes the line's star count and is stripped from the text. Otherwise
                // the count stays 0 and no stars are drawn.
                if (split.Length > 1 && float.TryParse(split[split.Length - 1], out stars))
                {
                    // TrimEnd removes trailing characters found in the number's text, in any
                    // order. For "TOTAL SCORE: 7.5" it strips '5', '.' and '7' and leaves "TOTAL
                    // SCORE: ".
                    lines[i] = lines[i].TrimEnd(stars.ToString().ToCharArray());
                }
                Stars.Add(stars);
            }

            this.toptext = toptext;
            this.gametype = gametype;
            this.levelnumber = levelnumber;
            this.lastlevel = lastlevel;
            this.IsPopup = true;
        }

        public override void LoadContent()
        {
            // Main-game levels 1 to 12 each select a matching outro picture. Any other number
            // leaves currentOutro as it was, and non-main game types clear it.
            if (gametype == GameType.MAIN)
            {
                if (levelnumber == 1) {
                    ScreenManager.currentOutro = ScreenManager.outro1;
                } else if (levelnumber == 2) {
                    ScreenManager.currentOutro = ScreenManager.outro2;
                } else if (levelnumber == 3) {
                    ScreenManager.currentOutro = ScreenManager.outro3;
                } else if (levelnumber == 4) {
                    ScreenManager.currentOutro = ScreenManager.outro4;
                } else if (levelnumber == 5) {
                    ScreenManager.currentOutro = ScreenManager.outro5;
                } else if (levelnumber == 6)
                {
                    ScreenManager.currentOutro = ScreenManager.outro6;
                } else if (levelnumber == 7) {
                    ScreenManager.currentOutro = ScreenManager.outro7;
                } else if (levelnumber == 8) {
                    ScreenManager.currentOutro = ScreenManager.outro8;
                } else if (levelnumber == 9) {
                    ScreenManager.currentOutro = ScreenManager.outro9;
                } else if (levelnumber == 10) {
                    ScreenManager.currentOutro = ScreenManager.outro10;
                } else if (levelnumber == 11) {
                    ScreenManager.currentOutro = ScreenManager.outro11;
                } else if (levelnumber == 12)
                {
                    ScreenManager.currentOutro = ScreenManager.outro12;
                }
            }
            else
            {
                ScreenManager.currentOutro = null;
            }

            // Estimates half the heading's width as the width of "a" times the character count,
            // divided by 2. Draw subtracts this from the screen centre to centre the heading.
            offset1 = ScreenManager.fontlarge.MeasureString("a").X * toptext.Length / 2.0f;
        }

        public override void HandleInput(InputState input)
        {
            // Input is ignored until TransitionAlpha passes 250, so the screen has almost finished
            // fading in.
            if (TransitionAlpha > 250)
            {
                // The saved flag makes the save happen only once per screen. RequestSaveConfig
                // also pushes Steam stats.
                if (!saved)
                {
                    ScreenManager.LoadSaveConfig.GameCfg.FirstTime = false;
                    ScreenManager.LoadSaveConfig.RequestSaveConfig();
                    saved = true;
                }
                if (input.IsMenuCancel(null, out Selector) || input.IsMenuSelect(null, out Selector))
                {
                    // Before the last line has appeared, a press only raises every line to 0.95.
                    // That is above 0.9, so the next Update sets allowexit and the following press
                    // leaves.
                    if (allowexit)
                    {
                        ScreenManager.SoundBank.PlayCue("menu select_01");
                        // A last level goes to the credits video whatever the game type. Otherwise
                        // main-game levels return to the single-player screen and all other types
                        // return to the arcade screen over a background.
                        if (lastlevel)
                        {
                            LoadingScreen.Load(ScreenManager, false,
                                               Selector, new GameScreen[] { new PlayVideo("credits") });
                        }
                        else if (gametype == GameType.MAIN)
                        {
                            LoadingScreen.Load(ScreenManager, false,
                                               Selector, new GameScreen[] { new SinglePlayer(ScreenManager) });
                        }
                        else
                        {
                            LoadingScreen.Load(ScreenManager, false,
                                               null, new GameScreen[] { new BackgroundScreen(), new Arcade(ScreenManager, null) });
                        }
                    }
                    else
                    {
                        for (int i = 0; i < lines.Length; i++)
                        {
                            LineAlphas[i] = 0.95f;
                        }
                    }
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (this.ScreenState == ScreenState.Active)
            {
                // Scale climbs in steps of 0.01 until it reaches 1.025 or more, then bounces
                // between about 1.0 and 1.025 in steps of 0.0005 per update.
                scale += scaleIncrease;
                if (scale <= 1.0f)
                {
                    scaleIncrease = 0.0005f;

                }
                if (scale >= 1.025f)
                {
                    scaleIncrease = -0.0005f;
                }

                if (TransitionAlpha > 250)
                {
                    // Only the first line still at or below 0.9 gains 0.01 per update. Lines
                    // therefore brighten one at a time, each taking roughly 91 updates.
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (LineAlphas[i] <= 0.9f)
                        {
                            LineAlphas[i] += 0.01f;
                            break;
                        }
                    }
                }
                if (LineAlphas[lines.Length - 1] > 0.9f)
                {
                    allowexit = true;
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // Dims whatever is behind the popup to half the current transition alpha.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha / 2);
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.Additive);
            Vector2 position = ScreenManager.ScreenCenter;

            // For non-main types the heading sits 350 above centre and the text block moves up
            // 200. Main-game screens pin the heading to the top so the outro picture fits below
            // it.
            if (gametype != GameType.MAIN)
            {
                ScreenManager.SpriteBatch.DrawString(ScreenManager.fontlarge, toptext, new Vector2(ScreenManager.ScreenCenter.X - offset1, position.Y - 350), new Color(Color.White, TransitionAlpha));
                position.Y -= 200;
            }
            else
            {
                ScreenManager.SpriteBatch.DrawString(ScreenManager.fontlarge, toptext, new Vector2(ScreenManager.ScreenCenter.X - offset1, -10), new Color(Color.White, TransitionAlpha));
            }
            for (int i = 0; i < lines.Length; i++)
            {

                // Each line's alpha is capped by both the screen transition and its own fade-in
                // value.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, lines[i], position + new Vector2(-350, 120 + 40 * i), new Color(Color.White, Math.Min(TransitionAlpha / 255, LineAlphas[i])));
                if (Stars[i] != 0)
                {

                    star = ScreenManager.star;
                    star_empty = ScreenManager.star_empty;
                    star_half = ScreenManager.star_half;
                    // Rows 0 and 3 use the plus star textures, rows 1 and 2 the minus ones, and
                    // later rows the plain ones.
                    if (i == 0 || i == 3)
                    {
                        star = ScreenManager.star_plus;
                        star_half = ScreenManager.star_plus_half;
                    }
                    else if (i == 1 || i == 2)
                    {
                        star = ScreenManager.star_minus;
                        star_half = ScreenManager.star_minus_half;
                    }
                    else
                    {
                        star = ScreenManager.star;
                        star_half = ScreenManager.star_half;
                    }
                    int k = 0;
                    // Stars start just after the width of "TOTAL SCORE: " and are spaced 40 apart.
                    // With 7.5 stars, this loop draws 7 full stars in slots 0 to 6.
                    for (k = 0; k < (int)Stars[i]; k++)
                    {
                        ScreenManager.SpriteBatch.Draw(star, position + new Vector2(-350 + 40 * k + ScreenManager.Font.MeasureString("TOTAL SCORE: ").X, 128 + 40 * i), null, new Color(Color.White, Math.Min(TransitionAlpha / 255, LineAlphas[i])), 0.0f, Vector2.Zero, 0.7f, SpriteEffects.None, 0.0f);
                    }
                    // A fractional remainder adds a half star in the next slot; row 0 also draws
                    // an empty star underneath it when that slot is below 10. For 7.5 this fills
                    // slot 7 and moves k to 8.
                    if (Stars[i] > k)
                    {
                        if (i == 0 && k < 10)
                            ScreenManager.SpriteBatch.Draw(star_empty, position + new Vector2(-350 + 40 * k + ScreenManager.Font.MeasureString("TOTAL SCORE: ").X, 128 + 40 * i), null, new Color(Color.White, Math.Min(TransitionAlpha / 255, LineAlphas[i])), 0.0f, Vector2.Zero, 0.7f, SpriteEffects.None, 0.0f);
                        ScreenManager.SpriteBatch.Draw(star_half, position + new Vector2(-350 + 40 * k + ScreenManager.Font.MeasureString("TOTAL SCORE: ").X, 128 + 40 * i), null, new Color(Color.White, Math.Min(TransitionAlpha / 255, LineAlphas[i])), 0.0f, Vector2.Zero, 0.7f, SpriteEffects.None, 0.0f);
                        k++;
                    }
                    // Row 0 is padded with empty stars up to 10 slots, so 7.5 ends with empty
                    // stars in slots 8 and 9.
                    if (i == 0)
                    {
                        for (int m = k; m < 10; m++)
                        {
                            ScreenManager.SpriteBatch.Draw(star_empty, position + new Vector2(-350 + 40 * k + ScreenManager.Font.MeasureString("TOTAL SCORE: ").X, 128 + 40 * i), null, new Color(Color.White, Math.Min(TransitionAlpha / 255, LineAlphas[i])), 0.0f, Vector2.Zero, 0.7f, SpriteEffects.None, 0.0f);
                            k++;
                        }
                    }
                }
            }
            if (ScreenManager.currentOutro != null)
            {
                // Places the 1231 by 441 outro centred horizontally and lowered by a quarter of
                // the height beyond 728. A 1080-pixel-high screen gives an offset of 88.
                float videoOffset = (ScreenManager.ScreenHeight - 728) / 4;
                ScreenManager.SpriteBatch.Draw(ScreenManager.currentOutro, new Rectangle((int)(position.X - 615.0f), (30 + (int)(videoOffset)), 1231, 441), new Color(Color.White, TransitionAlpha));
            }
            base.Draw(gameTime);
            ScreenManager.SpriteBatch.End();
        }
    }
}
