/*
 * Builds a weapon whose two fire modes share one projectile texture and the same 3.7 NextFire
 * value, with every setting assigned in the constructor. The primary FireType carries the
 * fireforce and the large explosion values. The secondary carries the guiding and isBFG flags, has
 * no fireforce assigned and a small expdamage. The primary's diewithsecondary flag is the one
 * setting that links it to the other mode.
 */
using Microsoft.Xna.Framework.Graphics;
namespace PeldaTix.Capsized.Weapons
{
    class GuidingRPG : Weapon
    {
        public GuidingRPG(Texture2D Texture, Texture2D projTexture) : base()
        {
            Name = "Quasar-Array";
            this.Texture = Texture;
            // Ammo starts at 3, and neither mode sets noammo, unlike both modes in W_Guard.
            Ammo = 3;
            Primary = new FireType();
            Primary.Enabled = true;
            Primary.onlyone = true;
            Primary.nodraw = true;
            Primary.projTexture = projTexture;
            Primary.FireSound = "BFG_FIRE";
            Primary.ExplodeSound = "BFG_FORM";
            Primary.FlyingSound = "BFG_idle";
            Primary.explodeafterlifetime = true;
            Primary.explodefirstimpact = true;
            Primary.dieonimpact = true;
            Primary.ignoregravity = true;
            Primary.fullbright = true;
            Primary.diewithsecondary = true;
            Primary.lifetime = 4;
            Primary.mintofire = 1;
            Primary.trailtype = 15;
            Primary.NextFire = 3.7;
            Primary.numberof = 1;
            Primary.width = 25f;
            Primary.height = 25f;
            Primary.spread = 0f;
            Primary.mass = 5;
            Primary.fireforce = 300000;
            Primary.expdamage = 50;
            Primary.expsize = 100;
            // The explosion force here is negative, the opposite sign of the positive expforce
            // values W_Guard assigns.
            Primary.expforce = -5000000;
            Primary.recoilmultiplier = 3.6f;
            Secondary = new FireType();
            Secondary.Enabled = true;
            Secondary.guiding = true;
            Secondary.onlyone = true;
            Secondary.isBFG = true;
            Secondary.nodraw = true;
            Secondary.projTexture = projTexture;
            Secondary.FireSound = "BFG_FORM";
            Secondary.FlyingSound = "BFG_ACTIVE";
            Secondary.explodeafterlifetime = true;
            Secondary.ignoregravity = true;
            Secondary.fullbright = true;
            // Secondary lifetime is 5 against the primary's 4. This mode never assigns fireforce,
            // expsize or expforce, so they keep whatever FireType sets for them.
            Secondary.lifetime = 5;
            Secondary.mintofire = 1;
            Secondary.trailtype = 12;
            Secondary.NextFire = 3.7;
            Secondary.numberof = 1;
            Secondary.width = 25f;
            Secondary.height = 25f;
            Secondary.spread = 0f;
            Secondary.mass = 5;
            Secondary.expdamage = 1.5f;
            Secondary.recoilmultiplier = 0.6f;
        }
    }
}
