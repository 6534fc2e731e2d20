/*
 * Sets up a weapon type by filling in two FireType settings objects in its constructor, with no
 * other logic. Primary gets a full projectile profile, and Secondary gets only a sound cue, a
 * shield flag and two timing values. Every Secondary field not set here keeps FireType's own
 * default.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PeldaTix.Capsized.Weapons
{
    class Immolator : Weapon
    {
        /// <summary>
        /// No base constructor is named, so Weapon's parameterless constructor runs before these
        /// assignments. Only Primary receives projTexture, and Texture is stored on the weapon
        /// itself.
        /// </summary>
        public Immolator(Texture2D Texture, Texture2D projTexture)
        {
            this.Name = "Immolator";
            this.Texture = Texture;
            this.Ammo = 100;
            this.Primary = new FireType();
            this.Primary.Enabled = true;
            Primary.WeaponCue = "immolator_burn";
            Primary.projTexture = projTexture;
            Primary.ignoregravity = false;
            Primary.dieonimpact = true;
            Primary.explodeonenemy = true;
            Primary.FlamerBlue = true;
            Primary.nodraw = true;
            Primary.fullbright = true;
            Primary.lifetime = 0.28f;
            Primary.mintofire = 0.2f;
            Primary.muzzleflashtype = 3;
            Primary.explosiontype = 12;
            Primary.NextFire = 0.02;
            Primary.numberof = 1;
            Primary.width = 5;
            Primary.height = 5;
            Primary.spread = 0.2f;
            Primary.mass = 1;
            Primary.fireforce = 100000;
            Primary.expforce = 200000;
            Primary.expsize = 10;
            Primary.expdamage = 3;
            Primary.recoilmultiplier = 0.0f;
            Primary.ShotOffset = 0.3f;

            // Secondary gets a new FireType rather than sharing Primary's, so none of the
            // projectile values above carry over to it.
            this.Secondary = new FireType();
            this.Secondary.Enabled = true;
            Secondary.WeaponCue = "immolator_shield";
            Secondary.isShield = true;
            Secondary.dontcount = true;
            Secondary.mintofire = 0.2f;
            Secondary.NextFire = 0.06;
        }
    }
}
