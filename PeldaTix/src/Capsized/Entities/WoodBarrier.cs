/*
 * Breakable wooden wall. It takes damage from heavy, fast bodies or any hit routed to Pain, with
 * sound, particles and bullet holes. Think breaks it into three debris pieces once health reaches
 * zero. The type string picks one of four wall images, and the matching part images are loaded up
 * front because Die names its debris textures from DefaultTextureName plus a part suffix. Touching
 * the EndBoss breaks it at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace PeldaTix.Capsized.Entities
{
    public class WoodBarrier : Entity
    {
        CapsizedGame game;
        /// <summary>
        /// Game time before which further hit sounds, bullet holes and hit effects are skipped.
        /// </summary>
        double NextNoise;
        public WoodBarrier(Engine engine, Vector2 Position, float rotation, String type)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            startRotation = rotation;
            Classname = "Wood";
            // Types "2" to "4" pick their walls; anything else, including empty, uses wall01.
            if (type == "4")
            {
                DefaultTextureName = "Misc\\wall04";
                engine.Content.Load<Texture2D>("Misc\\wall04-part01");
                engine.Content.Load<Texture2D>("Misc\\wall04-part02");
                engine.Content.Load<Texture2D>("Misc\\wall04-part03");
            }
            else if (type == "3")
            {
                DefaultTextureName = "Misc\\wall03";
                engine.Content.Load<Texture2D>("Misc\\wall03-part01");
                engine.Content.Load<Texture2D>("Misc\\wall03-part02");
                engine.Content.Load<Texture2D>("Misc\\wall03-part03");
            }
            else if (type == "2")
            {
                DefaultTextureName = "Misc\\wall02";
                engine.Content.Load<Texture2D>("Misc\\wall02-part01");
                engine.Content.Load<Texture2D>("Misc\\wall02-part02");
                engine.Content.Load<Texture2D>("Misc\\wall02-part03");
            }
            else
            {
                DefaultTextureName = "Misc\\wall01";
                engine.Content.Load<Texture2D>("Misc\\wall01-part01");
                engine.Content.Load<Texture2D>("Misc\\wall01-part02");
                engine.Content.Load<Texture2D>("Misc\\wall01-part03");
            }
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            allowrotation = true;
            RectangleGeom = true;
            IsStatic = true;
            Hookable = true;
            // Width follows the image, but height is fixed at 100 whatever the image height.
            width = MainTexture.Width; height = 100; mass = 200; health = 100;
        }

        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Only bodies with a Tag are checked, and that tag is read as an Entity.
            if (geom2.Body.Tag != null)
            {
                if (((Entity)geom2.Body.Tag).Classname == "EndBoss")
                {
                    Die();
                }
            }
            // Heavy impacts deal the other body's mass as damage: a 200-mass body at speed 600
            // deals 200, breaking a fresh 100-health wall. Bodies over 50 mass need speed above
            // 1000 and deal a flat 50.
            if (geom2.Body.Mass > 150 && geom2.Body.LinearVelocity.Length() > 500)
            {
                // The first contact point is used as the hit location.
                Pain(((List<Contact>)contactList)[0].Position, geom2.Body.Mass);
            }
            else if (geom2.Body.Mass > 50 && geom2.Body.LinearVelocity.Length() > 1000)
            {
                Pain(((List<Contact>)contactList)[0].Position, 50);
            }
            return true;
        }
        public override void Pain(Vector2 Location, float amount)
        {
            // Health always drops, but effects are throttled to one per 0.2 seconds per barrier.
            // The four wood cues have 25, 30, 20 and 25 percent chances.
            health -= amount;
            if (NextNoise < engine.TotalSeconds)
            {

                Random rand = new Random(); double next = rand.NextDouble();
                if (next < .25) { engine.PlayCue("Wood Moves Medium 1", engine.listener, emitter); }
                else if (next < .55) { engine.PlayCue("Wood Moves Medium 2", engine.listener, emitter); }
                else if (next < .75) { engine.PlayCue("Wood Moves Medium 3", engine.listener, emitter); }
                else if (next < 1) { engine.PlayCue("Wood Moves Medium 4", engine.listener, emitter); }
                NextNoise = engine.TotalSeconds + .2f;
                // Bullet holes also wait on the game-wide NextBulletHole time, and MainTexture
                // becomes the marked copy.
                if (game.NextBulletHole < engine.TotalSeconds)
                {
                    MainTexture = game.AddBulletHole(MainTexture, Body, Location, game.bullethole_pixels_2d, game.bullethole);
                }
                game.ObjectHit.Trigger(Location);
            }
        }
        public override void Die()
        {
            // Keeps a wall that both touches the EndBoss and reaches zero health from breaking
            // twice.
            if (dead) { return; }
            // The pieces split the wall lengthwise: with width 400 they sit at -100, 0 and +100
            // along its axis, each 100 wide and 75 tall.
            Entity debris = new Debris(engine, this.DefaultTextureName + "-part01", this.Body.Position, 1, 75, false, 1);
            Entity debris2 = new Debris(engine, this.DefaultTextureName + "-part02", this.Body.Position, 1, 75, false, 1);
            Entity debris3 = new Debris(engine, this.DefaultTextureName + "-part03", this.Body.Position, 1, 75, false, 1);
            debris.height = 75;
            debris.width = width / 4;

            debris2.height = 75;
            debris2.width = width / 4;

            debris3.height = 75;
            debris3.width = width / 4;
            engine.AddEntity(debris);
            engine.AddEntity(debris2);
            engine.AddEntity(debris3);
            debris.Body.Rotation = this.Body.Rotation;
            debris2.Body.Rotation = this.Body.Rotation;
            debris3.Body.Rotation = this.Body.Rotation;
            debris.Body.Position = this.Body.Position - (width / 4) * new Vector2((float)Math.Cos(this.Body.Rotation), (float)Math.Sin(this.Body.Rotation));
            debris2.Body.Position = this.Body.Position;
            debris3.Body.Position = this.Body.Position + (width / 4) * new Vector2((float)Math.Cos(this.Body.Rotation), (float)Math.Sin(this.Body.Rotation));
            game.WoodBreak.Trigger(debris.Body.Position);
            game.WoodBreak.Trigger(debris3.Body.Position);

            // Forces point along the wall's rotation minus a quarter turn, perpendicular to the
            // wall. The first piece gets ranges ten times those of the other two.
            debris.Body.ApplyForce(new Vector2((float)Math.Cos(this.Body.Rotation - (Math.PI / 2)) * Engine.RandomBetween(-200000, 200000), (float)Math.Sin(this.Body.Rotation - (Math.PI / 2)) * Engine.RandomBetween(800000, 500000)));
            debris2.Body.ApplyForce(new Vector2((float)Math.Cos(this.Body.Rotation - (Math.PI / 2)) * Engine.RandomBetween(-20000, 20000), (float)Math.Sin(this.Body.Rotation - (Math.PI / 2)) * Engine.RandomBetween(80000, 50000)));
            debris3.Body.ApplyForce(new Vector2((float)Math.Cos(this.Body.Rotation - (Math.PI / 2)) * Engine.RandomBetween(-20000, 20000), (float)Math.Sin(this.Body.Rotation - (Math.PI / 2)) * Engine.RandomBetween(80000, 50000)));

            engine.EntitiesToRemove.Add(this);
            Random rand = new Random(); double next = rand.NextDouble();
            // Break cues play at 30, 30 and 40 percent.
            if (next < .3) { engine.PlayCue("Wood Breaks_1", engine.listener, emitter); }
            else if (next < .6) { engine.PlayCue("Wood Breaks_2", engine.listener, emitter); }
            else { engine.PlayCue("Wood Breaks_3", engine.listener, emitter); }
            dead = true;
        }
        public override void Think()
        {
            // The collision category is reset to Cat29 on every Think.
            Geom.CollisionCategories = CollisionCategory.Cat29;
            // Pain only lowers health; the break itself happens here on the next Think.
            if (health <= 0)
            {
                Die();
            }
        }
    }
}
