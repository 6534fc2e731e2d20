// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): Game, the fixed-step loop in a Windows Forms window.
// Run() opens the window and loops until Exit(); Tick() steps one frame without a window (tests).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Runs the frame loop. StartUp creates the device through the registered
    /// IGraphicsDeviceManager, opens the window if asked, and then Initialize sets up the
    /// components and the content. RunFrame sleeps until a full TargetElapsedTime has built up,
    /// then runs up to five fixed updates and one draw. Tick instead runs one update and draw of
    /// exactly TargetElapsedTime without reading the real clock. A component added after Initialize
    /// is initialized when it is added.
    /// </summary>
    public class Game : IDisposable
    {
        private const int MaxCatchUpUpdates = 5;

        private readonly GameComponentCollection components = new GameComponentCollection();
        private readonly GameServiceContainer services = new GameServiceContainer();
        private readonly GameWindow window = new GameWindow();
        private readonly Stopwatch clock = new Stopwatch();
        private bool started;
        private bool initialized;
        private bool exitRequested;
        private bool isMouseVisible;
        private TimeSpan lastClock;
        private TimeSpan pending;
        private TimeSpan totalRealTime;
        private TimeSpan totalGameTime;

        public Game()
        {
            Content = new ContentManager(services);
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromTicks(166667);
            components.ComponentAdded += delegate(object sender, GameComponentCollectionEventArgs e)
            {
                if (initialized)
                {
                    e.GameComponent.Initialize();
                }
            };
        }

        public GameComponentCollection Components { get { return components; } }
        public GameServiceContainer Services { get { return services; } }
        public ContentManager Content { get; set; }
        public GameWindow Window { get { return window; } }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }

        /// <summary>True while the window has the focus; always true without a window (tests).</summary>
        public bool IsActive { get { return window.IsActive; } }

        /// <summary>
        /// Unlike XNA's property, this one has no getter. The value is kept so that StartUp can
        /// apply it to a window that is opened later.
        /// </summary>
        public bool IsMouseVisible
        {
            set
            {
                isMouseVisible = value;
                window.SetMouseVisible(value);
            }
        }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = (IGraphicsDeviceService)services.GetService(typeof(IGraphicsDeviceService));
                return service == null ? null : service.GraphicsDevice;
            }
        }

        /// <summary>Opens the window and runs Update and Draw until Exit() or the window closes.</summary>
        public void Run()
        {
            if (!started)
            {
                StartUp(true);
            }
            clock.Restart();
            lastClock = TimeSpan.Zero;
            while (!exitRequested && window.Pump())
            {
                RunFrame();
            }
            UnloadContent();
            window.Close();
        }

        /// <summary>Steps one frame (one Update of TargetElapsedTime, then Draw); starts the game
        /// without a window first if it was never started.</summary>
        public void Tick()
        {
            if (!started)
            {
                StartUp(false);
            }
            Step(TargetElapsedTime, TargetElapsedTime, true);
        }

        /// <summary>Ends Run() after the current frame; never ends the process.</summary>
        public void Exit()
        {
            exitRequested = true;
        }

        public void ResetElapsedTime()
        {
            lastClock = clock.Elapsed;
            pending = TimeSpan.Zero;
        }

        protected virtual void Initialize()
        {
            initialized = true;
            foreach (IGameComponent component in new List<IGameComponent>(components))
            {
                component.Initialize();
            }
            if (GraphicsDevice != null)
            {
                LoadContent();
            }
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IUpdateable updateable in components.OfType<IUpdateable>().ToList())
            {
                if (updateable.Enabled)
                {
                    updateable.Update(gameTime);
                }
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            // OrderBy keeps components of equal order in the order they were added, as XNA does.
            foreach (IDrawable drawable in components.OfType<IDrawable>().OrderBy(d => d.DrawOrder).ToList())
            {
                if (drawable.Visible)
                {
                    drawable.Draw(gameTime);
                }
            }
        }

        /// <summary>Creates the device, opens the window if asked (once the back buffer size is
        /// known), then initializes the game and its components.</summary>
        private void StartUp(bool openWindow)
        {
            started = true;
            IGraphicsDeviceManager manager = (IGraphicsDeviceManager)services.GetService(typeof(IGraphicsDeviceManager));
            if (manager != null)
            {
                manager.CreateDevice();
            }
            if (openWindow)
            {
                window.Open();
                window.SetMouseVisible(isMouseVisible);
            }
            Initialize();
        }

        private void RunFrame()
        {
            TimeSpan real = clock.Elapsed - lastClock;
            if (IsFixedTimeStep && pending + real < TargetElapsedTime)
            {
                Thread.Sleep(Math.Max(1, (int)(TargetElapsedTime - pending - real).TotalMilliseconds));
                return;
            }
            lastClock += real;
            if (!IsFixedTimeStep)
            {
                Step(real, real, true);
                return;
            }
            pending += real;
            int updates = 0;
            while (pending >= TargetElapsedTime && updates < MaxCatchUpUpdates && !exitRequested)
            {
                pending -= TargetElapsedTime;
                updates++;
                Step(TargetElapsedTime, updates == 1 ? real : TimeSpan.Zero, false);
            }
            if (pending >= TargetElapsedTime)
            {
                pending = TimeSpan.Zero;
            }
            if (!exitRequested)
            {
                DrawFrame(new GameTime(totalRealTime, real, totalGameTime, TargetElapsedTime));
            }
        }

        private void Step(TimeSpan elapsedGame, TimeSpan elapsedReal, bool draw)
        {
            totalRealTime += elapsedReal;
            totalGameTime += elapsedGame;
            GameTime gameTime = new GameTime(totalRealTime, elapsedReal, totalGameTime, elapsedGame);
            Microsoft.Xna.Framework.Media.MediaPlayer.Update();
            Update(gameTime);
            if (draw && !exitRequested)
            {
                DrawFrame(gameTime);
            }
        }

        private void DrawFrame(GameTime gameTime)
        {
            Draw(gameTime);
            if (GraphicsDevice != null)
            {
                GraphicsDevice.Present();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            foreach (IDisposable disposable in components.OfType<IDisposable>().ToList())
            {
                disposable.Dispose();
            }
            Content.Unload();
            IDisposable manager = services.GetService(typeof(IGraphicsDeviceManager)) as IDisposable;
            if (manager != null)
            {
                manager.Dispose();
            }
            window.Close();
        }
    }
}
