// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): GraphicsDevice. The back buffer is a
// System.Drawing bitmap; SetRenderTarget switches drawing to a render target's bitmap; Present()
// shows the back buffer in the game window. Render states are kept as they are set; SpriteBatch reads two.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public MultiSampleType MultiSampleType { get; }
        public int MultiSampleQuality { get; }
        public RenderTargetUsage RenderTargetUsage;
    }

    public struct Viewport
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
    }

    public class RenderState
    {
        public RenderState()
        {
            ColorWriteChannels = ColorWriteChannels.All;
            SourceBlend = Blend.SourceAlpha;
        }

        public ColorWriteChannels ColorWriteChannels { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend;
        public BlendFunction BlendFunction;
        public bool SeparateAlphaBlendEnabled;
    }

    public class SamplerState
    {
        public TextureAddressMode AddressU;
        public TextureAddressMode AddressV;
    }

    public class SamplerStateCollection
    {
        private readonly SamplerState[] states = { new SamplerState(), new SamplerState(), new SamplerState(), new SamplerState() };

        public SamplerState this[int index]
        {
            get { return states[index]; }
        }
    }

    public class GraphicsDevice : IDisposable
    {
        private readonly GameWindow window;
        private Bitmap backBuffer;
        private RenderTarget2D renderTarget;

        internal GraphicsDevice(PresentationParameters presentationParameters, GameWindow window)
        {
            PresentationParameters = presentationParameters;
            RenderState = new RenderState();
            SamplerStates = new SamplerStateCollection();
            this.window = window;
            backBuffer = NewBitmap(presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
        }

        public PresentationParameters PresentationParameters { get; private set; }
        public RenderState RenderState { get; private set; }
        public SamplerStateCollection SamplerStates { get; private set; }
        public bool IsDisposed { get; private set; }

        /// <summary>The whole of the current target (back buffer or render target).</summary>
        public Viewport Viewport
        {
            get
            {
                Bitmap target = Target;
                Viewport viewport = new Viewport();
                viewport.Width = target.Width;
                viewport.Height = target.Height;
                return viewport;
            }
        }

        /// <summary>The bitmap drawing goes to now.</summary>
        internal Bitmap Target
        {
            get { return renderTarget != null ? renderTarget.Bitmap : backBuffer; }
        }

        internal static Bitmap NewBitmap(int width, int height)
        {
            return new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format32bppPArgb);
        }

        public void Clear(Color color)
        {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(Target))
            {
                g.Clear(System.Drawing.Color.FromArgb((int)color.PackedValue));
            }
        }

        /// <summary>Only the colour target exists here, so the depth and stencil values are ignored.</summary>
        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
            if ((options & ClearOptions.Target) != 0)
            {
                Clear(color);
            }
        }

        /// <summary>The game's render targets are made without a RenderTargetUsage, so they keep the
        /// default DiscardContents: what was drawn into one before is gone once it is set again.</summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            this.renderTarget = renderTarget;
            if (renderTarget != null)
            {
                Clear(Color.TransparentBlack);
            }
        }

        /// <summary>Copies the back buffer into the texture.</summary>
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(resolveTarget.Bitmap))
            {
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                g.DrawImageUnscaled(backBuffer, 0, 0);
            }
        }

        public void Present()
        {
            if (window != null)
            {
                window.Present(backBuffer);
            }
        }

        /// <summary>Gives the back buffer a new size (GraphicsDeviceManager.ApplyChanges).</summary>
        internal void Reset(int width, int height)
        {
            PresentationParameters.BackBufferWidth = width;
            PresentationParameters.BackBufferHeight = height;
            if (backBuffer.Width != width || backBuffer.Height != height)
            {
                backBuffer = NewBitmap(width, height);
            }
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
