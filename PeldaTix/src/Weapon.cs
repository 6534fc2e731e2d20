/*
 * Base for weapons, holding a name, a texture, an ammo count and two fire modes.
 */
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix
{
    public abstract class Weapon
    {
        public string Name;
        public Texture2D Texture;
        public float Ammo;
        public FireType Primary;
        public FireType Secondary;
    }
}
