/*
 * Configures a dart-firing weapon whose primary fire launches one gravity-affected projectile per
 * shot that explodes at its first impact, dies, and sticks where it hits, with a lifetime of 2.
 */
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using PeldaTix.Capsized.Entities;
using Microsoft.Xna.Framework.Audio;

namespace PeldaTix.Capsized.Weapons {
    class W_DartEmitter : Weapon {
        public W_DartEmitter(Texture2D Texture, Texture2D projTexture) {
            Name = "Dart Emitter";
            this.Texture = Texture;
            Ammo = 300;

            Primary = new FireType();
            Primary.Enabled = true;
            Primary.noammo = true;
            Primary.projTexture = projTexture;
            Primary.FireSound = "harpoon fire_06";
            Primary.FlyingSound = "torch loop";
            Primary.ignoregravity = false;

            // A restitution of 1 would make the dart fully elastic, but dieonimpact and
            // explodefirstimpact end it at its first contact.
            Primary.RestitutionCoefficient = 1f;
            Primary.explodefirstimpact = true;
            Primary.dieonimpact = true;
            Primary.stickonimpact = true;
            Primary.lifetime = 2;
            Primary.NextFire = 1.65;
            Primary.width = 50;
            Primary.height = 11;
            Primary.mass = 1;
            Primary.fireforce = 90000;
            Primary.numberof = 1;
            Primary.spread = 0.1f;
            // 500 * 1000 gives an explosion force of 500,000 over a size of 50, dealing 10 damage.
            Primary.expforce = 500 * 1000;
            Primary.expsize = 50;
            Primary.expdamage = 10;
            Primary.explosiontype = 13;
            Primary.recoilmultiplier = 0.4f;

            Primary.muzzleflashtype = 7;
            Primary.trailtype = 13;
        }
    }
}
