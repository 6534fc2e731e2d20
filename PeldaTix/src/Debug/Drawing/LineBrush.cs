using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Debug.Drawing
{
    /// <summary>
    /// Straight line of a fixed thickness and colour between two points, used for hook ropes and
    /// waypoint paths. Load must run before Draw.
    /// </summary>
    public class LineBrush
    {
        private int thickness;
        private Color color;
        private Texture2D lineTexture;

        public LineBrush(int thickness, Color color)
        {
            this.thickness = thickness;
            this.color = color;
        }

        public void Load(GraphicsDevice graphicsDevice)
        {
            this.lineTexture = DrawingHelper.CreateLineTexture(graphicsDevice, this.thickness, this.color);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 startPoint, Vector2 endPoint)
        {
            // The one-pixel texture is stretched to the distance between the points and turned
            // around the middle of its left edge, so the line is centred on both points. The
            // length is truncated to whole pixels.
            int length = (int)Vector2.Distance(startPoint, endPoint);
            float rotation = (float)Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X);
            spriteBatch.Draw(this.lineTexture, new Rectangle((int)startPoint.X, (int)startPoint.Y, length, this.thickness), null, Color.White, rotation, new Vector2(0, this.thickness / 2f), SpriteEffects.None, 0f);
        }
    }
}
