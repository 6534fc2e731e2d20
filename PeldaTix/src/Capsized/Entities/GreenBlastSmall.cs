using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;

namespace PeldaTix.Capsized.Entities
{
    /// <summary>
    /// Smaller sibling of GreenBlast, fired by the Priest and the EndBoss. It flies on the push
    /// its shooter gives it and explodes on a player or when its time runs out. A homing blast
    /// also keeps pulling toward the nearest player, as GreenBlast does; the EndBoss fires its
    /// fans unhoming so they keep their spread. It cannot be deactivated.
    /// </summary>
    class GreenBlastSmall : Entity
    {
        CapsizedGame game;
        FireType blastexplosion;

        bool homing;
        double nexttrail = 0;
        public double dietime = 0;

        public GreenBlastSmall(Engine engine, Entity enemy, Vector2 Position, bool homing)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;
            // Registered as an enemy like GreenBlast, so it is handled alongside the other enemies.
            engine.Enemies.Add(this);
            Classname = "GreenBlastSmall";
            this.DefaultTextureName = "Misc\\deuscrystal-projectile";
            this.enemy = enemy;
            this.homing = homing;
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            // The GreenBlast texture at half size, with a round geom of the same size.
            scale = 0.5f;
            IgnoreGravity = true;
            this.enemysight = 1500f;
            this.width = 100;
            this.height = 100;
            this.mass = 10;
            this.health = 50;
            allowrotation = true;
            focusOffset = new Vector2(Engine.RandomBetween(-20, 20),
                Engine.RandomBetween(-20, -100));

            blastexplosion = new FireType();
            blastexplosion.ExplodeSound = "gasbag_small";
            blastexplosion.explosiontype = 14;
            blastexplosion.expforce = 5000000;
            blastexplosion.expsize = 150;
            blastexplosion.expdamage = 20;

            // The lifetime is five seconds from creation, after which Think makes it explode.
            dietime = engine.TotalSeconds + 5;
        }

        /// <summary>
        /// Every path returns false, so the blast never pushes physically against anything. Only
        /// a Player entity sets it off.
        /// </summary>
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (dead)
            {
                return false;
            }
            if ((int)geom2.CollisionCategories == (int)FireType.GroupTypes.Player)
            {
                return false;
            }
            if (geom2.Body.Tag != null && ((Entity)geom2.Body.Tag).Classname == "Player")
            {
                Die();
            }
            return false;
        }

        public override void Pain(Vector2 Location, float amount)
        {
            health -= amount;
        }

        public override void Die()
        {
            if (dead)
            {
                return;
            }
            engine.EntitiesToRemove.Add(this);
            game.ProjectileExplode(this, this, Body, null, blastexplosion);
            dead = true;
        }

        public override void Think()
        {
            if (dead)
            {
                return;
            }

            // Running out of health and running out of time both end in the same explosion.
            if (health <= 0 || dietime < engine.TotalSeconds)
            {
                Die();
                return;
            }

            if (nexttrail < engine.TotalSeconds)
            {
                game.DeusAttackTrailSmall.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.025;
            }

            // The sprite points along the flight, flipped when flying right as GreenBlast does.
            float flightangle = (float)Math.Atan2(-Body.LinearVelocity.Y, -Body.LinearVelocity.X);
            if (Body.LinearVelocity.X > 0)
            {
                effects = SpriteEffects.FlipHorizontally;
                Body.Rotation = -flightangle + (float)Math.PI;
            }
            else
            {
                effects = SpriteEffects.None;
                Body.Rotation = flightangle;
            }

            if (!homing)
            {
                return;
            }

            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
            {
                // Each axis is clamped to 450, as GreenBlast clamps to 550, so the constant pull
                // below cannot speed it up without limit.
                Body.LinearVelocity.X = MathHelper.Clamp(Body.LinearVelocity.X, -450, 450);
                Body.LinearVelocity.Y = MathHelper.Clamp(Body.LinearVelocity.Y, -450, 450);

                Body.ApplyForce(60000 * Vector2.Normalize(focus - Body.Position));
            }
        }
    }
}
