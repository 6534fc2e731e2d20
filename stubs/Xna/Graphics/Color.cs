// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): Color, packed as A<<24 | R<<16 | G<<8 | B.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        private uint packedValue;

        public Color(byte r, byte g, byte b, byte a)
        {
            packedValue = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
        }

        public Color(byte r, byte g, byte b)
            : this(r, g, b, 255)
        {
        }

        public Color(float r, float g, float b, float a)
            : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a))
        {
        }

        public Color(Vector4 rgba)
            : this(rgba.X, rgba.Y, rgba.Z, rgba.W)
        {
        }

        public Color(Color rgb, byte a)
            : this(rgb.R, rgb.G, rgb.B, a)
        {
        }

        public Color(Color rgb, float a)
            : this(rgb.R, rgb.G, rgb.B, ToByte(a))
        {
        }

        private static byte ToByte(float value)
        {
            value = value * 255f;
            return (byte)(value < 0f ? 0f : (value > 255f ? 255f : value + 0.5f));
        }

        public byte R
        {
            get { return (byte)(packedValue >> 16); }
            set { packedValue = (packedValue & 0xFF00FFFF) | ((uint)value << 16); }
        }

        public byte G
        {
            get { return (byte)(packedValue >> 8); }
            set { packedValue = (packedValue & 0xFFFF00FF) | ((uint)value << 8); }
        }

        public byte B
        {
            get { return (byte)packedValue; }
            set { packedValue = (packedValue & 0xFFFFFF00) | value; }
        }

        public byte A
        {
            get { return (byte)(packedValue >> 24); }
            set { packedValue = (packedValue & 0x00FFFFFF) | ((uint)value << 24); }
        }

        public uint PackedValue
        {
            get { return packedValue; }
        }

        public Vector3 ToVector3()
        {
            return new Vector3(R / 255f, G / 255f, B / 255f);
        }

        public static bool operator ==(Color a, Color b) { return a.packedValue == b.packedValue; }
        public static bool operator !=(Color a, Color b) { return a.packedValue != b.packedValue; }
        public bool Equals(Color other) { return packedValue == other.packedValue; }
        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return packedValue.GetHashCode(); }

        private static Color Argb(uint value)
        {
            Color c = new Color();
            c.packedValue = value;
            return c;
        }

        public static Color TransparentBlack { get { return Argb(0x00000000); } }
        public static Color White { get { return Argb(0xFFFFFFFF); } }
        public static Color Black { get { return Argb(0xFF000000); } }
        public static Color Red { get { return Argb(0xFFFF0000); } }
        public static Color Green { get { return Argb(0xFF008000); } }
        public static Color Yellow { get { return Argb(0xFFFFFF00); } }
        public static Color Orange { get { return Argb(0xFFFFA500); } }
        public static Color DarkRed { get { return Argb(0xFF8B0000); } }
        public static Color CornflowerBlue { get { return Argb(0xFF6495ED); } }
    }
}
