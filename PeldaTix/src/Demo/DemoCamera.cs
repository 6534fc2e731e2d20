/*
 * Implements the demo's camera. Pain sets red tint and a skew amount, and Update fades tint and
 * skew back towards zero at fixed rates per call. Update then rebuilds two view matrices:
 * Transform, centred on Position with the variable Scale, and TransformNoScale, which follows only
 * 80% of Position at a fixed 0.75 scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PeldaTix.Demo
{
    public class DemoCamera : Camera
    {
        public DemoCamera(Engine engine)
        {
            this.engine = engine;
            Position = new Vector2(500, 500);
            // X, Y and Z start at -1 and Update raises them by 0.01 per call, so the tint settles
            // to zero after about 100 updates.
            Tint = new Vector4(-1, -1, -1, 1);
            Rotation = 0;
            Scale = 0.6f;
        }
        /// <summary>
        /// Skew is capped at 0.7, which gives a ScaleVelocity of at most 0.014; toSkew then falls
        /// by 0.05 per Update, taking 14 updates from 0.7.
        /// </summary>
        public override void Pain(float skew, float tint)
        {
            Tint.X = tint;
            if (skew > 0.7f)
            {
                skew = 0.7f;
            }
            ScaleVelocity = skew * 0.02f;
            toSkew = skew;
        }
        public override void Update()
        {
            if (toSkew > 0)
            {
                toSkew -= 0.05f;
            }
            // Positive red tint falls by 0.05 per update and negative tint rises by 0.01, and
            // anything within ±0.05 snaps to zero, so the value cannot overshoot.
            if (Tint.X > 0.05f)
            {
                Tint.X -= 0.05f;
            }
            else if (Tint.X < -0.05f)
            {
                Tint.X += 0.01f;
            }
            else
            {
                Tint.X = 0;
            }
            if (Tint.Y < 0)
            {
                Tint.Y += 0.01f;
            }
            else
            {
                Tint.Y = 0;
            }
            if (Tint.Z < 0)
            {
                Tint.Z += 0.01f;
            }
            else
            {
                Tint.Z = 0;
            }
            // Matrices apply left to right: move the camera point to the origin, rotate, scale,
            // then move to the middle of the viewport. Scaling Position by 0.8 makes this layer
            // scroll more slowly than the main view.
            TransformNoScale = Matrix.CreateTranslation(new Vector3(-Position.X * 0.8f, -Position.Y * 0.8f, 0)) *
                              Matrix.CreateRotationZ(Rotation) *
                              Matrix.CreateScale(new Vector3(0.75f, 0.75f, 0)) *
                              Matrix.CreateTranslation(new Vector3(engine.ScreenManager.GraphicsDevice.Viewport.Width * 0.5f, engine.ScreenManager.GraphicsDevice.Viewport.Height * 0.5f, 0));


            Transform = Matrix.CreateTranslation(new Vector3(-Position.X, -Position.Y, 0)) *
                              Matrix.CreateRotationZ(Rotation) *
                              Matrix.CreateScale(Scale) *
                              Matrix.CreateTranslation(new Vector3(engine.ScreenManager.GraphicsDevice.Viewport.Width * 0.5f, engine.ScreenManager.GraphicsDevice.Viewport.Height * 0.5f, 0));
        }
    }
}
