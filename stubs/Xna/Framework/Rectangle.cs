// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): Rectangle.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Rectangle : IEquatable<Rectangle>
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public static Rectangle Empty { get { return new Rectangle(); } }

        public int Right { get { return X + Width; } }
        public int Bottom { get { return Y + Height; } }

        public bool Contains(int x, int y)
        {
            return x >= X && x < X + Width && y >= Y && y < Y + Height;
        }

        public static bool operator ==(Rectangle a, Rectangle b)
        {
            return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        }

        public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }
        public bool Equals(Rectangle other) { return this == other; }
        public override bool Equals(object obj) { return obj is Rectangle && this == (Rectangle)obj; }
        /// <summary>
        /// Unlike XNA, ToString is not overridden, so it gives the type name rather than X, Y,
        /// Width and Height.
        /// </summary>
        public override int GetHashCode() { return X ^ (Y << 8) ^ (Width << 16) ^ (Height << 24); }
    }
}
