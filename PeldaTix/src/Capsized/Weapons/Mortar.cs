/*
 * Configures the Plas-Mortar weapon: 10 ammo and two fire modes. Both modes share the projectile
 * texture, explosion settings (size 150, damage 45, force 5000000), fire force, recoil multiplier,
 * NextFire of 0.7 and selfdamage. Primary sets ignoregravity, dieonimpact and explodefirstimpact
 * with a lifetime of 10. Secondary leaves gravity on and uses a bounce restitution,
 * explodeafterlifetime with a lifetime of 2, and explodeonenemy.
 */
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Capsized.Weapons
{
    class Mortar : Weapon
    {

    #region public Variables
        #endregion
        #region local Variables
        #endregion
        public Mortar(Texture2D Texture, Texture2D projTexture)
        {
            Name = "Plas-Mortar";
            this.Texture = Texture;
            Ammo = 10;
            Primary = new FireType();
            Primary.Enabled = true;

            Primary.projTexture = projTexture;
            Primary.FireSound = "mortarfire1";
            Primary.ExplodeSound = "mortarimpact";
            Primary.ignoregravity = true;
            Primary.dieonimpact = true;
            Primary.explodefirstimpact = true;
            Primary.selfdamage = true;
            Primary.fullbright = true;
            Primary.lifetime = 10f;
            Primary.mintofire = 1f;
            Primary.trailtype = 1f;
            Primary.muzzleflashtype = 2;
            Primary.NextFire = 0.7;
            Primary.explosiontype = 1;
            Primary.numberof = 1;
            Primary.width = 25;
            Primary.height = 25;
            Primary.spread = 0;
            Primary.mass = 15f;
            Primary.fireforce = 1000000f;
            Primary.expforce = 5000000f;
            Primary.expsize = 150;
            Primary.expdamage = 45f;
            Primary.recoilmultiplier = 6.6f;
            Primary.ShotOffset = 0.4f;

            
            
                // Unlike Primary, this mode has no dieonimpact or explodefirstimpact. It relies on
                // explodeafterlifetime and explodeonenemy, so it bounces until the 2-second
                // lifetime runs out or it touches an enemy.
                Secondary = new FireType();
                Secondary.Enabled = true;
            
                Secondary.projTexture = projTexture;
                // A restitution above 1 returns more speed than it receives on each bounce; for
                // example, 100 in becomes 120 out.
                Secondary.RestitutionCoefficient = 1.2f;
                Secondary.FireSound = "mortarfire2";
                Secondary.ExplodeSound = "mortarimpact";
                Secondary.ignoregravity = false;
                Secondary.explodeafterlifetime = true;
                Secondary.fullbright = true;
                Secondary.selfdamage = true;
                Secondary.mintofire = 1f;
                Secondary.muzzleflashtype = 2;
                Secondary.lifetime = 2f;
                Secondary.trailtype = 1f;
                Secondary.NextFire = 0.7;
                Secondary.explosiontype = 1;
                Secondary.numberof = 1;
                Secondary.height = 25;
                Secondary.width = 25;
                Secondary.spread = 0;
                Secondary.mass = 15f;
                Secondary.fireforce = 1000000f;
                Secondary.expforce = 5000000f;
                Secondary.expsize = 150;
                Secondary.expdamage = 45f;
                Secondary.recoilmultiplier = 6.6f;
                Secondary.explodeonenemy = true;
                Secondary.ShotOffset = 0.4f;
                
            
           
        }
        #region update override functions - each weapon can override them

        #endregion
        #region support functions 
        #endregion
    }
}
