/*
 * Configures a weapon with two projectile fire modes that both set noammo and share one projectile
 * texture, explosion type, trail type, muzzle flash type, size and mass. They differ in cadence,
 * count and spread. The primary uses NextFire 0.15, bursts of 10, NextBurst 4 and spread 0.25. The
 * secondary uses NextFire 0.65, three per shot, bursts of 3, NextBurst 3, a wider 0.3 spread and a
 * larger expforce.
 */
using Microsoft.Xna.Framework.Graphics;
namespace PeldaTix.Capsized.Weapons
{
    class W_Guard : Weapon
    {
        public W_Guard(Texture2D Texture, Texture2D projTexture) : base()
        {
            Name = "Guard Weapon";
            // Ammo is 100, while both fire modes below set noammo.
            Ammo = 100;
            this.Texture = Texture;
            Primary = new FireType();
            Primary.noammo = true;
            Primary.Enabled = true;
            Primary.projTexture = projTexture;
            Primary.FireSound = "guard_fire";
            Primary.ignoregravity = false;
            Primary.dieonimpact = true;
            Primary.stickonimpact = true;
            Primary.explodefirstimpact = true;
            Primary.fullbright = true;
            Primary.mintofire = 1.5f;
            // Primary projectiles get lifetime 0.95, longer than the secondary's 0.65, which also
            // matches the secondary's NextFire.
            Primary.lifetime = 0.95f;
            Primary.NextFire = 0.15;
            Primary.width = 10;
            Primary.height = 5;
            Primary.mass = 2;
            Primary.fireforce = 150000;
            Primary.numberof = 1;
            Primary.spread = 0.25f;
            Primary.expforce = 400000;
            Primary.expsize = 50;
            Primary.expdamage = 4;
            Primary.explosiontype = 10;
            Primary.recoilmultiplier = 0.2f;
            Primary.burstfire = 10;
            Primary.NextBurst = 4;
            Primary.trailtype = 4;
            Primary.muzzleflashtype = 7;

            Secondary = new FireType();
            Secondary.noammo = true;
            Secondary.Enabled = true;
            Secondary.projTexture = projTexture;
            Secondary.FireSound = "predator_fire1";
            Secondary.ignoregravity = false;
            Secondary.dieonimpact = true;
            Secondary.stickonimpact = true;
            Secondary.explodefirstimpact = true;
            Secondary.fullbright = true;
            Secondary.mintofire = 1;
            Secondary.lifetime = 0.65f;
            Secondary.NextFire = 0.65f;
            Secondary.width = 10;
            Secondary.height = 5;
            Secondary.mass = 2;
            Secondary.fireforce = 150000;
            // numberof is 3 here against 1 for the primary, paired with a wider spread of 0.3
            // instead of 0.25.
            Secondary.numberof = 3;
            Secondary.spread = 0.3f;
            Secondary.expforce = 1000000;
            Secondary.expsize = 50;
            Secondary.expdamage = 5;
            Secondary.explosiontype = 10;
            Secondary.recoilmultiplier = 0.2f;
            Secondary.burstfire = 3;
            Secondary.NextBurst = 3;
            Secondary.trailtype = 4;
            Secondary.muzzleflashtype = 7;
        }

    }
}
