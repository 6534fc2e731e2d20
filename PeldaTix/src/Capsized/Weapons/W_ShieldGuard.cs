/*
 * Sets up a weapon whose constructor fills in only the Primary FireType, with fixed values such as
 * texture, sounds, timing, size, mass and forces. Secondary is never assigned here, so it keeps
 * whatever Weapon gives it. There is no other logic, and every value is a constant apart from the
 * two textures passed in.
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
    class W_ShieldGuard : Weapon
    {
        /// <summary>
        /// Weapon's parameterless constructor runs first because no base call is named. Texture
        /// goes on the weapon, and projTexture goes only on Primary.
        /// </summary>
        public W_ShieldGuard(Texture2D Texture, Texture2D projTexture)
        {
            Name = "Shield Guard Weapon";
            Ammo = 100;
            this.Texture = Texture;
            Primary = new FireType();
            Primary.Enabled = true;
            Primary.noammo = true;
            Primary.projTexture = projTexture;
            Primary.RestitutionCoefficient = 1.2f;
            Primary.FireSound = "grenade_fire";
            Primary.ExplodeSound = "gasbag_small";
            Primary.ignoregravity = false;
            Primary.explodeafterlifetime = true;
            Primary.mintofire = 1;
            Primary.lifetime = 1.2f;
            Primary.trailtype = 4;
            Primary.NextFire = 2.5;
            Primary.explosiontype = 9;
            Primary.numberof = 1;
            Primary.height = 25;
            Primary.width = 25;
            Primary.spread = 0.2f;
            Primary.mass = 17;
            Primary.fireforce = 1000000;
            Primary.expforce = 6500000;
            Primary.expsize = 40;
            Primary.expdamage = 20;
            Primary.recoilmultiplier = 0.6f;
            Primary.explodeonenemy = true;
            Primary.muzzleflashtype = 7;
        }

    }
}
