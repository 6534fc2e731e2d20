/*
 * Builds a weapon whose only configured mode is Primary. It fires a charged plasma bolt that
 * ignores gravity and explodes and dies on its first impact, with separate charge, fire and
 * explosion sounds. All tuning is assigned once in the constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Capsized.Weapons
{
    class W_HeavyGuard : Weapon
    {
        public W_HeavyGuard(Texture2D Texture, Texture2D projTexture)
        {
            Name = "Heavy Guard Weapon";
            this.Texture = Texture;

            Ammo = 10;

            // A fresh FireType is created and enabled before any of its fields are set, so Primary
            // is never null once construction finishes.
            Primary = new FireType();
            Primary.Enabled = true;
            Primary.projTexture = projTexture;
            Primary.FireSound = "Guardian Plasma Fire";
            Primary.WeaponCue = "Guardian Plasma Charge";
            Primary.ExplodeSound = "explode_plasma";
            Primary.ignoregravity = true;
            Primary.explodefirstimpact = true;
            Primary.noShielding = true;
            Primary.dieonimpact = true;
            Primary.Charged = true;
            Primary.fullbright = true;
            Primary.noammo = true;
            Primary.nodraw = true;
            Primary.lifetime = 3;
            Primary.mintofire = 1;
            Primary.NextFire = 4;
            Primary.explosiontype = 2;
            Primary.numberof = 1;
            Primary.spread = .2f;
            Primary.width = 30;
            Primary.height = 8;
            Primary.mass = 1;

            Primary.fireforce = 300000;
            Primary.expforce = 1000000;
            Primary.expsize = 10;
            Primary.trailtype = 7;
            Primary.expdamage = 20;
            Primary.recoilmultiplier = 5.5f;
            Primary.railgunfire = true;
        }
    }
}
