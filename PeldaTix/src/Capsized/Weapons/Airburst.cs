/*
 * Sets up a weapon whose primary fire launches an invisible, gravity-free projectile that lives
 * 0.08 seconds and explodes on first impact. The blast has a large push force (7,000,000 over size
 * 220) but zero damage, so it shoves rather than hurts. Firing uses no ammo, waits 0.5 between
 * shots and applies a recoil multiplier of 3.
 */
using PeldaTix;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Capsized.Weapons
{
	internal class Airburst : Weapon
	{
		public Airburst(Texture2D Texture, Texture2D projTexture)
		{
			this.Name = "Airburst";
			this.Texture = Texture;
			this.Ammo = 1f;
			this.Primary = default(FireType);
			this.Primary.Enabled = true;
			this.Primary.projTexture = projTexture;
			this.Primary.ExplodeSound = "airburst";
			this.Primary.noammo = true;
			this.Primary.dontcount = true;
			this.Primary.mintofire = 1f;
			this.Primary.nodraw = true;
			this.Primary.ignoregravity = true;
			this.Primary.dieonimpact = true;
			this.Primary.explodefirstimpact = true;
			this.Primary.fullbright = true;
			this.Primary.lifetime = 0.08f;
			this.Primary.NextFire = 0.5;
			this.Primary.explosiontype = 15;
			this.Primary.muzzleflashtype = 1;
			this.Primary.numberof = 1;
			this.Primary.spread = 0f;
			this.Primary.width = 30f;
			this.Primary.height = 8f;
			this.Primary.mass = 1f;
			this.Primary.fireforce = 85000f;
			this.Primary.expforce = 7000000f;
			this.Primary.expsize = 220f;
			this.Primary.expdamage = 0f;
			this.Primary.recoilmultiplier = 3f;
			this.Primary.trailtype = 16f;
		}
	}
}
