/*
 * Camera for the level editor that, on each Update, fades its tint channels back toward zero and
 * rebuilds two view matrices that place Position at the viewport centre: one uses the camera's
 * Scale and Rotation, the other a fixed 0.75 scale and no rotation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using PeldaTix;

namespace PeldaTix.LevelEditor {
    public class EditorCamera : Camera
    {
        /// <summary>
        /// When true, a positive red tint fades by 0.01 per Update instead of 0.05.
        /// </summary>
        public bool slowtint;

        public EditorCamera(Engine engine) {
            this.engine = engine;
            Position = new Vector2(0, 0);
            Tint = new Vector4(1f, 1f, 1f, 1f);
            Rotation = 0;
            Scale = 0.7f;
        }

        public override void Update() {
            // A red value of 1 fades in about 19 Updates (about 95 when slow), then snaps to 0
            // inside ±0.05.
            if(Tint.X > 0.05f) {
                if(slowtint) {
                    Tint.X -= 0.01f;
                } else {
                    Tint.X -= 0.05f;
                }
            } else if(Tint.X < -0.05f) {
                Tint.X += 0.01f;
            } else {
                Tint.X = 0f;
            }
            // Negative green and blue climb by 0.01; any value at or above zero is set straight to
            // 0.
            if(Tint.Y < 0) {
                Tint.Y +=0.01f;
            } else {
                Tint.Y = 0f;
            }
            if(Tint.Z < 0) {
                Tint.Z += 0.01f;
            } else {
                Tint.Z = 0f;
            }
            // Order matters: move Position to the origin, rotate, scale, then shift to the screen
            // centre.
            TransformNoScale = Matrix.CreateTranslation(new Vector3(-Position.X, -Position.Y, 0)) *
                        Matrix.CreateRotationZ(0) *
                        Matrix.CreateScale(new Vector3(0.75f, 0.75f, 0)) *
                        Matrix.CreateTranslation(new Vector3(engine.ScreenManager.GraphicsDevice.Viewport.Width * 0.5f, engine.ScreenManager.GraphicsDevice.Viewport.Height * 0.5f, 0));
            Transform = Matrix.CreateTranslation(new Vector3(-Position.X, -Position.Y, 0)) *
                        Matrix.CreateRotationZ(Rotation) *
                        Matrix.CreateScale(Scale) *
                        Matrix.CreateTranslation(new Vector3(engine.ScreenManager.GraphicsDevice.Viewport.Width * 0.5f, engine.ScreenManager.GraphicsDevice.Viewport.Height * 0.5f, 0));  
        }
    }
}
