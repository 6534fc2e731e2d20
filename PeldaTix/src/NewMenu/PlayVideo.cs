/*
 * Plays one named Video asset full-screen through the ScreenManager's shared video player, pausing
 * music while it runs. Update starts playback once and exits the screen when the player reports
 * Stopped; a cancel press can also leave early after a confirmation. On exit the screen resumes
 * music, stops the player and adds the next screens based on the video name. An exception thrown
 * while exiting is written to a log file as XML instead of propagating.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// Class for videoing stuff on the menu.
    /// </summary>
    class PlayVideo : GameScreen
    {
        #region Fields

        /// <summary>
        /// Holds the last frame taken from the player; Draw reuses it whenever the player is
        /// stopped.
        /// </summary>
        private Texture2D videoTexture;
        /// <summary>
        /// This is set once Play has been called, so Update starts the video only once.
        /// </summary>
        private bool playing; 
        private Video CurrentVideo;
        PlayerIndex Selector;
        
        private string videoname;

        /// <summary>
        /// ExitScreen sets this first, so Draw stops drawing the video immediately.
        /// </summary>
        bool isExiting;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayVideo(string videoname)
        {
            this.videoname = videoname;

            TransitionOnTime = TimeSpan.FromSeconds(0.0);
        }


        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            // Cancel only pushes a confirmation box and nothing here pauses the player; the screen
            // leaves only when Accepted calls ExitScreen.
            if (input.IsMenuCancel(null, out Selector))
            {
                MessageBoxScreen confirmexitMessageBox = new MessageBoxScreen("Skip video?");
                confirmexitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

                ScreenManager.AddScreen(confirmexitMessageBox, null);
            }
        }

        private void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {

            try
            {

                ExitScreen();
            }
            catch (Exception s)
            {
                #region log exception

                // The file name varies only by the current millisecond (0 to 999), so names can
                // repeat. Any existing file of that name is deleted first so that OpenOrCreate
                // starts from an empty file.
                string logfile = "Content\\Logs\\IntoMenuError_" + DateTime.Now.Millisecond.ToString() + ".log";

                System.IO.FileInfo info = new System.IO.FileInfo(logfile);
                info.Delete();

                System.IO.FileStream file = System.IO.File.Open(logfile,
                    System.IO.FileMode.OpenOrCreate);

                // The exception text is written as a single XML string element.
                XmlSerializer ser = new XmlSerializer(typeof(string));

                ser.Serialize(file, s.ToString());

                // close the file!     
                file.Close();
                #endregion
            }
        }

        #endregion

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            CurrentVideo = ScreenManager.ContentManager.Load<Video>(videoname);
            // The music MediaPlayer is paused here, and ExitScreen resumes it.
            MediaPlayer.Pause();
            base.LoadContent();
        }

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The video starts on the first Update that finds the player stopped, and playing
            // stays true for the life of this screen.
            if (!playing && ScreenManager.videoplayer.State == MediaState.Stopped)
            {
                ScreenManager.videoplayer.IsLooped = false;
                ScreenManager.videoplayer.Play(CurrentVideo);
                playing = true;
            }

            if (ScreenManager.videoplayer.State == MediaState.Stopped)
            {
                try
                {
                    ExitScreen();
                }
                catch (Exception exc)
                {
                    #region log exception

                    string logfile = "Content\\Logs\\IntoMenuError_" + DateTime.Now.Millisecond.ToString() + ".log";

                    System.IO.FileInfo info = new System.IO.FileInfo(logfile);
                    info.Delete();

                    System.IO.FileStream file = System.IO.File.Open(logfile,
                        System.IO.FileMode.OpenOrCreate);

                    XmlSerializer ser = new XmlSerializer(typeof(string));

                    ser.Serialize(file, exc.ToString());

                    // close the file!     
                    file.Close();
                    #endregion
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void ExitScreen()
        {
            isExiting = true;
            // Music is resumed and the player stopped before the base exit, and the follow-up
            // screens are added only afterwards.
            MediaPlayer.Resume();
            ScreenManager.videoplayer.Stop();
            base.ExitScreen();
            // The intro hands over to the background and splash screens. Any other video loads the
            // menu song only when the Soundtrack setting is on, then adds a new SinglePlayer
            // screen.
            if (videoname != "intro")
            {
                if (ScreenManager.LoadSaveConfig.GameCfg.Soundtrack)
                {
                    ScreenManager.Soundtrack.LoadSong("menu");
                }
                
                ScreenManager.AddScreen(new SinglePlayer(ScreenManager), null);
            }
            else
            {
                ScreenManager.AddScreen(new BackgroundScreen(), null);
                ScreenManager.AddScreen(new SplashStart(), null);
            }
                
        }

        public override void Draw(GameTime gameTime)
        {
            if (isExiting)
                return;

            // A new texture is fetched only while the player is not stopped, and nothing is drawn
            // until a first frame exists.
            if (ScreenManager.videoplayer.State != MediaState.Stopped)
            {
                videoTexture = ScreenManager.videoplayer.GetTexture();
            }

            Rectangle screen;
            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            // The frame is stretched to the whole viewport with no aspect correction.
            screen = new Rectangle(vp.X, ScreenManager.GraphicsDevice.Viewport.Y, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);
            if(videoTexture != null)
            {
                ScreenManager.SpriteBatch.Begin();
                ScreenManager.SpriteBatch.Draw(videoTexture, screen, Color.White);
                ScreenManager.SpriteBatch.End();
            }
        }
        #endregion
    }
}
