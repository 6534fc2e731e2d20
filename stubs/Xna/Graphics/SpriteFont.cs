// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): SpriteFont, a System.Drawing font of a
// given pixel size, struck through for the game's "Strike" fonts (no font files are shipped).
using System;
using System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteFont
    {
        private static readonly System.Drawing.Graphics measure = System.Drawing.Graphics.FromImage(new Bitmap(1, 1));
        private readonly Font font;
        private readonly StringFormat format;

        internal SpriteFont(float pixelSize, bool strikeout)
        {
            font = new Font(FontFamily.GenericSansSerif, pixelSize, strikeout ? FontStyle.Strikeout : FontStyle.Regular, GraphicsUnit.Pixel);
            format = (StringFormat)StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            LineSpacing = (int)Math.Ceiling(font.GetHeight());
        }

        public int LineSpacing { get; private set; }

        public Vector2 MeasureString(string text)
        {
            // Null text gives Vector2.Zero here, where XNA throws ArgumentNullException; any
            // character is measured and drawn, where XNA throws for one the font lacks unless
            // DefaultCharacter is set.
            if (string.IsNullOrEmpty(text))
            {
                return Vector2.Zero;
            }
            string[] lines = text.Split('\n');
            float width = 0f;
            lock (measure)
            {
                foreach (string line in lines)
                {
                    width = Math.Max(width, measure.MeasureString(line.TrimEnd('\r'), font, PointF.Empty, format).Width);
                }
            }
            return new Vector2(width, lines.Length * LineSpacing);
        }

        internal void Draw(System.Drawing.Graphics graphics, string text, Brush brush)
        {
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                graphics.DrawString(lines[i].TrimEnd('\r'), font, brush, 0f, i * LineSpacing, format);
            }
        }
    }
}
