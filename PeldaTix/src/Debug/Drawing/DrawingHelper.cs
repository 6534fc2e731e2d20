using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Debug.Drawing
{
    /// <summary>
    /// Builds the plain textures the debug brushes draw with.
    /// </summary>
    public static class DrawingHelper
    {
        /// <summary>
        /// A square texture 2 * radius + 1 pixels wide, so the centre falls on a pixel: radius 5
        /// gives 11 pixels. Pixels within radius - 1 of the centre take the colour, the ring out to
        /// radius takes the border colour and the corners stay transparent.
        /// </summary>
        public static Texture2D CreateCircleTexture(GraphicsDevice graphicsDevice, int radius, Color color, Color borderColor)
        {
            int diameter = radius * 2 + 1;
            Color[] data = new Color[diameter * diameter];

            for (int y = 0; y < diameter; y++)
            {
                for (int x = 0; x < diameter; x++)
                {
                    float distance = new Vector2(x - radius, y - radius).Length();
                    if (distance <= radius - 1)
                    {
                        data[x + y * diameter] = color;
                    }
                    else if (distance <= radius)
                    {
                        data[x + y * diameter] = borderColor;
                    }
                    else
                    {
                        data[x + y * diameter] = Color.TransparentBlack;
                    }
                }
            }

            Texture2D texture = new Texture2D(graphicsDevice, diameter, diameter, 1, TextureUsage.None, SurfaceFormat.Color);
            texture.SetData(data);
            return texture;
        }

        /// <summary>
        /// A texture one pixel wide and thickness pixels tall in a single colour, which a line
        /// stretches along its length.
        /// </summary>
        public static Texture2D CreateLineTexture(GraphicsDevice graphicsDevice, int thickness, Color color)
        {
            Color[] data = new Color[thickness];
            for (int i = 0; i < thickness; i++)
            {
                data[i] = color;
            }

            Texture2D texture = new Texture2D(graphicsDevice, 1, thickness, 1, TextureUsage.None, SurfaceFormat.Color);
            texture.SetData(data);
            return texture;
        }
    }
}
