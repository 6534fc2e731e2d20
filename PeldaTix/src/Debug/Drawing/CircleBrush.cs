/*
 * Keeps a circle's radius, fill and border colours and draw depth, builds a texture from them
 * through DrawingHelper.CreateCircleTexture when Load is called, and then stamps that texture
 * centred on given positions. Load must run before either Draw, and again after any property
 * change, because the texture only reflects the values current at Load.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace PeldaTix.Debug.Drawing
{
    public class CircleBrush
    {
        /// <summary>
        /// Defaults used by the parameterless constructor: black fill, radius 5, depth 0.
        /// </summary>
        private Color color = Color.Black;
        private Color borderColor;
        private int radius = 5;
        private Texture2D circleTexture;
        private float layer = 0f;

        public CircleBrush() { }

        public CircleBrush(int radius, Color color, Color borderColor)
        {
            this.color = color;
            this.borderColor = borderColor;
            this.radius = radius;
        }

        public Color Color
        {
            get
            {
                return this.color;
            }

            set
            {
                this.color = value;
            }
        }

        public Color BorderColor
        {
            get
            {
                return this.borderColor;
            }

            set
            {
                this.borderColor = value;
            }
        }

        public int Radius
        {
            get
            {
                return this.radius;
            }

            set
            {
                this.radius = value;
            }
        }

        public float Layer
        {
            get
            {
                return this.layer;
            }

            set
            {
                this.layer = value;
            }
        }

        /// <summary>
        /// Replaces any earlier texture with one built from the current radius and colours.
        /// </summary>
        public void Load(GraphicsDevice graphicsDevice)
        {
            this.circleTexture = DrawingHelper.CreateCircleTexture(graphicsDevice, this.radius, this.color, this.borderColor);
        }

        /// <summary>
        /// A white tint leaves the texture's own colours unchanged, and the origin sits about one
        /// pixel past the texture's centre, so position marks the circle's middle. Layer only
        /// changes draw order under depth-sorting SpriteBatch modes.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position)
        {
            spriteBatch.Draw(this.circleTexture, position, null, Color.White, 0f, new Vector2(1 + this.circleTexture.Width / 2f, 1 + this.circleTexture.Height / 2), 1f, SpriteEffects.None, this.layer);
        }
       
        /// <summary>
        /// Same as the other Draw, except that Col multiplies the texture colours, tinting or
        /// fading the circle.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, Color Col)
        {
            spriteBatch.Draw(this.circleTexture, position, null, Col, 0f, new Vector2(1 + this.circleTexture.Width / 2f, 1 + this.circleTexture.Height / 2), 1f, SpriteEffects.None, this.layer);
        }
    }
}
