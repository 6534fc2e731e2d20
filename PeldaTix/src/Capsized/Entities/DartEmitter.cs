/*
 * A fixed trap that fires harpoon projectiles along its facing while a player stands in a band in
 * front of it. The constructor makes it a static body that ignores gravity and collisions and
 * builds its W_DartEmitter weapon. Each Think call first scans game.Players to set active, then,
 * on a random 0.5–1.0 s cooldown, takes the first projectile from game.FreeProjectiles,
 * initializes it with the weapon's primary fire type and pushes it away. Worked case at rotation
 * 0: a player counts as in range when the player is left of the emitter and within 200 units
 * vertically, and shots are pushed toward negative X.
 */
using System;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using PeldaTix.XNA;
using PeldaTix.Capsized.Weapons;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PeldaTix.Capsized.Entities
{
    public class DartEmitter : Entity
    {
        CapsizedGame game;
        Weapon Flame;
        Projectile LastProjectile;
        public bool active = false;

        public DartEmitter(Engine engine, Vector2 Position, float rotation, string type)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            this.type = type;
            StartPosition = Position;
            startRotation = rotation;

            Classname = "DartEmitter";
            DefaultTextureName = "Misc\\latch";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            width = 50;
            height = 50;
            mass = 50;
            IsStatic = true;
            onlyDebug = true;
            additive = true;
            IgnoreGravity = true;
            IgnoreCollisions = true;

            active = true;

            Flame = new W_DartEmitter(engine.Content.Load<Texture2D>("blank"),
                       engine.Content.Load<Texture2D>("Projectiles\\harpoon"));
        }

        public override void Think()
        {
            // The loop stops at the first player in range, so active is true if any player in
            // game.Players is in range.
            foreach (Player player in game.Players)
            {
                // enemydistance points from the player to the emitter and is rotated into the
                // emitter's frame, so X measures sideways offset and a positive Y means the player
                // is on the firing side.
                enemydistance = Body.Position - player.Body.Position;
                Vector2 localEnemyDistance = Vector2.Transform(enemydistance,
                    Matrix.CreateRotationZ(-Body.Rotation + (float)(Math.PI / 2)));
                if (Math.Abs(localEnemyDistance.X) < 200 && localEnemyDistance.Y > 0)
                {
                    active = true;
                    break;
                }
                else
                {
                    active = false;
                }

            }

            // If game.Players is empty the loop never runs, so active keeps its last value, which
            // is true right after construction.
            if (active == true)
            {
                if (nextparticle < engine.TotalSeconds)
                {
                    // nextparticle serves as the firing cooldown, and it is pushed forward before
                    // the pool check, so a shot skipped for lack of a free projectile also waits
                    // out the next interval.
                    nextparticle = engine.TotalSeconds +  Engine.RandomBetween(0.5f, 1.0f);

                    FireType fire = Flame.Primary;

                    if (game.FreeProjectiles.Count == 0)
                    {
                        return;
                    }
                    engine.PlayCue(fire.FireSound, engine.listener, emitter);

                    LastProjectile = (Projectile)game.FreeProjectiles[0];
                    LastProjectile.Initialize(Flame, fire, this, Body.Position);

                    // The shot direction is the emitter's rotation jittered by up to plus or minus
                    // fire.spread.
                    LastProjectile.Body.Rotation = Body.Rotation + Engine.RandomBetween(-fire.spread, fire.spread);
                    // The force points opposite to (cos, sin) of the projectile's rotation, with
                    // magnitude fire.fireforce.
                    LastProjectile.Body.ApplyForce(new Vector2((float)Math.Cos(LastProjectile.Body.Rotation) * -fire.fireforce,
                                          (float)Math.Sin(LastProjectile.Body.Rotation) * -fire.fireforce));
                }
            }
        }
    }
}
