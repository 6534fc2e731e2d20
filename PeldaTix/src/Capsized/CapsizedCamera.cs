/*
 * Camera that plays out a hit effect and rebuilds two view matrices on each update. Pain sets the
 * X tint and a skew capped at 0.7. Update then moves the first three tint components back towards
 * zero, lowers toSkew by 0.05, and recomputes Transform and TransformNoScale around the viewport
 * centre. Update reads the graphics device's viewport, so the device must exist first.
 */
namespace PeldaTix.Capsized
{
    using Microsoft.Xna.Framework;

    public class CapsizedCamera : Camera
    {
        public bool slowtint;
        public float BackgroundTargetScale = 0.75F;

        public CapsizedCamera(Engine engine)
        {
            this.engine = engine;
            Position = new Vector2(0, 0);
            // The first three tint components start at -1. Update raises Y and Z by 0.01 per call,
            // so they reach 0 after about 100 updates.
            Tint = new Vector4(-1, -1, -1, 1);
            Rotation = 0;
            Scale = 0.95F;

            // With more than one screen, the background is drawn at 0.55 instead of 0.75.
            if (engine.ScreenCount > 1)
            {
                BackgroundTargetScale = 0.55F;
            }
        }

        public override void Pain(float skew, float tint)
        {
            Tint.X = tint;
            // A skew of 1.2 is clamped to 0.7, which gives a ScaleVelocity of 0.014.
            if (skew > 0.7F)
            {
                skew = 0.7F;
            }

            ScaleVelocity = skew * 0.02F;
            toSkew = skew;
        }

        public override void Update()
        {
            if (toSkew > 0)
            {
                toSkew -= 0.05F;
            }

            // X recovers unevenly: positive values fall by 0.05 per update and negative ones rise
            // by 0.01. Anything within ±0.05 snaps to 0, so X cannot step past zero and swing back
            // and forth.
            if (Tint.X > 0.05F)
            {
                Tint.X -= 0.05F;
            }
            else if (Tint.X < -0.05F)
            {
                Tint.X += 0.01F;
            }
            else
            {
                Tint.X = 0;
            }

            // Y and Z only move upward, and any non-negative value is set straight to 0.
            if (Tint.Y < 0)
            {
                Tint.Y += 0.01F;
            }
            else
            {
                Tint.Y = 0;
            }

            if (Tint.Z < 0)
            {
                Tint.Z += 0.01F;
            }
            else
            {
                Tint.Z = 0;
            }

            // CREATE BACKGROUND MATRIX
            TransformNoScale =
                Matrix.CreateTranslation(new Vector3(-Position.X * 0.8F, -Position.Y * 0.8F, 0)) *
                Matrix.CreateRotationZ(Rotation) *
                Matrix.CreateScale(new Vector3(BackgroundTargetScale, BackgroundTargetScale, 0)) *
                Matrix.CreateTranslation(new Vector3(engine.ScreenManager.GraphicsDevice.Viewport.Width * 0.5F, engine.ScreenManager.GraphicsDevice.Viewport.Height * 0.5F, 0));

            // The world matrix follows the full Position and uses Scale, while the background
            // matrix above follows only 0.8 of Position at a fixed scale, which makes it lag
            // behind. Both apply translation, rotation and scale in that order, then move the
            // origin to the viewport centre.
            Transform =
                Matrix.CreateTranslation(new Vector3(-Position.X, -Position.Y, 0)) *
                Matrix.CreateRotationZ(Rotation) *
                Matrix.CreateScale(Scale) *
                Matrix.CreateTranslation(new Vector3(engine.ScreenManager.GraphicsDevice.Viewport.Width * 0.5F, engine.ScreenManager.GraphicsDevice.Viewport.Height * 0.5F, 0));
        }
    }
}
