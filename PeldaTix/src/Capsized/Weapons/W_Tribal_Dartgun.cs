/*
 * Defines the tribal dartgun as data alone: its constructor sets the name, ammo, texture and one
 * Primary fire mode, with three firing sounds, a bounce coefficient above 1, three-round bursts
 * and explosion settings.
 */
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PeldaTix.Capsized.Weapons
{
	class W_Tribal_Dartgun : Weapon
	{
		public W_Tribal_Dartgun(Texture2D Texture, Texture2D projTexture)
		{
			this.Name = "Tribal Dartgun Weapon";
			this.Ammo = 100f;
			this.Texture = Texture;
			// Writing fields straight into Primary after default(FireType) only works if FireType
			// is a value type; any field not set below keeps its zero value.
			this.Primary = default(FireType);
			this.Primary.Enabled = true;
			this.Primary.noammo = true;
			this.Primary.projTexture = projTexture;
			this.Primary.FireSound = "tribal_dart_firing";
			this.Primary.FireSound2 = "tribal_dart_firing_2";
			this.Primary.FireSound3 = "tribal_dart_firing_3";
			this.Primary.ignoregravity = false;
			this.Primary.dieonimpact = false;
			this.Primary.RestitutionCoefficient = 1.3f;
			this.Primary.explodefirstimpact = true;
			this.Primary.mintofire = 1f;
			this.Primary.lifetime = 1f;
			this.Primary.NextFire = 0.1;
			this.Primary.width = 10f;
			this.Primary.height = 5f;
			this.Primary.mass = 1f;
			this.Primary.fireforce = 80000f;
			this.Primary.numberof = 1;
			this.Primary.spread = 0.2f;
			this.Primary.expforce = 500000f;
			this.Primary.expsize = 50f;
			this.Primary.expdamage = 5f;
			this.Primary.explosiontype = 2;
			this.Primary.recoilmultiplier = 0.1f;
			this.Primary.burstfire = 3;
			this.Primary.NextBurst = 3.0;
			this.Primary.muzzleflashtype = 7;
			this.Primary.trailtype = 13f;
		}
	}
}
