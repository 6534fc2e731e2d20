/*
 * Abstract base for cameras, holding position, rotation, scale, tint and two transform matrices;
 * Pain and Update do nothing here unless a subclass overrides them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PeldaTix
{
	public abstract class Camera
	{
		public Engine engine;
		public Matrix Transform;

		public Matrix TransformNoScale;
		public Vector2 Position;
		public Vector4 Tint;
		public float Rotation;
		public float toSkew;
		public float Scale;
		public float ScaleVelocity;

		public virtual void Pain(float skew, float tint)
		{
		}
		public virtual void Update()
		{

		}
	}
}
