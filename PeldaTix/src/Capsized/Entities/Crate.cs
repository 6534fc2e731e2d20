/*
 * Crate is a breakable, hookable physics box that takes one of three looks at random and, when it
 * breaks, drops loot and two debris halves. Pain only lowers health; Think checks health each tick
 * and calls Die. OnCollide breaks the crate outright on a hard hit or on a deep overlap with a
 * tagged static body. Die does its work only once per crate, guarded by dead. It picks loot by
 * level number, game type and a random roll, spawns the halves from the part textures preloaded in
 * the constructor, queues removal and plays one of seven break sounds.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using PeldaTix.XNA;
using PeldaTix.Debug.Drawing;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using PeldaTix.Capsized.Weapons;

namespace PeldaTix.Capsized.Entities
{
    public class Crate : Entity
    {
        CapsizedGame game = null;

        public Crate(Engine engine, Vector2 Position, String type, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            this.StartPosition = Position;
            this.type = type;
            this.startRotation = rotation;
            Classname = "Crate";

            // The look is chosen per crate: a roll below 0.30 gives crate1 (140 by 140), below
            // 0.60 gives crate2, and anything higher gives crate3 (both 80 by 140).
            Random random = new Random();

            double chance = random.NextDouble();

            if (chance < 0.30)
            {
                DefaultTextureName = "Misc\\crate1";
                // The part textures are loaded here because Die builds its two Debris pieces from
                // DefaultTextureName plus "_part1" and "_part2".
                engine.Content.Load<Texture2D>("Misc\\crate1_part1");
                engine.Content.Load<Texture2D>("Misc\\crate1_part2");

                width = 140;
                height = 140;

                type = "1";
            }
            else if (chance < 0.60)
            {
                DefaultTextureName = "Misc\\crate2";
                engine.Content.Load<Texture2D>("Misc\\crate2_part1");
                engine.Content.Load<Texture2D>("Misc\\crate2_part2");

                width = 80;
                height = 140;

                type = "2";
            }
            else
            {
                DefaultTextureName = "Misc\\crate3";
                engine.Content.Load<Texture2D>("Misc\\crate3_part1");
                engine.Content.Load<Texture2D>("Misc\\crate3_part2");

                width = 80;
                height = 140;

                type = "3";
            }
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            mass = 95;
            health = 100;
            allowrotation = true;
            Hookable = true;
            HookableGrav = true;
            NoPlayerCollide = true;
            RectangleGeom = true;
        }

        /// <summary>
        /// Only lowers health; the crate breaks on the next Think that sees health at or below 0,
        /// so a single 100-point hit is enough.
        /// </summary>
        public override void Pain(Vector2 Location, float amount)
        {
            this.health -= amount;
        }

        //This is how we respond to a collidable surface. Very important.
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Returning false drops the contact, so the crate passes through its TempNoCollide
            // geom, Cat30 geoms, and other vases and crates.
            if (TempNoCollide == geom2)
                return false;

            if (geom2.CollisionCategories == CollisionCategory.Cat30)
                return false;

            if (geom2.Body.Tag != null)
            {
                Entity d = (Entity)geom2.Body.Tag;

                if (d.Classname == "Vase" || d.Classname == "Crate")
                    return false;
            }

            // A hard impact (speed over 600 or force over 100000) deals 5 damage to a tagged
            // entity at the first contact point and breaks the crate; the method still returns
            // true afterwards.
            if (Body.LinearVelocity.Length() > 600 || Body.Force.Length() > 100000)
            {
                if (geom2.Body.Tag != null)
                {
                    Entity d = (Entity)geom2.Body.Tag;

                    d.Pain(contactList[0].Position, 5);
                }

                Die();
            }

            foreach (Contact c in contactList)
            {
                Contact contact = c;

                // Sinking more than 50 units into a static body breaks the crate, but only when
                // that geom carries a tag.
                if (geom2.Body.IsStatic && contact.Separation < -50)
                {
                    if (geom2.Tag != null)
                    {
                        Die();
                    }
                    
                }
            }

            return true;
        }

        public override void Die()
        {
            // Die can be reached from OnCollide and Think more than once; the dead check means
            // only the first call spawns loot, debris and sound.
            if (dead == false)
            {
                game.MetalBreak.Trigger(Body.Position);

                Random random = new Random();

                double chance = random.NextDouble();

                // On level 1 the drop is always a type "2" spawnpoint; on level 12 it is a type
                // "2" powerup or a spawnpoint at even odds. Other levels split the roll into
                // quarters: for example, 0.6 gives powerup "3", and 0.9 gives a spawnpoint in MAIN
                // or ARMLESS games and four temporary ammo pickups otherwise.
                if (game.levelnumber == 1)
                {
                    engine.AddEntity(new Spawnpoint(engine, Body.Position + new Vector2(Engine.RandomBetween(-70, 70), Engine.RandomBetween(-70, 70)), "2"));
                }
                else if (game.levelnumber == 12)
                {
                    if (chance < 0.50)
                    {
                        engine.AddEntity(new Powerup(engine, Body.Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "2"));
                    }
                    else
                    {
                        engine.AddEntity(new Spawnpoint(engine, Body.Position + new Vector2(Engine.RandomBetween(-70, 70), Engine.RandomBetween(-70, 70)), "2"));
                    }
                }
                else
                {
                    if (chance < 0.25)
                    {
                        engine.AddEntity(new Powerup(engine, Body.Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "1"));
                    }
                    else if (chance < 0.50)
                    {
                        engine.AddEntity(new Powerup(engine, Body.Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "2"));
                    }
                    else if (chance < 0.75)
                    {
                        engine.AddEntity(new Powerup(engine, Body.Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "3"));
                    }
                    else if (chance < 1.0)
                    {
                        // NextDouble returns values below 1.0, so this last quarter always runs
                        // when it is reached.
                        if (engine.gametype == GameType.MAIN || engine.gametype == GameType.ARMLESS)
                        {
                            engine.AddEntity(new Spawnpoint(engine, Body.Position + new Vector2(Engine.RandomBetween(-70, 70), Engine.RandomBetween(-70, 70)), "2"));
                        }
                        else
                        {
                            // Temporary ammo (temp true) expires 35 seconds later and is never
                            // respawned; two pickups carry type "2" bullets and two carry type "3"
                            // explosives.
                            engine.AddEntity(new Ammo(engine, Body.Position + new Vector2(Engine.RandomBetween(-70, 70), Engine.RandomBetween(-70, 70)), "2", true));
                            engine.AddEntity(new Ammo(engine, Body.Position + new Vector2(Engine.RandomBetween(-70, 70), Engine.RandomBetween(-70, 70)), "2", true));

                            engine.AddEntity(new Ammo(engine, Body.Position + new Vector2(Engine.RandomBetween(-70, 70), Engine.RandomBetween(-70, 70)), "3", true));
                            engine.AddEntity(new Ammo(engine, Body.Position + new Vector2(Engine.RandomBetween(-70, 70), Engine.RandomBetween(-70, 70)), "3", true));
                        }
                    }
                }

                // Each half gets the crate's full width and half its height. Part2 is placed 40
                // units along the crate's local up direction and part1 10 units the other way.
                Entity d = new Debris(engine, DefaultTextureName + "_part2", Body.Position, 1, 20, false, 3);
                Entity d2 = new Debris(engine, DefaultTextureName + "_part1", Body.Position, 1, 20, false, 3);

                d.height = height / 2;
                d.width = width;

                d2.height = height / 2;
                d2.width = width;

                engine.AddEntity(d);
                engine.AddEntity(d2);

                // Rotation and position are set on the bodies after AddEntity, copying the crate's
                // rotation so that the halves line up with it.
                d.Body.Rotation = Body.Rotation;
                d2.Body.Rotation = Body.Rotation;

                // The vector (cos(r − π/2), sin(r − π/2)) is the crate's up direction in screen
                // coordinates: for r = 0 it is (0, −1).
                d.Body.Position = Body.Position + (40 * new Vector2((float)Math.Cos(Body.Rotation - Math.PI / 2), (float)Math.Sin(Body.Rotation - Math.PI / 2)));
                d2.Body.Position = Body.Position - (10 * new Vector2((float)Math.Cos(Body.Rotation - Math.PI / 2), (float)Math.Sin(Body.Rotation - Math.PI / 2)));

                // The force is scaled per component, not along the up vector. At r = 0 the x part
                // is zero and the y part pushes up by a random amount between 500000 and 800000;
                // part1 gets a range a tenth of that size.
                d.Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation - Math.PI / 2) * Engine.RandomBetween(-200000, 200000), (float)Math.Sin(Body.Rotation - Math.PI / 2) * Engine.RandomBetween(800000, 500000)));
                d2.Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation - Math.PI / 2) * Engine.RandomBetween(-20000, 20000), (float)Math.Sin(Body.Rotation - Math.PI / 2) * Engine.RandomBetween(80000, 50000)));

                engine.EntitiesToRemove.Add(this);

                // A second roll picks the break sound, split 20%, 25%, 10%, 10%, 10%, 10% and 15%
                // across the seven cues in order.
                random = new Random();

                chance = random.NextDouble();

                if (chance < 0.20)
                {
                    engine.PlayCue("metal crate destruction_01-01-long", engine.listener, emitter);
                }
                else if (chance < 0.45)
                {
                    engine.PlayCue("metal crate destruction_01-19-long", engine.listener, emitter);
                }
                else if (chance < 0.55)
                {
                    engine.PlayCue("metal crate destruction_01-03", engine.listener, emitter);
                }
                else if (chance < 0.65)
                {
                    engine.PlayCue("metal crate destruction_01-05", engine.listener, emitter);
                }
                else if (chance < 0.75)
                {
                    engine.PlayCue("metal crate destruction_01-07", engine.listener, emitter);
                }
                else if (chance < 0.85)
                {
                    engine.PlayCue("metal crate destruction_01-11", engine.listener, emitter);
                }
                else
                {
                    engine.PlayCue("metal crate destruction_01-13", engine.listener, emitter);
                }

                dead = true;
            }
        }

        public override void Think()
        {
            // The collision category is set to Cat29 again on every tick.
            this.Geom.CollisionCategories = CollisionCategory.Cat29;

            // Pain and collision damage only lower health; breaking from damage happens here.
            if (health <= 0)
            {
                Die();
            }
        }

    }
}
