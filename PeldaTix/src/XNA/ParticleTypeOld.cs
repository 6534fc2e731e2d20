using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.XNA
{
    /// <summary>
    /// What a ParticleOld looks like: the texture it draws and the point of the texture it is
    /// drawn and rotated around.
    /// </summary>
    public class ParticleTypeOld
    {
        public Texture2D texture;
        public Vector2 origin;
    }
}
