/*
 * Implements breakable vine clusters of three types, each a static, animated body that splits into
 * two debris halves when it dies. OnCollide decides for each contact whether a heavy body breaks
 * the vines or, for types "1" and "2", passes through them slowed down. Think plays the sway
 * animation at random and calls Die once Pain has brought health to zero or below. Die spawns the
 * halves, triggers particles and a random sound, and queues removal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using PeldaTix.XNA;

namespace PeldaTix.Capsized.Entities
{
    public class Vines : Entity
    {
        CapsizedGame game;

        /// <summary>
        /// Sway animation loaded from the texture name plus "_animation"; Draw uses it in place of
        /// MainTexture.
        /// </summary>
        AnimatedTexture MainAnim;

        public Vines(Engine engine, Vector2 Position, string type)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;
            this.type = type;

            Classname = "Vines";

            // Each branch preloads the two half textures that Die later hands to Debris by name;
            // any type other than "1" or "2" gets the smaller 100x100 variant.
            if (type == "1")
            {
                DefaultTextureName = "Misc\\vines1";
                engine.Content.Load<Texture2D>("Misc\\vines1_part1");
                engine.Content.Load<Texture2D>("Misc\\vines1_part2");
                width = 200;
                height = 200;
            }
            else if(type == "2")
            {
                DefaultTextureName = "Misc\\vines2";
                engine.Content.Load<Texture2D>("Misc\\vines2_part1");
                engine.Content.Load<Texture2D>("Misc\\vines2_part2");
                width = 200;
                height = 200;
            }
            else
            {
                DefaultTextureName = "Misc\\vines3";
                engine.Content.Load<Texture2D>("Misc\\vines3_part1");
                engine.Content.Load<Texture2D>("Misc\\vines3_part2");
                width = 100;
                height = 100;
            }

            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName); 
            
            MainAnim = new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);
            MainAnim.Load(engine.Content, DefaultTextureName + "_animation", 6, 10);

            allowrotation = true;

            IsStatic = true;
            mass = 20; health = 50;
        }

        public override void Pain(Vector2 Location, float amount)
        {
            health -= amount;
        }

        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Bodies of mass 50 or less skip all of this and get a normal contact through the
            // final return true.
            if (geom2.Body.Mass > 50)
            {
                if (type == "1" || type == "2")
                {
                    // Types "1" and "2" break only on a hard hit: a speed over 800 or a force over
                    // 1,000,000. Slower heavy bodies pass through instead.
                    if (geom2.Body.LinearVelocity.Length() > 800 || geom2.Body.Force.Length() > 1000000)
                    {
                        Die();
                    }
                    else
                    {
                        if (geom2.Body.Tag != null)
                        {
                            Entity actor = (Entity)geom2.Body.Tag;
                            if (actor.Classname == "Player")
                            {
                                //Slow the player down while inside the vines
                                actor.onground = false;
                                actor.invines = true;

                                // This runs on every contact callback, so a player who stays
                                // inside loses 15% of their speed each time: 400 becomes 340, then
                                // 289.
                                geom2.Body.LinearVelocity = geom2.Body.LinearVelocity * 0.85f;
                            }
                        }
                        // Returning false lets the heavy body pass through the vines instead of
                        // bouncing off.
                        return false;
                    }
                }
                else
                {
                    // Type "3" vines break on any contact with a body heavier than 50.
                    Die();
                }
            }
            return true;
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect,
                Color, Body.DrawRotation, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);
        }

        public override void Die()
        {
            // The guard stops OnCollide and Think from spawning a second pair of halves.
            if (dead)
                return;

            game.VinesBreak.Trigger(Body.Position);

            Debris Part1 = new Debris(engine, DefaultTextureName + "_part1", Body.Position, 1f, 20f, true, 2);
            Debris Part2 = new Debris(engine, DefaultTextureName + "_part2", Body.Position, 1f, 20f, true, 2);
            Part1.noEntCollision = true;
            Part2.noEntCollision = true;
            // Each half takes the full width and half the height, so 200x200 vines give two
            // 200x100 pieces.
            Part1.height = height/2;
            Part1.width = width;
            Part2.height = height/2;
            Part2.width = width;
            engine.AddEntity(Part1);
            engine.AddEntity(Part2);
            Part1.Body.Rotation = this.Body.Rotation;
            Part2.Body.Rotation = this.Body.Rotation;
            // The halves sit height/4 on either side of the center, along the direction at
            // rotation minus 90 degrees. With rotation 0 and height 200 that direction is (0, -1),
            // so Part1 lands at Y-50 and Part2 at Y+50. The bodies are placed after the parts are
            // passed to AddEntity.
            Part1.Body.Position = this.Body.Position + (height/4 * new Vector2((float)Math.Cos(this.Body.Rotation - Math.PI / 2), (float)Math.Sin(this.Body.Rotation - Math.PI / 2)));
            Part2.Body.Position = this.Body.Position - (height/4 * new Vector2((float)Math.Cos(this.Body.Rotation - Math.PI / 2), (float)Math.Sin(this.Body.Rotation - Math.PI / 2)));
            
            Part1.Body.ApplyForce(new Vector2(200000, 200000));
            Part2.Body.ApplyForce(new Vector2(200000, 200000));
            engine.EntitiesToRemove.Add(this);


            Random RndPlayer = new Random();
            double RandType = RndPlayer.NextDouble();
            if (RandType < 0.5)
            {
                engine.PlayCue("vines1", engine.listener, emitter);
            }
            else
            {
                engine.PlayCue("vines2", engine.listener, emitter);
            }

            dead = true;
        }

        public override void Think()
        {
            // About one think in ten starts the sway; on the other thinks the animation keeps
            // running until its last frame and then pauses.
            colliding = (Engine.Random.NextDouble() < 0.1);
            if (colliding)
            {
                if (MainAnim.IsPaused)
                {
                    MainAnim.Play();
                }
            }
            else
            {
                if (MainAnim.Frame == MainAnim.framecount - 1)
                {
                    MainAnim.Pause();
                }
            }
            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            // Damage taken through Pain is checked here, not in Pain itself.
            if (health <= 0)
            {
                Die();
            }
        }
    }
}
