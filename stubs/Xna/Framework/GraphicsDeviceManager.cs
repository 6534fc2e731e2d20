// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): GraphicsDeviceManager; the device is a bitmap back
// buffer (see Graphics/GraphicsDevice.cs), the window takes the back buffer's size.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGraphicsDeviceManager
    {
        void CreateDevice();
    }

    public class GraphicsDeviceInformation
    {
        public GraphicsDeviceInformation()
        {
            PresentationParameters = new PresentationParameters();
        }

        public PresentationParameters PresentationParameters { get; set; }
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation graphicsDeviceInformation)
        {
            GraphicsDeviceInformation = graphicsDeviceInformation;
        }

        public GraphicsDeviceInformation GraphicsDeviceInformation { get; private set; }
    }

    public class GraphicsDeviceManager : IGraphicsDeviceService, IGraphicsDeviceManager, IDisposable
    {
        private readonly Game game;
        private GraphicsDevice device;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            game.Services.AddService(typeof(IGraphicsDeviceManager), this);
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

        public GraphicsDevice GraphicsDevice { get { return device; } }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }

        public void CreateDevice()
        {
            GraphicsDeviceInformation info = new GraphicsDeviceInformation();
            info.PresentationParameters.BackBufferWidth = PreferredBackBufferWidth;
            info.PresentationParameters.BackBufferHeight = PreferredBackBufferHeight;
            if (PreparingDeviceSettings != null)
            {
                PreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(info));
            }
            device = new GraphicsDevice(info.PresentationParameters, game.Window);
            game.Window.SetClientSize(info.PresentationParameters.BackBufferWidth, info.PresentationParameters.BackBufferHeight);
            game.Window.SetFullScreen(IsFullScreen);
        }

        /// <summary>Resizes the back buffer (and the window) to the preferred size.</summary>
        public void ApplyChanges()
        {
            if (device == null)
            {
                return;
            }
            // The reset uses the preferred sizes directly and raises no PreparingDeviceSettings,
            // so sizes a handler sets apply only in CreateDevice; XNA raises that event again when
            // ApplyChanges resets the device.
            device.Reset(PreferredBackBufferWidth, PreferredBackBufferHeight);
            game.Window.SetClientSize(PreferredBackBufferWidth, PreferredBackBufferHeight);
            game.Window.SetFullScreen(IsFullScreen);
        }

        public void ToggleFullScreen()
        {
            IsFullScreen = !IsFullScreen;
            ApplyChanges();
        }

        public void Dispose()
        {
            if (device != null)
            {
                device.Dispose();
            }
        }
    }
}
