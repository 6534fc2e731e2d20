/*
 * Swimming enemy that chases the nearer player while in water. On contact it shoves Player1 and
 * damages it at most once per second. It dies from health loss or from a crush with enough Y
 * velocity. Think only steers while inWater is true and then clears it, so whatever sets inWater
 * must set it again before each Think for the leech to keep moving.
 */
using System;
using System.Linq;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PeldaTix.XNA;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;
using Microsoft.Xna.Framework.Audio;

namespace PeldaTix.Capsized.Entities
{
    class Leech : Entity
    {
        CapsizedGame game;
        double NextAttack;
        AnimatedTexture MainAnim;
        public Leech(Engine engine, Entity enemy, Vector2 Position)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            Classname = "Leech";
            DefaultTextureName = @"Enemies\leech\main";
            this.enemy = enemy;
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            // Joining engine.Enemies makes Debris triple its impact score against this leech and
            // makes Nanobots target it.
            engine.Enemies.Add(this);
            MainAnim = new AnimatedTexture(Vector2.Zero, 0, 1f, 1f);
            MainAnim.Load(engine.Content, @"Enemies\leech\swim", 4, 10);
            
            enemysight = 600f;

            width = 82;
            height = 55;
            mass = 50;
            allowrotation = true;
            health = 40;
        }


        #region Entity methods
        public override void Draw(SpriteBatch SpriteBatch)
        {
            SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, Body.DrawRotation, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);
        }
        /// <summary>
        /// Think puts this leech's own geometry in Cat9, so contacts with other Cat9 geometry, such
        /// as other leeches, are dropped.
        /// </summary>
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (geom2.CollisionCategories == CollisionCategory.Cat9)
                return false;
            // The base handler's return value is ignored. dead is checked after it, so a leech
            // that is already dead stops colliding.
            base.OnCollide(geom1, geom2, contactList);
            if (dead)
                return false;
            if (geom2.Body == game.Player1Ent.Body)
            {
                // One-second cooldown between attacks. Each attack pushes the player with
                // 1,000,000 force along the leech-to-player direction and deals 5 damage at the
                // leech's position.
                if (NextAttack < engine.TotalSeconds)
                {
                    geom2.Body.ApplyForce(Vector2.Normalize(geom2.Body.Position - geom1.Body.Position) * 1000000);
                    game.Player1Ent.Pain(geom1.Body.Position, 5);
                    NextAttack = engine.TotalSeconds + 1;
                }
            }
            return true;
        }
        public override void Pain(Vector2 Location, float amount)
        {
            health -= amount;
            game.GreenBlood.Trigger(Location);
        }
        /// <summary>
        /// Only a crush velocity with Y above 10 kills the leech; amount and mass are not used.
        /// </summary>
        public override void Crushed(float amount, float mass, Vector2 Velocity)
        {
            if (Velocity.Y > 10)
            {
                Die();
            }
        }
        public override void Die()
        {
            // Guard so the kill is counted and removal is queued only once.
            if (dead)
                return;
            game.GreenBlood.Trigger(Body.Position);
            game.currentKills++;
            engine.EntitiesToRemove.Add(this);
            dead = true;
        }
        public override void Think()
        {

            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
            {
                enemydistance = enemy.Body.Position - Body.Position;
            }

            if (health <= 0)
            {
                Die();
            }
            // Set again on every call so OnCollide's Cat9 filter matches this leech's own
            // category.
            Geom.CollisionCategories = CollisionCategory.Cat9;
            Body.AngularVelocity = Body.AngularVelocity * 0.95f; //to keep from rotating too fast

            if (MainAnim.IsPaused)
            {
                MainAnim.Play();
            }

            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
            // The sprite flips when the body is left of focus.
            if (Body.Position.X < focus.X)
            {
                effects = SpriteEffects.FlipHorizontally;
            }
            else
            {
                effects = SpriteEffects.None;
            }

            if (enemy != null)
            {
                if (inWater)
                {
                    // Each axis is pushed with 20000 toward the enemy only while speed that way is
                    // under 300, which caps the chase speed. For example, with the enemy to the
                    // left and an X velocity of -350, there is no X push.
                    if (enemydistance.X < 0 && Body.LinearVelocity.X>-300)
                    {
                        Body.ApplyForce(new Vector2(-20000, 0));
                    }
                    else if (enemydistance.X > 0 && Body.LinearVelocity.X<300)
                    {
                        Body.ApplyForce(new Vector2(20000, 0));
                    }

                    if (enemydistance.Y < 0 && Body.LinearVelocity.Y>-300)
                    {
                        Body.ApplyForce(new Vector2(0, -20000));
                    }
                    else if (enemydistance.Y > 0 && Body.LinearVelocity.Y < 300)
                    {
                        Body.ApplyForce(new Vector2(0, 20000));
                    }


                }
            }

            inWater = false;
            
            
        }
        #endregion
    }
}
