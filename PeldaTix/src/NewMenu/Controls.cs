/*
 * Popup screen that shows a controls picture, chosen by whether the saved config enables the
 * gamepad, and fades it in and out over one second. Pressing cancel or select closes it and opens
 * an options screen: MainOptions when no Engine was given, otherwise Options. Draw centres the
 * picture, shifts it sideways by offset, and can darken the screens beneath it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace PeldaTix.NewMenu {
    class Controls : GameScreen
    {
        NetworkSession networkSession;
        private Engine engine;
        /// <summary>
        /// Set by the input checks to the player whose press closed the screen, then passed on as
        /// the controlling player of the next screen.
        /// </summary>
        PlayerIndex Selector;

        Texture2D controls;
        int offset;
        bool fadeback;
        float scale;

        public Controls(Engine engine, NetworkSession networkSession, int offset, bool fadeback)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);

            this.networkSession = networkSession;
            this.engine = engine;
            this.offset = offset;
            this.fadeback = fadeback;

            IsPopup = true;
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuCancel(null, out Selector) ||
                             input.IsMenuSelect(null,out Selector))
            {
                this.ExitScreen();
                // With no Engine, MainOptions is built from the ScreenManager instead.
                if(engine == null) {
                    this.ScreenManager.AddScreen(new MainOptions(this.ScreenManager, networkSession), Selector);
                } else {
                    this.ScreenManager.AddScreen(new Options(engine, networkSession), Selector);
                }
            }
            }

        public override void LoadContent()
        {
           
            scale = 1;
            if (this.ScreenManager.LoadSaveConfig.GameCfg.GamePad)
            { controls = this.ScreenManager.ContentManager.Load<Texture2D>(@"Menu/controls-xbox"); }
            else
            { controls = this.ScreenManager.ContentManager.Load<Texture2D>(@"Menu/controls"); }
        }

        public override void Draw(GameTime gameTime)
        {
            if (fadeback)
            {
                // Darkening follows two thirds of TransitionAlpha, so the backdrop dims as this
                // screen fades in and lightens as it leaves.
                this.ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            }

            this.ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // The top-left corner is ScreenCenter minus half the texture size times scale, plus
            // offset. For example, an 800x600 picture at scale 1 with centre (640,360) and offset
            // 0 lands at (240,60). The half sizes use integer division.
            this.ScreenManager.SpriteBatch.Draw(controls, this.ScreenManager.ScreenCenter-
                                                               new Vector2(controls.Width / 2, controls.Height / 2) * scale + new Vector2(offset, 0),
                                                               null, new Color(Color.White, TransitionAlpha), 0,
                                                               Vector2.Zero, scale, SpriteEffects.None, 0);

            this.ScreenManager.SpriteBatch.End();
        }
    }
}
