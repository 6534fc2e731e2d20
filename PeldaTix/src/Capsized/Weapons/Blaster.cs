/*
 * Sets up a two-mode weapon. The constructor stores the name, texture and ammo value on the Weapon
 * base, then builds a separate FireType for Primary and for Secondary by assigning each tuning
 * field in turn. The two modes share projectile width, height, mass, count and muzzle flash type.
 * They differ in texture, sounds, lifetime, forces and explosion values. Only Secondary sets
 * WeaponCue, selfdamage and Charged, and only Primary sets semiauto.
 */
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Capsized.Weapons
{
    class Blaster : Weapon
    {
        /// <summary>
        /// Each mode gets its own projectile texture, so the secondary texture must be passed as
        /// the third argument. The two FireType objects are distinct instances, so changing one
        /// mode's values leaves the other as it is.
        /// </summary>
        public Blaster(Texture2D Texture,Texture2D projTexture,Texture2D projTextureSecondary) {
            Name = "Blast-Carbine";
            this.Texture = Texture;
            Ammo = 1f;

            Primary = new FireType();
            Primary.Enabled = true;
            Primary.projTexture = projTexture;
            Primary.FireSound = "plasma_fire";
            Primary.ExplodeSound = "explode_plasma";
            Primary.noammo = true;
            Primary.ignoregravity = true;
            Primary.dieonimpact = true;
            Primary.explodefirstimpact = true;
            Primary.mintofire = 1;
            Primary.fullbright = true;

            Primary.lifetime = 0.7f;

            Primary.NextFire = 0.35f;
            Primary.explosiontype = 3;
            Primary.muzzleflashtype = 1;
            Primary.numberof = 1;
            Primary.spread = 0.1f;
            Primary.width = 30f;
            Primary.height = 8f;
            Primary.mass = 1;
            Primary.fireforce = 170000f;
            // Primary's expforce of 500,000 is one fourteenth of Secondary's 7,000,000. Its
            // expsize (50 vs 120) and expdamage (5 vs 40) are also smaller.
            Primary.expforce = 500000f;
            Primary.expsize = 50f;
            Primary.trailtype = 3;
            Primary.expdamage = 5;
            Primary.recoilmultiplier = 0.8f;
            Primary.semiauto = true;

            Secondary = new FireType();
            Secondary.Enabled = true;
            Secondary.projTexture = projTextureSecondary;
            Secondary.FireSound = "blaster_chargefire";
            Secondary.ExplodeSound = "explode_largeplasma";
            Secondary.WeaponCue = "blaster_chargeup";
            Secondary.noammo = true;
            Secondary.mintofire = 1;
            Secondary.ignoregravity = true;
            Secondary.dieonimpact = true;
            Secondary.selfdamage = true;
            Secondary.explodefirstimpact = true;
            Secondary.fullbright = true;

            Secondary.lifetime = 3f;

            Secondary.NextFire = 0.2;
            Secondary.explosiontype = 4;
            Secondary.muzzleflashtype = 1;
            Secondary.numberof = 1;
            Secondary.spread = 0f;
            Secondary.width = 30f;
            Secondary.height = 8f;
            Secondary.mass = 1;
            // Secondary's fireforce of 85,000 is half of Primary's 170,000, and its spread is 0
            // where Primary's is 0.1.
            Secondary.fireforce = 85000f;
            Secondary.expforce = 7000000f;
            Secondary.expsize = 120f;
            Secondary.expdamage = 40f;
            Secondary.recoilmultiplier = 3f;
            Secondary.trailtype = 9;

            // Charged is assigned only here and only on Secondary; Primary never sets it.
            Secondary.Charged = true;
        }
    }
}
