/*
 * Sets up the steam emitter: 300 ammo and one primary fire type with the steam_burn cue. It shoots
 * invisible, fullbright steam puffs with slight spread that pass through brushes and explode on
 * enemies.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace PeldaTix.Capsized.Weapons
{
    class W_SteamEmitter : Weapon
    {
        public W_SteamEmitter(Texture2D Texture, Texture2D projTexture)
        {
            Name = "Steam Emitter";
            this.Texture = Texture;
            Ammo = 300;
            Primary = new FireType();
            Primary.Enabled = true;
            Primary.WeaponCue = "steam_burn";
            Primary.projTexture = projTexture;
            Primary.ignoregravity = false;
            Primary.ignoreBrushes = true;
            Primary.explodeonenemy = true;
            Primary.noShielding = true;
            Primary.nodraw = true;
            Primary.fullbright = true;
            // A 0.13 second lifetime keeps the steam to short range.
            Primary.lifetime = .13f;

            Primary.mintofire = .2f;
            Primary.muzzleflashtype = 5;
            Primary.NextFire = .15f;

            Primary.numberof = 1;
            Primary.width = 5;
            Primary.height = 5;

            Primary.spread = .2f;
            Primary.mass = 1;

            Primary.fireforce = 100000;
            // Each puff's explosion is tiny (size 1) but pushes hard and deals 15 damage. Recoil
            // is zeroed.
            Primary.expforce = 200000;
            Primary.expsize = 1;
            Primary.expdamage = 15;

            Primary.recoilmultiplier = 0f;
        }
    }
}
