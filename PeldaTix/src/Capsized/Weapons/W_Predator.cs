/*
 * Defines a weapon that configures only its primary fire. The constructor stores the caller's
 * weapon and projectile textures and sets every other Primary value to a fixed constant.
 */
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using PeldaTix.XNA;

namespace PeldaTix.Capsized.Weapons
{
    class W_Predator : Weapon
    {
        public W_Predator(Texture2D Texture, Texture2D projTexture, Texture2D SecondaryprojTexture)
            : base()
        {
            Name = "Predator Weapon";

            Ammo = 100;

            this.Texture = Texture;

            // A new FireType is built here, so any field not set below keeps FireType's own
            // default.
            Primary = new FireType();
            Primary.Enabled = true;
            Primary.noammo = true;
            Primary.FireSound = "immolator";
            Primary.projTexture = projTexture;
            Primary.ignoregravity = false;
            Primary.dieonimpact = true;
            Primary.explodeonenemy = true;
            Primary.nodraw = false;
            Primary.fullbright = true;
            Primary.lifetime = 0.28f;
            Primary.mintofire = 0.2f;
            Primary.muzzleflashtype = 4;
            Primary.NextFire = 0.08;
            Primary.numberof = 1;
            Primary.width = 5;
            Primary.height = 5;
            Primary.spread = 0.2f;
            Primary.mass = 1;
            Primary.fireforce = 100000;
            Primary.expforce = 200000;
            Primary.expsize = 0f;
            Primary.expdamage = 3;
            Primary.recoilmultiplier = 0;
        }
    }
}
