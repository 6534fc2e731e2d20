// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): SpriteBatch, drawing at once with
// System.Drawing on the device's current target. Textures are tinted by colour and alpha;
// Additive uses the brightness as alpha (black adds nothing); None copies. A multiply set through
// RenderState (SourceBlend = DestinationColor) and alpha-only writes are left out.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch
    {
        private readonly System.Drawing.Drawing2D.Matrix batchTransform = new System.Drawing.Drawing2D.Matrix();
        private readonly System.Drawing.Drawing2D.Matrix spriteTransform = new System.Drawing.Drawing2D.Matrix();
        private readonly SolidBrush brush = new SolidBrush(System.Drawing.Color.White);
        private System.Drawing.Graphics graphics;
        private SpriteBlendMode blendMode;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public void Begin()
        {
            Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Matrix.Identity);
        }

        public void Begin(SpriteBlendMode blendMode)
        {
            Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None, Matrix.Identity);
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            Begin(blendMode, sortMode, stateMode, Matrix.Identity);
        }

        /// <summary>
        /// sortMode, stateMode and every layerDepth are ignored: each sprite is drawn the moment
        /// Draw is called, in call order, whereas XNA holds Deferred and sorted batches until End,
        /// orders them by mode and depth, and restores saved device states for SaveState.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
        {
            if (graphics != null)
            {
                throw new InvalidOperationException("End must be called before Begin.");
            }
            this.blendMode = blendMode;
            GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            GraphicsDevice.RenderState.DestinationBlend = blendMode == SpriteBlendMode.Additive ? Blend.One : Blend.InverseSourceAlpha;
            batchTransform.Reset();
            // Only the 2D affine entries of transformMatrix (M11, M12, M21, M22, M41, M42) are
            // kept, so its depth and perspective entries have no effect here; XNA applies the
            // whole matrix.
            using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix(transformMatrix.M11, transformMatrix.M12, transformMatrix.M21, transformMatrix.M22, transformMatrix.M41, transformMatrix.M42))
            {
                batchTransform.Multiply(m);
            }
            graphics = System.Drawing.Graphics.FromImage(GraphicsDevice.Target);
            graphics.CompositingMode = blendMode == SpriteBlendMode.None ? CompositingMode.SourceCopy : CompositingMode.SourceOver;
            graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            graphics.PixelOffsetMode = PixelOffsetMode.Half;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        }

        public void End()
        {
            if (graphics == null)
            {
                throw new InvalidOperationException("Begin must be called before End.");
            }
            graphics.Dispose();
            graphics = null;
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            DrawCore(texture, position.X, position.Y, null, color, 0f, Vector2.Zero, 1f, 1f, SpriteEffects.None);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            DrawCore(texture, position.X, position.Y, sourceRectangle, color, rotation, origin, scale, scale, effects);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Draw(texture, destinationRectangle, null, color, 0f, Vector2.Zero, SpriteEffects.None, 0f);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            // An empty source gives an endless scale here; DrawCore draws nothing for it.
            Rectangle source = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
            DrawCore(texture, destinationRectangle.X, destinationRectangle.Y, source, color, rotation, origin,
                (float)destinationRectangle.Width / source.Width, (float)destinationRectangle.Height / source.Height, effects);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            DrawTextCore(spriteFont, text, position, color, 0f, Vector2.Zero, 1f, 1f);
        }

        /// <summary>
        /// effects and layerDepth are ignored here, so text asked to be flipped is drawn unflipped,
        /// unlike XNA.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            DrawTextCore(spriteFont, text, position, color, rotation, origin, scale, scale);
        }

        /// <summary>False for draws this stand-in leaves out: invisible ones and the blends it cannot do.</summary>
        private bool Visible(Color color)
        {
            if (graphics == null)
            {
                throw new InvalidOperationException("Begin must be called before Draw.");
            }
            return (color.A != 0 || blendMode == SpriteBlendMode.None)
                && GraphicsDevice.RenderState.SourceBlend != Blend.DestinationColor
                && GraphicsDevice.RenderState.ColorWriteChannels != ColorWriteChannels.Alpha;
        }

        /// <summary>Sets the transform for a sprite: the batch matrix, then position, rotation,
        /// scale and origin (in source pixels), as XNA places a sprite. A sprite squashed to
        /// nothing (or placed at NaN) leaves a transform GDI+ refuses, and is not drawn.</summary>
        private void Place(float x, float y, float rotation, Vector2 origin, float scaleX, float scaleY)
        {
            spriteTransform.Reset();
            spriteTransform.Multiply(batchTransform);
            spriteTransform.Translate(x, y);
            if (rotation != 0f)
            {
                spriteTransform.Rotate(MathHelper.ToDegrees(rotation));
            }
            spriteTransform.Scale(scaleX, scaleY);
            spriteTransform.Translate(-origin.X, -origin.Y);
        }

        private void DrawCore(Texture2D texture, float x, float y, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scaleX, float scaleY, SpriteEffects effects)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            if (!Visible(color))
            {
                return;
            }
            Rectangle source = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
            if (source.Width == 0 || source.Height == 0)
            {
                return;
            }
            Place(x, y, rotation, origin, scaleX, scaleY);
            if ((effects & SpriteEffects.FlipHorizontally) != 0)
            {
                spriteTransform.Translate(source.Width, 0f);
                spriteTransform.Scale(-1f, 1f);
            }
            if ((effects & SpriteEffects.FlipVertically) != 0)
            {
                spriteTransform.Translate(0f, source.Height);
                spriteTransform.Scale(1f, -1f);
            }
            if (!spriteTransform.IsInvertible)
            {
                return;
            }
            graphics.Transform = spriteTransform;
            RectangleF area = new RectangleF(0f, 0f, source.Width, source.Height);
            if (texture.PlainWhite)
            {
                // A placeholder has no art: a faint fill and a thin outline in its tint, so that
                // full-screen panels don't hide what is drawn over them.
                brush.Color = System.Drawing.Color.FromArgb(color.A / 5, color.R, color.G, color.B);
                graphics.FillRectangle(brush, area);
                using (Pen pen = new Pen(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B), 0f))
                {
                    graphics.DrawRectangle(pen, 0, 0, area.Width, area.Height);
                }
                return;
            }
            bool inside = source.X >= 0 && source.Y >= 0 && source.Right <= texture.Width && source.Bottom <= texture.Height;
            using (ImageAttributes attributes = Tint(color))
            {
                if (inside)
                {
                    graphics.DrawImage(texture.Bitmap, new System.Drawing.Rectangle(0, 0, source.Width, source.Height),
                        source.X, source.Y, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
                }
                else
                {
                    // A source reaching past the texture repeats it (the game sets Wrap for those).
                    using (TextureBrush tiles = new TextureBrush(texture.Bitmap, new System.Drawing.Rectangle(0, 0, texture.Width, texture.Height), attributes))
                    {
                        // Tiling here ignores the device's SamplerStates; XNA follows AddressU and
                        // AddressV, so under Clamp it would repeat the edge texels instead of the
                        // whole texture.
                        tiles.WrapMode = WrapMode.Tile;
                        tiles.TranslateTransform(-source.X, -source.Y);
                        graphics.FillRectangle(tiles, area);
                    }
                }
            }
        }

        /// <summary>The colour matrix for a tint, or null when the texture is drawn as it is.</summary>
        private ImageAttributes Tint(Color color)
        {
            bool additive = blendMode == SpriteBlendMode.Additive;
            if (color == Color.White && !additive)
            {
                return null;
            }
            float r = color.R / 255f, g = color.G / 255f, b = color.B / 255f, a = color.A / 255f;
            ColorMatrix matrix = new ColorMatrix();
            matrix.Matrix00 = r;
            matrix.Matrix11 = g;
            matrix.Matrix22 = b;
            matrix.Matrix33 = a;
            if (additive)
            {
                matrix.Matrix03 = r * a / 3f;
                matrix.Matrix13 = g * a / 3f;
                matrix.Matrix23 = b * a / 3f;
                matrix.Matrix33 = 0f;
            }
            ImageAttributes attributes = new ImageAttributes();
            attributes.SetColorMatrix(matrix);
            return attributes;
        }

        private void DrawTextCore(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scaleX, float scaleY)
        {
            // Null or empty text draws nothing here, and a null font fails only once the text is
            // not empty; XNA throws ArgumentNullException for a null font or text.
            if (!Visible(color) || string.IsNullOrEmpty(text))
            {
                return;
            }
            Place(position.X, position.Y, rotation, origin, scaleX, scaleY);
            if (!spriteTransform.IsInvertible)
            {
                return;
            }
            graphics.Transform = spriteTransform;
            brush.Color = System.Drawing.Color.FromArgb((int)color.PackedValue);
            spriteFont.Draw(graphics, text, brush);
        }
    }
}
