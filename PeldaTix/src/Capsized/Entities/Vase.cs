/*
 * A breakable vase prop that drops a pickup and two fragments when it shatters. The constructor
 * picks one of three texture sets from the type string, loads the matching fragment textures, and
 * sets the size, mass, health and hook flags. Pain only lowers health. Think sets the collision
 * category each tick and calls Die once health reaches zero, and OnCollide can call Die directly
 * after a hard impact or a deep contact with a tagged static body. Die runs once per vase: it
 * triggers the break effect, adds one pickup chosen by game type, level and a random roll, throws
 * two Debris halves, queues the vase for removal and plays one of two sounds.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;
using ProjectMercury.Modifiers;

using PeldaTix;
namespace PeldaTix.Capsized.Entities
{
    public class Vase : Entity
    {
        /// <summary>
        /// Cast from engine.Gamecode in the constructor; Die reads VaseBreak, levelnumber and
        /// jetpackrecharge from it.
        /// </summary>
        private CapsizedGame game;

        public Vase(Engine engine, Vector2 Position, string type, float rotation) 
		{
            this.engine = engine;
            this.game = (CapsizedGame)engine.Gamecode;

            this.StartPosition = Position;
            this.type = type;
            this.startRotation = rotation;

			this.Classname = "Vase";

            // Any type string other than "1" or "2", null included, falls through to the third
            // vase.
            if (type == "1")
            {
                this.DefaultTextureName = "Misc\\vase1";
                
                // The loaded textures are discarded here. Die later builds Debris from
                // DefaultTextureName plus "_part1" and "_part2", so these asset names must follow
                // that pattern.
                engine.Content.Load<Texture2D>("Misc\\vase1_part1");
                engine.Content.Load<Texture2D>("Misc\\vase1_part2");
            }
            else if (type == "2")
            {
                this.DefaultTextureName = "Misc\\vase2";

                engine.Content.Load<Texture2D>("Misc\\vase2_part1");
                engine.Content.Load<Texture2D>("Misc\\vase2_part2");
            }
            else
            {
                this.DefaultTextureName = "Misc\\vase3";

                engine.Content.Load<Texture2D>("Misc\\vase3_part1");
                engine.Content.Load<Texture2D>("Misc\\vase3_part2");
            }
            this.MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

			this.NoPlayerCollide = true;
            // Die gives each debris half the full width and half the height, so 50 by 25.
            this.width = 50;
            this.height = 50;
			this.mass = 60.0f;
			// Pain subtracts from this value and Think breaks the vase at zero or below, so three
			// hits of 25 break it on the next Think.
			this.health = 75.0f;

            this.texturegeom = true;
			this.allowrotation = true;
			
			this.Hookable = true;
			this.HookableGrav = true;
		}
		
		public override void Pain(Vector2 Location, float amount)
		{
			// No clamp and no Die call here; health may go negative, and the break happens in
			// Think.
			this.health -= amount;
		}
		
		public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
		{
			// Returns false for the one geometry stored in TempNoCollide, so that contact is
			// ignored.
			if (this.TempNoCollide == geom2)
			{
				return false;
			}

			// Cat30 geometry is rejected before the breaking checks, so it can never shatter the
			// vase.
			if (geom2.CollisionCategories == CollisionCategory.Cat30)
			{
				return false;
			}

			// Either condition shatters the vase: a speed above 1000, or a force above 100000 on
			// its body.
			if (this.Body.LinearVelocity.Length() > 1000 || this.Body.Force.Length() > 100000)
			{
				// The other body's entity takes 5 points of Pain at the first contact point.
				if ((Entity)geom2.Body.Tag != null)
				{
					((Entity)geom2.Body.Tag).Pain(contactList[0].Position, 5);
				}

				this.Die();
			}
			// Runs even after the Die above. The dead guard in Die makes a second call return at
			// once.
			foreach (Contact c in contactList)
			{
				// A separation below -50 means the vase has sunk more than 50 units into a static
				// body. It breaks only when that geometry has a Tag.
				if (geom2.Body.IsStatic && c.Separation < -50)
				{
					if (geom2.Tag!=null)
                    {
                        this.Die();
                    }
				}
			}
			
			// Every other case keeps the contact.
			return true;
		}
		
		public override void Die()
		{
            // OnCollide and Think can both call Die, and OnCollide can call it several times in
            // one pass. This guard keeps the drops, debris and sounds to one set.
            if (dead==true)
            {
                return;
            }
            game.VaseBreak.Trigger(Body.Position);

            Random random = new Random();
            // NextDouble returns a value in [0, 1), so each final "< 1" branch below is always
            // taken and exactly one pickup is added. For example, 0.5 gives Ammo "2" on levels 3
            // and 4, and Ammo "4" on levels above 4.
            double ramount = random.NextDouble();

            // The ARMLESS game type always drops Health whatever the level. Every pickup is offset
            // by up to 20 units on each axis.
            if (engine.gametype == GameType.ARMLESS)
            {
                int im = 2;
                Entity item = new Health(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                this.engine.AddEntity(item);
            }
            else if (game.levelnumber == 1)
            {
                // Level 1 uses no randomness: a vase below Y 17000 gives Ammo, any other gives
                // Health.
                if (this.Body.Position.Y > 17000f)
                {
                    int im = 2;
                    Entity item = new Ammo(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                    this.engine.AddEntity(item);
                }
                else
                {
                    int im = 2;
                    Entity item = new Health(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                    this.engine.AddEntity(item);
                }
            }
            else if (game.levelnumber == 2)
            {
                // Level 2: 40 percent Health, 60 percent Ammo "2".
                if (ramount < 0.4)
                {
                    int im = 2;
                    Entity item = new Health(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                    this.engine.AddEntity(item);
                }
                else if (ramount < 1)
                {
                    int im = 2;
                    Entity item = new Ammo(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                    this.engine.AddEntity(item);
                }
            }
            else if (game.levelnumber == 3 || game.levelnumber == 4)
            {
                // Levels 3 and 4: 40 percent Health, then 20 percent each for Ammo "2", Ammo "3"
                // and JetpackFuel.
                if (ramount < 0.4)
                {
                    int im = 2;
                    Entity item = new Health(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                    this.engine.AddEntity(item);
                }
                else if (ramount < 0.6)
                {
                    int im = 2;
                    Entity item = new Ammo(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                    this.engine.AddEntity(item);
                }
                else if (ramount < 0.8)
                {
                    int im = 3;
                    Entity item = new Ammo(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                    this.engine.AddEntity(item);
                }
                else if (ramount < 1)
                {
                    Entity item = new JetpackFuel(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), "");
                    this.engine.AddEntity(item);
                }
            }
            else
            {
                // Other levels: 20 percent each for Health, Ammo "3", Ammo "4" and Ammo "7", and a
                // last fifth for JetpackFuel.
                if (ramount < 0.2)
                {
                    int im = 2;
                    Entity item = new Health(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                    this.engine.AddEntity(item);
                }
                else if (ramount < 0.4)
                {
                    int im = 3;
                    Entity item = new Ammo(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                    this.engine.AddEntity(item);
                }
                else if (ramount < 0.6)
                {
                    int im = 4;
                    Entity item = new Ammo(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                    this.engine.AddEntity(item);
                }
                else if (ramount < 0.8)
                {
                    int im = 7;
                    Entity item = new Ammo(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                    this.engine.AddEntity(item);
                }
                else if (ramount < 1)
                {
                    // When jetpackrecharge is set, that last fifth gives Ammo "2" instead of fuel.
                    if (game.jetpackrecharge == false)
                    {
                        Entity item = new JetpackFuel(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), "");
                        this.engine.AddEntity(item);
                    }
                    else
                    {
                        int im = 2;
                        Entity item = new Ammo(engine, this.Body.Position + new Vector2(Engine.RandomBetween(-(float)(20), (float)(20)), Engine.RandomBetween(-(float)(20), (float)(20))), im.ToString(), true);
                        this.engine.AddEntity(item);
                    }
                }
            }


            // These names resolve to the fragment textures loaded in the constructor.
            Entity item1 = new Debris(engine, this.DefaultTextureName+"_part1", this.Body.Position, 1.0f, 20, false, 0);
            Entity item2 = new Debris(engine, this.DefaultTextureName+"_part2", this.Body.Position, 1.0f, 20, false, 0);

            item1.height = this.height/2;
            item1.width = this.width;

            item2.height = this.height / 2;
            item2.width = this.width;

            this.engine.AddEntity(item1);
            this.engine.AddEntity(item2);

            // Rotation is copied before the bodies are moved, so both halves keep the vase's
            // orientation.
            item1.Body.Rotation = this.Body.Rotation;
            item2.Body.Rotation = this.Body.Rotation;

            // The vector (cos(r - pi/2), sin(r - pi/2)) has length 1. At rotation 0 it is (0, -1),
            // so item1 lands 40 units toward -Y and item2 10 units toward +Y.
            item1.Body.Position = this.Body.Position + 40 * new Vector2((float)(Math.Cos(this.Body.Rotation - (Math.PI / 2))), (float)(Math.Sin(this.Body.Rotation - (Math.PI / 2))));
            item2.Body.Position = this.Body.Position - 10 * new Vector2((float)(Math.Cos(this.Body.Rotation - (Math.PI / 2))), (float)(Math.Sin(this.Body.Rotation - (Math.PI / 2))));

            // Each axis is scaled separately. The x force is cos times a random value in plus or
            // minus 200000. The y force is sin times a value between 500000 and 800000, so at
            // rotation 0 it pushes item1 along -Y. item2 gets one tenth of these ranges.
            item1.Body.ApplyForce(new Vector2((float)(Math.Cos(this.Body.Rotation - (Math.PI / 2))) * Engine.RandomBetween(-(float)(200000), (float)(200000)), (float)(Math.Sin(this.Body.Rotation - (Math.PI / 2))) * Engine.RandomBetween(800000, 500000)));
            item2.Body.ApplyForce(new Vector2((float)(Math.Cos(this.Body.Rotation - (Math.PI / 2))) * Engine.RandomBetween(-(float)(20000), (float)(20000)), (float)(Math.Sin(this.Body.Rotation - (Math.PI / 2))) * Engine.RandomBetween(80000, 50000)));

			// Removal is queued, not done here, so Body is still read in the rest of this method.
			this.engine.EntitiesToRemove.Add(this);

            Random rand = new Random();
            double randomno = rand.NextDouble();

            // Even chance between the two break cues.
            if (randomno < 0.5)
            {
                engine.PlayCue("vase1", engine.listener, emitter);
            }
            else
            {
                engine.PlayCue("vase2", engine.listener, emitter);
            }

			// Checked at the top of Die on any later call.
			this.dead = true;
			return;
		}

		public override void Think()
		{
            // The collision category is set again on every tick before the health check.
            Geom.CollisionCategories = CollisionCategory.Cat29;

            if (health <= 0)
            {
                this.Die();
            }
        }
    }
}
