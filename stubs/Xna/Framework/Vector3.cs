// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): Vector3.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3(Vector2 xy, float z)
        {
            X = xy.X;
            Y = xy.Y;
            Z = z;
        }

        public Vector3(float value)
        {
            X = value;
            Y = value;
            Z = value;
        }

        public static Vector3 One { get { return new Vector3(1f); } }
    }
}
