// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): Texture2D, RenderTarget2D and
// ResolveTexture2D, each held as a premultiplied-alpha System.Drawing bitmap. Pixel data in
// GetData/SetData is the XNA Color layout (A<<24 | R<<16 | G<<8 | B, straight alpha).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture2D : IDisposable
    {
        /// <summary>
        /// numberLevels, usage and format are ignored: every texture is one 32-bit bitmap without
        /// mipmaps.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : this(GraphicsDevice.NewBitmap(width, height), false)
        {
        }

        /// <summary>A plain white texture (placeholder art), made without a device.</summary>
        internal Texture2D(int width, int height)
            : this(GraphicsDevice.NewBitmap(width, height), true)
        {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(Bitmap))
            {
                g.Clear(System.Drawing.Color.White);
            }
        }

        internal Texture2D(Bitmap bitmap, bool plainWhite)
        {
            Bitmap = bitmap;
            PlainWhite = plainWhite;
        }

        internal Bitmap Bitmap { get; private set; }

        /// <summary>True while every texel is opaque white, so drawing it can fill instead.</summary>
        internal bool PlainWhite { get; private set; }

        public string Name { get; set; }
        public int Width { get { return Bitmap.Width; } }
        public int Height { get { return Bitmap.Height; } }

        public void GetData<T>(T[] data) where T : struct
        {
            int[] pixels = new int[Width * Height];
            BitmapData locked = Bitmap.LockBits(new System.Drawing.Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
            Marshal.Copy(locked.Scan0, pixels, 0, pixels.Length);
            Bitmap.UnlockBits(locked);
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Unpremultiply(pixels[i]);
            }
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                // An array of the wrong size is not rejected: only the pixels both hold are
                // copied, and SetData leaves the rest transparent black; XNA throws for a size
                // that does not match.
                Marshal.Copy(pixels, 0, handle.AddrOfPinnedObject(), Math.Min(pixels.Length, data.Length * Marshal.SizeOf(typeof(T)) / 4));
            }
            finally
            {
                handle.Free();
            }
        }

        public void SetData<T>(T[] data) where T : struct
        {
            int[] pixels = new int[Width * Height];
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(handle.AddrOfPinnedObject(), pixels, 0, Math.Min(pixels.Length, data.Length * Marshal.SizeOf(typeof(T)) / 4));
            }
            finally
            {
                handle.Free();
            }
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Premultiply(pixels[i]);
            }
            BitmapData locked = Bitmap.LockBits(new System.Drawing.Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
            Marshal.Copy(pixels, 0, locked.Scan0, pixels.Length);
            Bitmap.UnlockBits(locked);
            PlainWhite = false;
        }

        private static int Premultiply(int argb)
        {
            uint p = (uint)argb, a = p >> 24;
            if (a == 255)
            {
                return argb;
            }
            // Storing premultiplied loses precision that XNA keeps: straight red 1 at alpha 128
            // becomes 1*128/255 = 0, so GetData later reads red 0.
            uint r = ((p >> 16) & 255) * a / 255, g = ((p >> 8) & 255) * a / 255, b = (p & 255) * a / 255;
            return (int)((a << 24) | (r << 16) | (g << 8) | b);
        }

        private static int Unpremultiply(int argb)
        {
            uint p = (uint)argb, a = p >> 24;
            if (a == 255 || a == 0)
            {
                return argb;
            }
            uint r = Math.Min(255u, ((p >> 16) & 255) * 255 / a), g = Math.Min(255u, ((p >> 8) & 255) * 255 / a), b = Math.Min(255u, (p & 255) * 255 / a);
            return (int)((a << 24) | (r << 16) | (g << 8) | b);
        }

        /// <summary>The bitmap is left to the garbage collector: a texture may still be drawn
        /// after its content manager unloaded it.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>A texture the back buffer is copied into (GraphicsDevice.ResolveBackBuffer).</summary>
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels, TextureUsage.None, format)
        {
        }
    }

    /// <summary>A bitmap drawn into while it is the device's target; GetTexture shares it.</summary>
    public class RenderTarget2D
    {
        private readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            texture = new Texture2D(GraphicsDevice.NewBitmap(width, height), false);
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
            : this(graphicsDevice, width, height, numberLevels, format)
        {
        }

        internal Bitmap Bitmap { get { return texture.Bitmap; } }

        public int Height { get { return texture.Height; } }

        public Texture2D GetTexture()
        {
            return texture;
        }
    }
}
