/*
 * Configures the Pulsar weapon with 100 ammo and two fire modes that share one projectile texture.
 * Both modes fire gravity-free, fullbright projectiles that die and explode on first impact with
 * the same force, size and damage. The two modes differ only in fire sound, mintofire, NextFire,
 * projectile count, spread and recoil.
 */
using Microsoft.Xna.Framework;
using PeldaTix.XNA;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Capsized.Weapons
{
    class Pulse : Weapon
    {

        public Pulse(Texture2D Texture, Texture2D projTexture)
        {
            
            Name = "Pulsar";
            Ammo = 100;
           
            

            this.Texture = Texture;
            Primary = new FireType();

            #region Primary fire
            Primary.Enabled = true;
            Primary.projTexture = projTexture;
            Primary.FireSound = "pulse_fire";
            Primary.ignoregravity = true;
            Primary.dieonimpact = true;
            Primary.explodefirstimpact = true;
            Primary.fullbright = true;
           
            // mintofire is 1 here and 5 for the secondary.
            Primary.mintofire = 1;
            Primary.lifetime = 0.6f;
            // Primary uses 0.05 here, against 0.35 for the secondary.
            Primary.NextFire = 0.05;
            Primary.width = 10;
            Primary.height = 5;
            Primary.mass = 1;
            Primary.fireforce = 200000f;
            Primary.numberof = 1;
            // The single projectile gets a spread of 0.08, narrower than the secondary's 0.12.
            Primary.spread = 0.08f;
            Primary.expforce = 300000f;
            Primary.expsize = 50;
            Primary.expdamage = 2;
            Primary.explosiontype = 3;
            Primary.recoilmultiplier = 0.4f;
            Primary.trailtype = 3;
            Primary.muzzleflashtype = 1;
            #endregion
            
            #region Secondary fire
            Secondary = new FireType();
            Secondary.Enabled = true;
            Secondary.projTexture = projTexture;
            Secondary.FireSound = "shotgun_fire";
            Secondary.ignoregravity = true;
            Secondary.dieonimpact = true;
            Secondary.explodefirstimpact = true;
            Secondary.fullbright = true;
            Secondary.lifetime = 0.6f;
            
            Secondary.mintofire = 5;
            Secondary.NextFire = 0.35;
            Secondary.width = 10;
            Secondary.height = 5;
            Secondary.mass = 1;
            Secondary.fireforce = 200000f;
            // Six projectiles per shot, with a wider spread, longer NextFire and more than double
            // the primary's recoil, paired with the shotgun fire sound.
            Secondary.numberof = 6;
            Secondary.spread = 0.12f;
            Secondary.expforce = 300000f;
            Secondary.expsize = 50;
            Secondary.expdamage = 2;
            Secondary.explosiontype = 3;
            Secondary.recoilmultiplier = 0.9f;
            Secondary.trailtype = 3;
            Secondary.muzzleflashtype = 1;
            #endregion


            
        }
    }
}
