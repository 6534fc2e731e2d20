/*
 * A hookable log that splits into two debris halves when it is damaged enough or hit hard.
 * OnCollide filters contacts and breaks the log on fast impacts, heavy incoming momentum or deep
 * overlap with tagged static bodies. It also plays a rate-limited scraping sound. Pain lowers
 * health, shares that sound cooldown and stamps bullet holes into the texture. Think resets the
 * collision category and calls Die at zero health.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using PeldaTix.Capsized;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Factories;
using System;
using PeldaTix.Properties;
using PeldaTix.Capsized.Weapons;


namespace PeldaTix.Capsized.Entities
{
    public class Wood : Entity
    {
        private CapsizedGame game;
        /// <summary>
        /// The earliest time another wood sound may play; OnCollide and Pain share it, with a 0.2 s
        /// gap.
        /// </summary>
        private double NextNoise;
        public Wood(Engine engine,Vector2 Position,float rotation,string type){
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            startRotation = rotation;
            Classname = "Wood";
            // Types "1" and "2" pick log1 and log2; any other value, including null, uses log3.
            if(type == "1"){
                DefaultTextureName = "Misc\\log1";
                Microsoft.Xna.Framework.Graphics.Texture2D g = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Misc\\log1_part1");
                Microsoft.Xna.Framework.Graphics.Texture2D h = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Misc\\log1_part2");
            }else if(type == "2"){
                DefaultTextureName = "Misc\\log2";
                Microsoft.Xna.Framework.Graphics.Texture2D g = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Misc\\log1_part1");
                Microsoft.Xna.Framework.Graphics.Texture2D h = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Misc\\log1_part2");
            }else{
                DefaultTextureName = "Misc\\log3";
                Microsoft.Xna.Framework.Graphics.Texture2D g = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Misc\\log1_part1");
                Microsoft.Xna.Framework.Graphics.Texture2D h = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Misc\\log1_part2");
            }
            MainTexture = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(DefaultTextureName);
            allowrotation = true;
            RectangleGeom = true;
            Hookable = true;
            HookableGrav = true;
            // Collision width follows the chosen texture's width, while height stays at 60.
            width = MainTexture.Width;
            height = 60f;
            mass = 70f;
            health = 150f;
        }
        
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList){
            // Returning false for the TempNoCollide geometry and Cat30 geometries skips all break
            // and sound checks for them.
            if (TempNoCollide == geom2) {
                return false;
            }
            if (geom2.CollisionCategories == CollisionCategory.Cat30) {
                return false;
            }
            // Moving faster than 1000 while touching a body whose Tag is not an Entity breaks the
            // log.
            if((geom2.Body.Tag as Entity) == null && Body.LinearVelocity.Length() > 1000f) {
                Die();
            }
            // This is the other body's mass times a third of its velocity. For example, mass 100
            // at 1000 units/s gives about 33333, which is over 30000, so the log breaks; at 900
            // units/s it is exactly 30000 and the log survives.
            if ((geom2.Body.Mass * (geom2.Body.LinearVelocity / 3f)).Length()> 30000f) {
                Die();
            }
            foreach(Contact contact in contactList){
                // Scrape sounds need a static other body, the log moving faster than 60 and over 2
                // units of overlap. NextDouble is below 1, so exactly one of the four cues plays,
                // with chances of 25%, 30%, 20% and 25%.
                if (NextNoise < engine.TotalSeconds && geom2.Body.IsStatic && geom1.Body.LinearVelocity.Length() > 60 && contact.Separation < -2){
                    Random rand = new Random();
                    double value = rand.NextDouble();
                    if(value < 0.25)
                        engine.PlayCue("Wood Moves Medium 1", engine.listener, emitter);
                    if (value >= 0.25 && value < 0.55)
                        engine.PlayCue("Wood Moves Medium 2", engine.listener, emitter);
                    if (value >= 0.55 && value < 0.75)
                        engine.PlayCue("Wood Moves Medium 3", engine.listener, emitter);
                    if (value >= 0.75 && value < 1)
                        engine.PlayCue("Wood Moves Medium 4", engine.listener, emitter);
                    NextNoise = engine.TotalSeconds + 0.2f;
                    game.ObjectHit.Trigger(contactList[0].Position);
                }
                // More than 50 units of overlap with a static body whose geometry has a Tag breaks
                // the log.
                if (geom2.Body.IsStatic && contact.Separation < -50f && geom2.Tag != null) {
                    Die();
                }
            }
           

            return true;
        }
        public override void Pain(Vector2 Location,float amount){
            health -= amount;
            if (NextNoise < engine.TotalSeconds){
                Random rand = new Random();
                double value = rand.NextDouble();
                if (value < 0.25)
                    engine.PlayCue("Wood Moves Medium 1", engine.listener, emitter);
                if (value >= 0.25 && value < 0.55)
                    engine.PlayCue("Wood Moves Medium 2", engine.listener, emitter);
                if (value >= 0.55 && value < 0.75)
                    engine.PlayCue("Wood Moves Medium 3", engine.listener, emitter);
                if (value >= 0.75 && value < 1)
                    engine.PlayCue("Wood Moves Medium 4", engine.listener, emitter);
                NextNoise = engine.TotalSeconds + 0.2f;

                // Holes are only added when the sound cooldown has passed and the game's hole
                // timer allows; AddBulletHole returns the texture that replaces MainTexture.
                if (game.NextBulletHole < engine.TotalSeconds) {
                    MainTexture = game.AddBulletHole(MainTexture, Body, Location, game.bullethole_pixels_2d, game.bullethole);
                }
                game.ObjectHit.Trigger(Location);
            }
        }
        public override void Die(){
            if(dead){
                return;
            }

            game.WoodBreak.Trigger(Body.Position);
            // Each half is a third of the log's width and 75 high, placed width / 4 either side of
            // the centre along the log's axis. For example, a 300-wide log gives 100-wide halves
            // 75 units from the middle.
            Entity temp = new Debris(engine, DefaultTextureName + "_part1", Body.Position, 1f, 45f, false,1);
            Entity temp2 = new Debris(engine, DefaultTextureName + "_part2", Body.Position, 1f, 45f, false,1);
            temp.height = 75f;
            temp.width = width / 3;
            temp2.height = 75f;
            temp2.width = width / 3;
            engine.AddEntity(temp);
            engine.AddEntity(temp2);
            temp.Body.Rotation = Body.Rotation;
            temp2.Body.Rotation = Body.Rotation;
            temp.Body.Position = Body.Position + (width / 4) * new Vector2((float)Math.Cos(Body.Rotation),(float)Math.Sin(Body.Rotation));
            temp2.Body.Position = Body.Position - (width / 4) * new Vector2((float)Math.Cos(Body.Rotation), (float)Math.Sin(Body.Rotation));
            // Both halves are pushed along the body's perpendicular (rotation minus π/2) with
            // random strength; the second half's force ranges are a tenth of the first's.
            temp.Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation-MathHelper.PiOver2) * Engine.RandomBetween(-200000,200000),(float)Math.Sin(Body.Rotation - MathHelper.PiOver2) * Engine.RandomBetween(800000, 500000)));
            temp2.Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation - MathHelper.PiOver2) * Engine.RandomBetween(-20000, 20000), (float)Math.Sin(Body.Rotation - MathHelper.PiOver2) * Engine.RandomBetween(80000, 50000)));
            engine.EntitiesToRemove.Add(this);
            Random rand = new Random();
            double value = rand.NextDouble();
            // Break sounds are chosen with chances of 30%, 30% and 40%.
            if(value < 0.3)
                engine.PlayCue("Wood Breaks_1", engine.listener, emitter);
            else if (value < 0.6)
                engine.PlayCue("Wood Breaks_2", engine.listener, emitter);
            else
                engine.PlayCue("Wood Breaks_3", engine.listener, emitter);

            dead = true;
        }
        public override void Think(){
            // The collision category is set back to Cat29 on every tick.
            Geom.CollisionCategories = CollisionCategory.Cat29;
            if (health <= 0){
                Die();
            }
        }
    }
}
