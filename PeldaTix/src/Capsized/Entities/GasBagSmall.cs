/*
 * Gas bag entity that explodes on its own shortly after it is created. The constructor sets its
 * physics values and fills a FireType that describes the blast. Die runs from Think once about one
 * second has passed or health reaches 0, and from OnCollide on a fast impact. Die hands the blast
 * to game.ProjectileExplode and queues the entity for removal. The dead flag keeps these several
 * paths from exploding it twice.
 */
namespace PeldaTix.Capsized.Entities
{
    #region Using Statements
    using System;
    using FarseerGames.FarseerPhysics.Collisions;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    #endregion

    public class GasBagSmall : Entity
    {
        //Gameplay First
        private CapsizedGame game;

        // VARS
        private FireType gasbagexplosion;
        double starttime = 0;

        public GasBagSmall(Engine engine, Vector2 Position, string type, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            startRotation = rotation;
            Classname = "GasBagSmall";

            Random RNG = new Random();
            RNG.NextDouble();

            DefaultTextureName = "Misc\\gasbag_small";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            width = 100;
            height = 100;
            mass = 30f;
            health = 25f;
            texturegeom = true;
            allowrotation = true;
            IgnoreGravity = true;
            // Only the string "1" makes the bag fall; any other value, including null, leaves it
            // floating.
            if (type == "1")
            {
                IgnoreGravity = false;
            }

            // Think compares against this start time, so the one-second fuse begins at
            // construction.
            starttime = engine.TotalSeconds;

            gasbagexplosion = new FireType();
            gasbagexplosion.ExplodeSound = "gasbag_small";
            gasbagexplosion.explosiontype = 6;
            gasbagexplosion.expforce = 6000000;
            gasbagexplosion.expsize = 200;
            gasbagexplosion.expdamage = 40;
        }

        public override void Pain(Vector2 Location, float amount)
        {
            health -= amount;
        }

        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Geoms in collision category 256 get false and never reach the speed check below.
            if ((int)geom2.CollisionCategories == 256)
            {
                return false;
            }
            else
            {
                // An impact at a linear speed above 600 detonates the bag at once.
                if (Body.LinearVelocity.Length() > 600)
                {
                    Die();
                }

                return true;
            }
        }

        public override void Crushed(float amount, float mass, Vector2 Velocity)
        {
            // Both the arguments and the location are ignored. The fixed 25 damage equals the
            // starting health, so an undamaged bag reaches 0 and dies on the next Think.
            Pain(Body.Position - new Vector2(0, height / 2), 25);
        }

        public override void Die()
        {
            // Die can be reached from Think and OnCollide in the same frame. This guard stops a
            // second explosion and a duplicate removal entry.
            if (dead)
            {
                return;
            }

            game.ProjectileExplode(this, this, Body, null, gasbagexplosion);
            engine.EntitiesToRemove.Add(this);
            dead = true;
        }

        public override void Think()
        {
            // If starttime is 10.0, the first Think after 11.0 seconds calls Die.
            if (engine.TotalSeconds > starttime + 1)
            {
                Die();
            }

            if (health <= 0)
            {
                Die();
            }
        }
    }
}
