/*
 * Configures a weapon with two fire modes purely by setting fields, so what they do depends on how
 * Weapon and FireType read these values. Both modes fire one shared projectile texture, ignore
 * gravity, and explode and die on first impact.
 */
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Capsized.Weapons
{
    class ParticleRifle : Weapon
    {
        public ParticleRifle(Texture2D Texture, Texture2D projTexture)
        {
            Name = "Particle-Rifle";
            this.Texture = Texture;

            Ammo = 10;

            //Primary
            Primary = new FireType();
            // Primary fires a single undrawn rail shot with no spread and 98 explosion damage,
            // with one second between shots; noShielding is set only here.
            Primary.Enabled = true;
            Primary.projTexture = projTexture;
            Primary.FireSound = "railgunfire";
            Primary.ExplodeSound = "explode_plasma";
            Primary.ignoregravity = true;
            Primary.explodefirstimpact = true;
            Primary.noShielding = true;
            Primary.dieonimpact = true;
            Primary.fullbright = true;
            Primary.nodraw = true;
            Primary.lifetime = 3;
            Primary.mintofire = 1;
            Primary.NextFire = 1;
            Primary.explosiontype = 8;
            Primary.numberof = 1;
            Primary.spread = 0;
            Primary.width = 30;
            Primary.height = 8;
            Primary.mass = 1f;
            Primary.fireforce = 300000;
            // The explosion force here is over seven times the secondary's 700000, though the
            // blast size is 1 against its 25.
            Primary.expforce = 5000000;
            Primary.expsize = 1;
            Primary.trailtype = 5;
            Primary.expdamage = 98;
            Primary.muzzleflashtype = 6;
            // Recoil is 5.5 times the secondary's multiplier of 1.
            Primary.recoilmultiplier = 5.5f;
            Primary.railgunfire = true;

            //Secondary
            Secondary = new FireType();
            // Secondary fires eight projectiles per shot across a 0.35 spread at 10 damage each,
            // so all eight hitting deal 80. It fires twice as often as primary (0.5 against 1 for
            // NextFire).
            Secondary.Enabled = true;
            Secondary.projTexture = projTexture;
            Secondary.FireSound = "crylink_fire";
            Secondary.ExplodeSound = "crylink_impact";
            Secondary.ignoregravity = true;
            Secondary.explodefirstimpact = true;
            Secondary.dieonimpact = true;
            Secondary.fullbright = true;
            // Only the secondary sets selfdamage, and it leaves railgunfire and noShielding unset.
            Secondary.selfdamage = true;
            Secondary.lifetime = 3;
            Secondary.mintofire = 1;
            Secondary.NextFire = .5;
            Secondary.explosiontype = 8;
            Secondary.numberof = 8;
            Secondary.spread = .35f;
            Secondary.width = 30;
            Secondary.height = 8;
            Secondary.mass = 1f;
            Secondary.fireforce = 100000;
            Secondary.expforce = 700000;
            Secondary.expsize = 25;

            Secondary.trailtype = 3;
            Secondary.expdamage = 10;
            Secondary.muzzleflashtype = 6;
            Secondary.recoilmultiplier = 1;



            
        }
    }
}
