/*
 * Configures a weapon with a single enabled primary fire mode that launches one gravity-affected
 * 50 by 11 projectile at force 90000. The projectile is flagged to explode on first impact and to
 * stick and die there, with explosion force 6,000,000, size 50 and damage 10, and it carries a
 * green flamer flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Capsized.Weapons
{
    class W_Sniper : Weapon
    {
        public W_Sniper(Texture2D Texture, Texture2D projTexture) : base()
        {
            Name = "Sniper Weapon";
            Ammo = 1;
            this.Texture = Texture;

            Primary = new FireType();
            Primary.Enabled = true;
            Primary.noammo = true;
            
            Primary.projTexture = projTexture;
            Primary.FireSound = "harpoon fire_06";
            Primary.FlyingSound = "torch loop";
            Primary.ignoregravity = false;
            Primary.RestitutionCoefficient = 1f;
            Primary.explodefirstimpact = true;
            Primary.dieonimpact = true;
            Primary.stickonimpact = true;
            Primary.lifetime = 5f;
            Primary.NextFire = 1.65;
            Primary.width = 50;
            Primary.height = 11;
            Primary.mass = 1f;
            Primary.fireforce = 90000f;
            Primary.numberof = 1;
            Primary.spread = 0.2f;
            Primary.expforce = 6000000f;
            Primary.expsize = 50;
            Primary.expdamage = 10f;
            Primary.explosiontype = 13;
            Primary.recoilmultiplier = 0.4f;
            Primary.muzzleflashtype = 7;
            Primary.trailtype = 14f;
            Primary.FlamerGreen = true;
        }
    }
}
