using System;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using System.Diagnostics;
using Microsoft.Xna.Framework.Media;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// Screen that clears every other screen, loads the given screens while it shows intro slides,
    /// the level goal and a progress bar, then waits for a select or cancel press before starting
    /// the first of them.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        /// <summary>
        /// Alpha of the three blank overlays covering the intro slides. They fade one after
        /// another, so the second slide is only revealed once the first overlay reaches zero.
        /// </summary>
        byte ImageTran1 = 255;
        byte ImageTran2 = 255;
        byte ImageTran3 = 255;

        /// <summary>
        /// When false, nothing is drawn and the screen removes itself as soon as the load runs, so
        /// a fast menu-to-menu switch shows no loading frame.
        /// </summary>
        bool loadingIsSlow;
        bool otherScreensAreGone;
        bool loadfinished = false;
        float rotation;
        GameType gametype;
        PlayerIndex Selector;

        GameScreen[] screensToLoad;

        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;

        GraphicsDevice graphicsDevice;

        NetworkSession networkSession;
        IMessageDisplay messageDisplay;

        GameTime loadStartTime;
        TimeSpan loadAnimationTimer;

        /// <summary>
        /// Only a slow load gets a worker thread, graphics device and network session; for a fast
        /// load backgroundThread stays null and the thread branches in Update are skipped.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow, GameType gametype,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            this.gametype = gametype;


            this.TransitionOnTime = TimeSpan.FromSeconds(1f);
            this.TransitionOffTime = TimeSpan.FromSeconds(1f);

            if (loadingIsSlow)
            {
                backgroundThread = new Thread(BackgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);

                graphicsDevice = screenManager.GraphicsDevice;

                IServiceProvider services = screenManager.Game.Services;

                networkSession =
                    (NetworkSession)services.GetService(typeof(NetworkSession));

                messageDisplay = (IMessageDisplay)services.GetService(typeof(IMessageDisplay));
            }
        }

        /// <summary>
        /// Overload for the main game mode; otherwise the same as the overload that takes a
        /// GameType.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Every current screen is asked to transition off first. The load itself waits until
            // Draw sees this screen alone and active.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();
            {
                LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                                loadingIsSlow, GameType.MAIN,
                                                                screensToLoad);
                screenManager.AddScreen(loadingScreen, controllingPlayer);
            }
        }

        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                        PlayerIndex? controllingPlayer, GameType gametype,
                        params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();
            {
                LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                                loadingIsSlow, gametype,
                                                                screensToLoad);
                screenManager.AddScreen(loadingScreen, controllingPlayer);
            }
        }

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Runs once: loadfinished blocks a second load even though this screen stays up
            // afterwards, waiting for a key.
            if (otherScreensAreGone && !loadfinished)
            {
                if (backgroundThread != null)
                {
                    // The worker builds its GameTime from this frame's totals, so it has to be
                    // stored before the thread starts.
                    loadStartTime = gameTime;
                    backgroundThread.Start();
                }

                // A fast load removes itself before the new screens are added, so nothing is left
                // waiting for a key.
                if (!loadingIsSlow)
                    ScreenManager.RemoveScreen(this);
                if (loadingIsSlow)
                {
                    // Entity textures have to be loaded before the target screens are added,
                    // because adding a screen can load its content right away.
                    if (ScreenManager.entitytextureloadThread != null)
                        ScreenManager.entitytextureloadThread.Join();
                    
                }

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Brush textures are only joined after the screens were added, so adding the
                // screens overlaps with that load.
                if (loadingIsSlow)
                {
                    if (ScreenManager.brushtextureloadThread != null)
                        ScreenManager.brushtextureloadThread.Join();
                }
                

                // The load thread is finished, so make sure it's terminated while waiting
                // for the Update loop to be called.
                if (backgroundThread != null)
                {
                    // Set the exit event before Join; the worker loop only ends when WaitOne sees
                    // it, so Join alone would block forever.
                    backgroundThreadExit.Set();
                    backgroundThread.Join();
                }

                loadfinished = true;

               // The new screens were added after this one, so reversing the list moves this
               // screen to the other end of the draw and update order, over the level it has just
               // loaded.
               if (loadingIsSlow)
                    ScreenManager.screens.Reverse();

                // Once the load has finished, we use ResetElapsedTime to tell the game's
                // timing mechanism that we have just finished a very long frame, and that
                // it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }

        }

        public override void HandleInput(InputState input)
        {

            if (loadfinished)
            {
                // The Selector from the press is passed on to Begin as the player who starts the
                // level.
                if (input.IsMenuCancel(null, out Selector) || input.IsMenuSelect(null, out Selector))
                {
                    // Zeroing the overlays uncovers every slide at once for the fade-out.
                    ImageTran1 = 0;
                    ImageTran2 = 0; 
                    ImageTran3 = 0; 

                    ExitScreen();
                    // screensToLoad[0] has to exist and be the screen that takes Begin; null
                    // entries are only skipped when screens are added, not here.
                    screensToLoad[0].Begin(Selector);

                }

            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if (ScreenState == NewMenu.ScreenState.Active &&
                ScreenManager.GetScreens().Length == 1)
            {
                otherScreensAreGone = true;
            }

            if (loadingIsSlow)
            {

                // The gameplay screen takes a while to load, so we display a loading
                // message while that is going on, but the menus load very quickly, and
                // it would look silly if we flashed this up for just a fraction of a
                // second while returning from the game to the menus. This parameter
                // tells us how long the loading is going to take, so we know whether
                // to bother drawing the message.
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;
                string message = "Loading";

                // Center the text in the viewport.
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                Vector2 textPosition = (viewportSize - textSize) / 2;
                // Offset from the centre: 120 pixels left and 250 pixels down.
                textPosition -= new Vector2(120, -250);

                Color color = new Color(255, 255, 255, TransitionAlpha);
                // Capped at 100 so this colour never becomes more than about 40% opaque, even at
                // full transition alpha.
                Color color2 = new Color(255, 255, 255, (Math.Min(((byte)100), TransitionAlpha)));


                loadAnimationTimer += gameTime.ElapsedGameTime;

                // Five dots a second, wrapping every two seconds: 0.9 s gives 4 dots and 2.1 s
                // gives 0.
                int numDots = ((int)(loadAnimationTimer.TotalSeconds * 5)) % 10;
                if (!loadfinished)
                    rotation = (float)loadAnimationTimer.TotalSeconds;
                message += new string('.', numDots);

                ScreenManager.FadeBackBufferToBlack(TransitionAlpha);

        

                // Draw the text.
                spriteBatch.Begin();
                if (ScreenManager.currentIntro != null)
                {
                    spriteBatch.Draw(ScreenManager.currentIntro, new Rectangle(0, 0, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight), new Color(Color.White, TransitionAlpha));
                    // Overlays only start fading once the screen is almost fully faded in. At 3
                    // per frame each one takes 85 frames, and since 255 is a multiple of 3 the
                    // byte lands exactly on 0 without wrapping.
                    if (TransitionAlpha > 200)
                    {
                        if (ImageTran1 > 0)
                            ImageTran1 -= 3;
                        else if (ImageTran2 > 0)
                            ImageTran2 -= 3;
                        else if (ImageTran3 > 0)
                            ImageTran3 -= 3;
                    }

                    spriteBatch.DrawString(ScreenManager.menufont_large, ScreenManager.levelobjective, ScreenManager.levelobjective_spot, new Color(Color.White, TransitionAlpha));

                    spriteBatch.Draw(ScreenManager.currentIntro_blank, new Vector2(ScreenManager.intro_slide1.X, ScreenManager.intro_slide1.Y), ScreenManager.intro_slide1,
                                     new Color(Color.White, ImageTran1), 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    // An empty rectangle means the level has no such slide.
                    if (ScreenManager.intro_slide2 != Rectangle.Empty)
                        spriteBatch.Draw(ScreenManager.currentIntro_blank, new Vector2(ScreenManager.intro_slide2.X, ScreenManager.intro_slide2.Y), ScreenManager.intro_slide2,
                                            new Color(Color.White, ImageTran2), 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    if (ScreenManager.intro_slide3 != Rectangle.Empty)
                        spriteBatch.Draw(ScreenManager.currentIntro_blank, new Vector2(ScreenManager.intro_slide3.X, ScreenManager.intro_slide3.Y), ScreenManager.intro_slide3,
                                            new Color(Color.White, ImageTran3), 0, Vector2.Zero, 1f, SpriteEffects.None, 0);


                    if (loadfinished)
                        spriteBatch.DrawString(ScreenManager.fontlarge, Properties.Resources.PressSpaceToStart, new Vector2(ScreenManager.ScreenCenter.X - ScreenManager.fontlarge.MeasureString(Properties.Resources.PressSpaceToStart).X / 2, viewport.Height - 95), new Color(Color.White, TransitionAlpha));
                    else
                        spriteBatch.DrawString(ScreenManager.fontlarge, Properties.Resources.Loading, new Vector2(ScreenManager.ScreenCenter.X - ScreenManager.fontlarge.MeasureString(Properties.Resources.Loading).X / 2, viewport.Height - 95), new Color(Color.White, TransitionAlpha));



                }
                else
                {
                    spriteBatch.Draw(ScreenManager.loading, new Rectangle(0, 0, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight), new Color(Color.White, TransitionAlpha));
                    if (loadfinished)
                        spriteBatch.DrawString(ScreenManager.fontlarge, Properties.Resources.PressSpaceToStart, new Vector2(ScreenManager.ScreenCenter.X / 2 - ScreenManager.fontlarge.MeasureString(Properties.Resources.PressSpaceToStart).X / 2, ScreenManager.ScreenCenter.Y), new Color(Color.White, TransitionAlpha));
                    else
                        spriteBatch.DrawString(ScreenManager.fontlarge, Properties.Resources.Loading, new Vector2(ScreenManager.ScreenCenter.X / 2 - ScreenManager.fontlarge.MeasureString(Properties.Resources.Loading).X / 2, ScreenManager.ScreenCenter.Y), new Color(Color.White, TransitionAlpha));

                }


                if (!loadfinished)
                {

                    Vector2 pip_pos = new Vector2(ScreenManager.ScreenCenter.X - 512, viewport.Height - 120);
                    // One 10-pixel pip per percent, starting 512 pixels left of centre. The break
                    // stops after 102 pips even if LoadingPercent goes past 100.
                    for (int i = 0; i < screensToLoad[0].LoadingPercent; i++)
                    {
                        spriteBatch.Draw(ScreenManager.ingame_pip, pip_pos, Color.White);
                        pip_pos.X += 10;
                        if (i > 100)
                            break;
                    }
                }

                spriteBatch.End();
            }
        }



        /// <summary>
        /// Worker thread is constantly updating and rendering animations,
        /// to make sure the game does not appear to have locked up while
        /// it is loading new content.
        /// </summary>
        void BackgroundWorkerThread()
        {
            long previousTimestamp = Stopwatch.GetTimestamp();

            while (!backgroundThreadExit.WaitOne(1000 / 30))
            {
                GameTime gameTime = GetGameTime(ref previousTimestamp);

                DrawLoadAnimation(gameTime);

                UpdateNetworkSession();
            }
        }


        /// <summary>
        /// Works out the amount of time since the last animation update.
        /// </summary>
        GameTime GetGameTime(ref long previousTimestamp)
        {
            long currentTimestamp = Stopwatch.GetTimestamp();

            long timerFrequency = Stopwatch.Frequency;

            long deltaTimestamp = currentTimestamp - previousTimestamp;

            previousTimestamp = currentTimestamp;

            TimeSpan elapsedTime = TimeSpan.FromTicks(deltaTimestamp *
                                                      TimeSpan.TicksPerSecond /
                                                      timerFrequency);

            // The total is the load-start total plus only the last delta, not the whole time since
            // loading began.
            TimeSpan totalTime = loadStartTime.TotalRealTime + elapsedTime;

            return new GameTime(totalTime, elapsedTime, loadStartTime.TotalGameTime + elapsedTime, elapsedTime);
        }


        /// <summary>
        /// Draws the loading screen animation.
        /// </summary>
        void DrawLoadAnimation(GameTime gameTime)
        {
            if (graphicsDevice == null || graphicsDevice.IsDisposed)
                return;



            try
            {
                graphicsDevice.Clear(Color.Black);

                Draw(gameTime);

                this.ScreenManager.Bloom.DrawFullbrightScreen(gameTime);

                ScreenManager.GraphicsDevice.Clear(Color.Black);

                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.None);

                ScreenManager.SpriteBatch.Draw(ScreenManager.Bloom.finalTarget.GetTexture(), new Vector2(0, 0), Color.White);

                ScreenManager.SpriteBatch.End();

                if (messageDisplay != null)
                {
                    messageDisplay.Update(gameTime);
                    messageDisplay.Draw(gameTime);
                }

                graphicsDevice.Present();
            }
            catch
            {
                // Throw away any exceptions we might get. Even though we return
                // immediately if the device is lost, there is still a tiny timing
                // window where it could become invalidated while we are busy
                // drawing the load screen. If that happens, we don't want to
                // crash the background thread, which could bring down the whole
                // process. It is ok to skip a frame or two of animation while
                // losing the device, because we will resume normally as soon as
                // it gets recreated.
                graphicsDevice = null;
            }
        }


        /// <summary>
        /// Keep the network session alive while loading screens are active.
        /// </summary>
        void UpdateNetworkSession()
        {
            // An ended session is left alone; Update on it is not attempted.
            if (networkSession == null ||
                networkSession.SessionState == NetworkSessionState.Ended)
                return;

            try
            {
                networkSession.Update();
            }
            catch
            {
                // Again, throw away any exceptions, so the drawing thread cannot
                // crash the process, if we turn out to be out of sync with some
                // other thread that might be trying to dispose the session.
                networkSession = null;
            }
        }
    }
}
