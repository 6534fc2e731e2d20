// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): Vector2, real math.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public Vector2(float value)
        {
            X = value;
            Y = value;
        }

        public static Vector2 Zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 One { get { return new Vector2(1f, 1f); } }
        public static Vector2 UnitX { get { return new Vector2(1f, 0f); } }
        public static Vector2 UnitY { get { return new Vector2(0f, 1f); } }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }

        public float LengthSquared()
        {
            return X * X + Y * Y;
        }

        public void Normalize()
        {
            float inv = 1f / Length();
            X *= inv;
            Y *= inv;
        }

        public static Vector2 Normalize(Vector2 v)
        {
            v.Normalize();
            return v;
        }

        public static void Normalize(ref Vector2 v, out Vector2 result)
        {
            result = Normalize(v);
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (a - b).Length();
        }

        public static void Distance(ref Vector2 a, ref Vector2 b, out float result)
        {
            result = (a - b).Length();
        }

        public static float DistanceSquared(Vector2 a, Vector2 b)
        {
            return (a - b).LengthSquared();
        }

        public static void DistanceSquared(ref Vector2 a, ref Vector2 b, out float result)
        {
            result = (a - b).LengthSquared();
        }

        public static float Dot(Vector2 a, Vector2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public static void Dot(ref Vector2 a, ref Vector2 b, out float result)
        {
            result = a.X * b.X + a.Y * b.Y;
        }

        public static Vector2 Add(Vector2 a, Vector2 b) { return a + b; }
        public static void Add(ref Vector2 a, ref Vector2 b, out Vector2 result) { result = a + b; }
        public static Vector2 Subtract(Vector2 a, Vector2 b) { return a - b; }
        public static void Subtract(ref Vector2 a, ref Vector2 b, out Vector2 result) { result = a - b; }
        public static Vector2 Multiply(Vector2 a, Vector2 b) { return a * b; }
        public static Vector2 Multiply(Vector2 a, float s) { return a * s; }
        public static void Multiply(ref Vector2 a, float s, out Vector2 result) { result = a * s; }
        public static Vector2 Divide(Vector2 a, float s) { return a / s; }
        public static Vector2 Negate(Vector2 a) { return -a; }
        public static void Negate(ref Vector2 a, out Vector2 result) { result = -a; }

        public static Vector2 Min(Vector2 a, Vector2 b)
        {
            return new Vector2(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));
        }

        public static Vector2 Max(Vector2 a, Vector2 b)
        {
            return new Vector2(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        public static Vector2 Clamp(Vector2 v, Vector2 min, Vector2 max)
        {
            return Min(Max(v, min), max);
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float amount)
        {
            return new Vector2(a.X + (b.X - a.X) * amount, a.Y + (b.Y - a.Y) * amount);
        }

        public static Vector2 Transform(Vector2 v, Matrix m)
        {
            return new Vector2(v.X * m.M11 + v.Y * m.M21 + m.M41, v.X * m.M12 + v.Y * m.M22 + m.M42);
        }

        public static void Transform(ref Vector2 v, ref Matrix m, out Vector2 result)
        {
            result = Transform(v, m);
        }

        public static Vector2 TransformNormal(Vector2 v, Matrix m)
        {
            return new Vector2(v.X * m.M11 + v.Y * m.M21, v.X * m.M12 + v.Y * m.M22);
        }

        public static void TransformNormal(ref Vector2 v, ref Matrix m, out Vector2 result)
        {
            result = TransformNormal(v, m);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
        public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator *(float s, Vector2 a) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator /(Vector2 a, Vector2 b) { return new Vector2(a.X / b.X, a.Y / b.Y); }
        public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public bool Equals(Vector2 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397); }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1}}}", X, Y);
        }
    }
}
