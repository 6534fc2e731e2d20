/*
 * Sets up the hook weapon's single primary fire type. It fires one small hook projectile (isHook)
 * that ignores gravity, dies on impact and lasts 0.75 seconds, with no spread.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace PeldaTix.Capsized.Weapons
{
    class Hook : Weapon
    {
        public Hook(Texture2D Texture, Texture2D projTexture)
        {
            Name = "Hook";
            Ammo = 1;
            this.Texture = Texture;
            Primary = new FireType();
            Primary.Enabled = true;
            Primary.projTexture = projTexture;
            Primary.FireSound = "hook_fire";
            Primary.ignoregravity = true;
            Primary.dieonimpact = true;
            // Ammo is 1, and dontcount and noammo are also set on this fire type.
            Primary.dontcount = true;
            Primary.isHook = true;
            Primary.noammo = true;
            Primary.lifetime = 0.75f;

            Primary.NextFire = 0.5f;

            Primary.explosiontype = 0;
            Primary.muzzleflashtype = 0;

            Primary.numberof = 1;
            Primary.width = 5;
            Primary.height = 5;

            Primary.spread = 0;
            Primary.mass = 1;

            // Launch force 80000 on a mass of 1, with zero explosion force, size and damage, so
            // the hook only travels and hits.
            Primary.fireforce = 80000f;
            Primary.expforce = 000f;
            Primary.expsize = 000f;
            Primary.expdamage = 000;
        }
    }
}
