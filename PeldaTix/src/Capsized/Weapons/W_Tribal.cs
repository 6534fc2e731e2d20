/*
 * Builds a weapon whose only configured fire mode is a no-ammo primary that launches one
 * gravity-affected projectile per shot with a spread of 0.2. The projectile is set to explode on
 * first impact, stick on impact and die on impact. Both textures come from the caller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PeldaTix.Capsized.Weapons
{
    class W_Tribal : Weapon
    {
        public W_Tribal(Texture2D Texture, Texture2D projTexture)
        {
            Name = "Tribal Weapon";
            Ammo = 1;

            this.Texture = Texture;

            // Only Primary is created here, so it is the sole fire mode this constructor sets up.
            Primary = new FireType();
            Primary.Enabled = true;
            Primary.noammo = true; 
            Primary.projTexture = projTexture;
            Primary.FireSound = "tribal_firing";
            Primary.FireSound2 = "tribal_firing_2";
            Primary.FireSound3 = "tribal_firing_3";
            Primary.ignoregravity = false;
            Primary.explodefirstimpact = true;
            Primary.stickonimpact = true;
            Primary.dieonimpact = true;
            Primary.lifetime = 4;
            Primary.NextFire = 1.5;
            Primary.width = 50;
            Primary.height = 11;
            Primary.mass = 1;
            Primary.fireforce = 100000f;
            Primary.numberof = 1;
            Primary.spread = 0.2f;
            Primary.expforce = 500000;
            Primary.expsize = 50;
            Primary.expdamage = 7;
            Primary.explosiontype = 13;
            Primary.recoilmultiplier = 0.1f;
            Primary.muzzleflashtype = 7;
            Primary.trailtype = 13;
        }
    }
}
