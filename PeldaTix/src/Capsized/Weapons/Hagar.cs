/*
 * Defines the Ion-Repeater weapon, whose constructor stores the given texture, sets 50 ammo and
 * fills both fire modes of the Weapon base with fixed settings. Both modes share the one
 * projectile texture, sounds, explosion type, size, mass and explosion values, so they differ only
 * in rate, force and firing pattern.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Capsized.Weapons
{
    class Hagar : Weapon
    {
        public Hagar(Texture2D Texture, Texture2D projTexture)
        {
            Name = "Ion-Repeater";
            this.Texture = Texture;
            
              // Ammo is a single value on the Weapon base, not a separate count for each fire
              // mode.
              Ammo = 50;

            //Primary
               Primary = new FireType();
               Primary.Enabled = true;
               Primary.projTexture = projTexture;

               Primary.FireSound = "hagar_rocketfire";
               Primary.ExplodeSound = "explode_medium";
               Primary.dieonimpact = true;
               Primary.selfdamage = true;
               Primary.ignoregravity = false;
               Primary.explodefirstimpact = true;
               Primary.fullbright = true;
               Primary.lifetime = 10;
               Primary.mintofire = 1;
               Primary.trailtype = 10;
               // Primary fires one projectile with a NextFire gap of 0.25, against 0.1 for the
               // secondary mode, and it sets no burstfire or NextBurst.
               Primary.NextFire = 0.25d;
               Primary.explosiontype = 4;
               Primary.numberof = 1;
               Primary.width = 25;
               Primary.height = 25;
               Primary.spread = 0.1f;
               Primary.mass = 15;
               Primary.fireforce = 1200000f;
               Primary.expforce = 5000000f;
               Primary.expsize = 75;
               Primary.expdamage = 32f;
               Primary.muzzleflashtype = 1;
               Primary.recoilmultiplier = 4;
            //SECONDARY
              Secondary = new FireType();
              // Compared with the primary mode, the secondary sets explodeonenemy, a shorter
              // NextFire of 0.1, a higher fireforce of 2000000 against 1200000, and a burst
              // pattern set at the end of this block.
              Secondary.Enabled = true;
              Secondary.projTexture = projTexture;
              Secondary.FireSound = "hagar_rocketfire";
              Secondary.ExplodeSound = "explode_medium";
              Secondary.selfdamage = true;
              Secondary.ignoregravity = false;
              Secondary.explodefirstimpact = true;
              Secondary.dieonimpact = true;
              Secondary.fullbright = true;
              Secondary.lifetime = 10;
              Secondary.explodeonenemy = true;
              Secondary.mintofire = 1;
              Secondary.trailtype = 10;
              Secondary.NextFire = 0.1d;
              Secondary.explosiontype = 4;
              Secondary.numberof = 1;
              Secondary.width = 25;
              Secondary.height = 25;
              Secondary.spread = 0.1f;
              Secondary.mass = 15;
              Secondary.fireforce = 2000000f;
              Secondary.expforce = 5000000f;
              Secondary.expsize = 75;
              Secondary.expdamage = 32f;
              Secondary.recoilmultiplier = 4;
              // A burstfire of 3 with NextBurst 1.5 gives this mode a burst pattern, while the
              // primary mode leaves both fields unset.
              Secondary.burstfire = 3;
              Secondary.muzzleflashtype = 1;
              Secondary.NextBurst = 1.5d;
        }
    }
}
