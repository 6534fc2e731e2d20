using System;
using Microsoft.Xna.Framework.Graphics;
using PeldaTix;
using Microsoft.Xna.Framework;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// Base for menu screens: each starts in TransitionOn with its position at 1, so its first
    /// updates fade it in from nothing.
    /// </summary>
    public abstract class GameScreen
    {
        private TimeSpan transitionOnTime = TimeSpan.Zero;
        private TimeSpan transitionOffTime = TimeSpan.Zero;
        /// <summary>
        /// Starts at 1 (fully off) so a newly added screen begins transparent, not at full alpha.
        /// </summary>
        private float transitionPosition = 1;
        public SpriteFont leveltitlefont;
        public SpriteFont largelevelinfofont;
        public SpriteFont smallinfofont;
        public SpriteFont levelinfofont;
        public SpriteFont instructionfont;
        public string LoadingStatus;
        public string LoadingStatus2;
        public float LoadingPercent;
        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }

        /// <summary>
        /// Indicates how long the screen takes to
        /// transition on when it is activated.
        /// </summary>
        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        /// <summary>
        /// Indicates how long the screen takes to
        /// transition off when it is deactivated.
        /// </summary>
        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        /// <summary>
        /// Gets the current position of the screen transition, ranging
        /// from zero (fully active, no transition) to one (transitioned
        /// fully off to nothing).
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }

        /// <summary>
        /// Gets the current alpha of the screen transition, ranging
        /// from 255 (fully active, no transition) to 0 (transitioned
        /// fully off to nothing).
        /// </summary>
        public byte TransitionAlpha
        {
            // Worked number: position 0.25 gives 255 - 63.75 = 191.25, which the byte cast
            // truncates to 191.
            get { return (byte)(255 - TransitionPosition * 255); }
        }
        private bool isPopup = false;

        private ScreenState screenState = ScreenState.TransitionOn;
        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }

        private bool isExiting = false;
        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set { isExiting = value; }
        }


        public bool IsActive
        {
            get
            {
                // False while another screen has focus, even during this screen's own fade-in.
                return !otherScreenHasFocus &&
                       (screenState == ScreenState.TransitionOn ||
                        screenState == ScreenState.Active);
            }
        }
        private ScreenManager screenManager;
        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }


        public bool otherScreenHasFocus;

        private PlayerIndex? controllingPlayer;
        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }

        public virtual void Initialize()
        {

        }
        public virtual void LoadContent()
        {

        }


        public virtual void UnloadContent()
        {

        }


        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Stored each frame so IsActive reflects the focus passed in by the caller.
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                // If the screen is going away to die, it should transition off.
                screenState = ScreenState.TransitionOff;

                // An exiting screen is removed only once its position reaches 1. Until then it
                // keeps drawing while it fades.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Active;

                }
            }
        }


        public virtual void Begin(PlayerIndex Selector)
        {

        }


        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration finishes the whole transition in one step and avoids dividing by
            // zero. Example: a 16.67 ms frame against a 3 s fade gives a delta of about 0.0056, or
            // roughly 180 frames.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                          time.TotalMilliseconds);

            // Update the transition position.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                // The last step can overshoot, for example to 1.004. Clamping keeps the position
                // in 0..1 so TransitionAlpha stays within 0..255.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }


        public virtual void HandleInput(InputState input)
        {

        }


        public virtual void Draw(GameTime gameTime)
        {

        }


        public virtual void ExitScreen()
        {
            // With no fade-off time the screen is removed during this call rather than on a later
            // Update.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                isExiting = true;
            }
        }
        /// <summary>
        /// Wraps text at spaces so each line measures within width. The token "%$" forces a line
        /// break. A word wider than width still gets a line of its own, and every word keeps a
        /// trailing space.
        /// </summary>
        public string parseText(string text, SpriteFont font, float width)
        {
            string txt2 = string.Empty;
            string txt1 = string.Empty;
            string[] words = text.Split(' ');

            foreach (string word in words)
            {
                if (word.Equals("%$"))
                {
                    // Flushes the current line even when it is empty, so "%$ %$" yields blank
                    // lines.
                    txt1 = txt1 + txt2 + '\n';
                    txt2 = string.Empty;
                }
                else
                {
                    if (font.MeasureString(txt2 + word).Length() > width)
                    {
                        txt1 = txt1 + txt2 + '\n';
                        txt2 = string.Empty;
                    }

                    txt2 = txt2 + word + ' ';



                }
            }
            return txt1 + txt2;
        }
    }
}
