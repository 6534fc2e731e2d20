/*
 * Defines the Nano-Caster weapon, whose constructor sets 100 ammo and fills both fire modes of the
 * Weapon base, sharing one projectile texture and a RestitutionCoefficient of 1.2. Primary fires
 * small, fast, homing projectiles in bursts of 6 that die on their first impact. Secondary is a
 * hidden, gravity-free cluster bomb that explodes when its short lifetime ends or when it meets an
 * enemy. Only the secondary mode sets an ExplodeSound and selfdamage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PeldaTix;

namespace PeldaTix.Capsized.Weapons
{
    class NanoGun : Weapon
    {
        public NanoGun(Texture2D Texture, Texture2D projTexture)
        {
            Name = "Nano-Caster";
            this.Texture = Texture;

            Ammo = 100;
            Primary = new FireType();
            Primary.Enabled = true;
            Primary.homing = true;
            Primary.projTexture = projTexture;
            Primary.RestitutionCoefficient = 1.2f;
            
            // Primary sets three fire sounds, while the secondary sets only FireSound and
            // FireSound2.
            Primary.FireSound = "Nanogun_01-03";
            Primary.FireSound2 = "Nanogun_01-05";
            Primary.FireSound3 = "Nanogun_01-09";
            Primary.ignoregravity = false;
            Primary.dieonimpact = true;
            Primary.explodefirstimpact = true;
            Primary.fullbright = true;
            Primary.lifetime = 4;
            Primary.mintofire = 1;
            Primary.trailtype = 10;
            // A NextFire of 0.07 with spread 0.75 makes this the fastest and widest spread of the
            // four fire modes set up in these weapon files.
            Primary.NextFire = 0.07d;
            Primary.explosiontype = 3;
            Primary.numberof = 1;
            Primary.width = 10;
            Primary.height = 10;
            Primary.spread = 0.75f;
            Primary.mass = 5;
            Primary.fireforce = 260000f;
            Primary.expforce = 400000f;
            Primary.expsize = 40;
            Primary.expdamage = 9f;
            Primary.recoilmultiplier = 0.6f;
            
            // A burstfire of 6 with a NextBurst of 1.5 gives the primary mode a burst pattern;
            // Hagar uses the same NextBurst value, but for its secondary mode.
            Primary.burstfire = 6;
            Primary.NextBurst = 1.5d;
            //SECONDARY
            Secondary = new FireType();
            Secondary.Enabled = true;
            Secondary.projTexture = projTexture;
            Secondary.RestitutionCoefficient = 1.2f;
            
            Secondary.FireSound = "Nanogun_02-01";
            Secondary.FireSound2 = "Nanogun_02-02";
            Secondary.ExplodeSound = "gasbag_small";
            Secondary.ignoregravity = true;
            // The secondary sets neither dieonimpact nor explodefirstimpact, so it explodes on
            // explodeafterlifetime, which comes after its 0.75 lifetime, or on explodeonenemy.
            Secondary.explodeafterlifetime = true;
            Secondary.fullbright = true;
            Secondary.selfdamage = true;
            // A mintofire of 5, against 1 for the primary mode, is the largest value of this field
            // in these weapon files.
            Secondary.mintofire = 5;
            Secondary.lifetime = 0.75f;
            Secondary.trailtype = 10;
            Secondary.NextFire = 1d;
            Secondary.numberof = 1;
            Secondary.height = 25;
            Secondary.width = 25;
            Secondary.spread = 0f;
            Secondary.mass = 15;
            Secondary.fireforce = 700000f;
            Secondary.expforce = 2000000f;
            Secondary.expsize = 35;
            Secondary.expdamage = 5f;
            Secondary.recoilmultiplier = 0.6f;
             
            Secondary.explodeonenemy = true;
            // With nodraw the projectile itself is not drawn, and clusterbomb is set only here
            // among these weapons.
            Secondary.nodraw = true;
            Secondary.clusterbomb = true;
            
        }
    }
}
