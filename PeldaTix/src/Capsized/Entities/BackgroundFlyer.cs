/*
 * Drives a decorative creature in the far background. The constructor picks a sprite strip and
 * frame count from the type string, and flags the entity to ignore gravity, collisions and
 * explosions. Each tick, Think steers it toward a randomly chosen focus point and sets its
 * rotation from that heading in a way that depends on the type. Draw shifts the sprite by a
 * fraction of the camera position, which gives a parallax look.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PeldaTix.Capsized;
using PeldaTix.XNA;

namespace PeldaTix.Capsized.Entities
{
	internal class BackgroundFlyer : Entity
	{
		public BackgroundFlyer(Engine engine, Entity enemy, Vector2 Position, float rotation, string type)
		{
			this.engine = engine;
			this.game = (CapsizedGame)engine.Gamecode;
			this.StartPosition = Position;
			this.startRotation = rotation;
			this.type = type;
			this.Classname = "BackgroundFlyer";
			this.DefaultTextureName = "Background\\base";
			this.enemy = enemy;
			this.MainTexture = engine.LevelContent.Load<Texture2D>(this.DefaultTextureName);
			this.MainAnim = new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);
			// Six frames is the default strip length; "bigfloater" uses 10, and any type
			// containing "gasbag" uses 8.
			int frameCount = 6;
			if (type == "bigfloater")
			{
				frameCount = 10;
			}
			if (type.Contains("gasbag"))
			{
				frameCount = 8;
			}
			// The asset path is built from the type, and the strip is sliced into frameCount
			// equal-width frames played at 15 frames per second.
			this.MainAnim.Load(engine.LevelContent, "Background\\" + type, frameCount, 15);
			this.IgnoreGravity = true;
			this.enemysight = 700f;
			this.width = 85f;
			this.height = 85f;
			this.mass = 2f;
			this.health = 5f;
			this.allowrotation = true;
			this.NoDisable = true;
			this.InFarBackground = true;
			this.IgnoreCollisions = true;
			this.IgnoreExplosions = true;
			// Staticview feeds both Draw and Think; with 0.1, a level 2000 units wide keeps focus
			// X within 0 to 1800.
			this.Staticview = 0.1f;
			this.scale = 0.75f;
			this.maxspeed = 230f;
			// Floater types start hidden; the others start flipped vertically. For floaters, Think
			// overwrites effects every tick.
			if (!type.Contains("floater"))
			{
				this.effects = SpriteEffects.FlipVertically;
			}
			else
			{
				this.nodraw = true;
			}
			// The focus starts at the spawn point, so on the first Think the distance is 0, under
			// 200, and a random target is picked at once.
			this.focus = this.StartPosition;
		}

		public override void Draw(SpriteBatch SpriteBatch)
		{
			// Each camera coordinate is scaled by Staticview (0.1) and added to the body position,
			// so the sprite moves partly with the camera.
			Vector2 position = new Vector2(this.Staticview * this.game.Camera1.Position.X + this.Body.Position.X,
				this.Staticview * this.game.Camera1.Position.Y + this.Body.Position.Y);
			SpriteBatch.Draw(this.MainAnim.Texture, position, this.MainAnim.sourcerect, this.Color, this.Body.DrawRotation, this.MainAnim.Origin, this.scale, this.effects, 0f);
		}

		public override void Think()
		{
			// Damps spin by 5% per tick.
			this.Body.AngularVelocity = this.Body.AngularVelocity * 0.95f;
			if (this.MainAnim.IsPaused)
			{
				this.MainAnim.Play();
			}
			this.MainAnim.UpdateFrame((float)this.engine.gameTime.ElapsedGameTime.TotalSeconds);
			// Once within 200 units of the focus, a new random point is chosen, so the creature
			// keeps wandering.
			if (Vector2.Distance(this.Body.Position, this.focus) < 200f)
			{
				this.focus = new Vector2(Engine.RandomBetween(0f, this.game.levelwidth * (1f - this.Staticview)), Engine.RandomBetween(0f, this.game.levelheight * (1f - this.Staticview)));
			}
			// The vector runs from the focus to the body, so this angle points away from the
			// travel direction; the branches below add offsets to it.
			this.focus_angle = (float)Math.Atan2(this.Body.Position.Y - this.focus.Y, this.Body.Position.X - this.focus.X);
			if (this.type.Contains("floater"))
			{
				// For floaters, HeadRotation is updated only while MainRotation lies within ±π/2,
				// at 1/1.3 of that value. HeadRotation_final then eases toward it by 0.025 rad per
				// tick, so a change of 0.5 rad takes 20 ticks.
				this.MainRotation = this.focus_angle + MathHelper.PiOver2;
				if (this.MainRotation > -MathHelper.PiOver2 && this.MainRotation < MathHelper.PiOver2)
				{
					this.HeadRotation = this.MainRotation / 1.3;
				}
				if (this.HeadRotation_final < this.HeadRotation)
				{
					this.HeadRotation_final += 0.025f;
				}
				else if (this.HeadRotation_final > this.HeadRotation)
				{
					this.HeadRotation_final -= 0.025f;
				}
				this.Body.Rotation = (float)this.HeadRotation_final;
				// The sprite faces the side the focus lies on.
				if (this.focus.X < this.Body.Position.X)
				{
					this.effects = SpriteEffects.None;
				}
				else
				{
					this.effects = SpriteEffects.FlipVertically;
				}
			}
			else if (this.type.Contains("moth"))
			{
				this.Body.Rotation = this.focus_angle - MathHelper.PiOver2;
			}
			else
			{
				this.Body.Rotation = this.focus_angle;
			}
			// Each axis is clamped on its own to ±230, so diagonal speed can reach about 325.
			if (this.Body.LinearVelocity.X > this.maxspeed)
			{
				this.Body.LinearVelocity.X = this.maxspeed;
			}
			if (this.Body.LinearVelocity.Y > this.maxspeed)
			{
				this.Body.LinearVelocity.Y = this.maxspeed;
			}
			if (this.Body.LinearVelocity.X < -this.maxspeed)
			{
				this.Body.LinearVelocity.X = -this.maxspeed;
			}
			if (this.Body.LinearVelocity.Y < -this.maxspeed)
			{
				this.Body.LinearVelocity.Y = -this.maxspeed;
			}
			// A constant force of magnitude 100 pulls toward the focus, and velocity then loses 1%
			// per tick.
			this.Body.ApplyForce(Vector2.Normalize(this.focus - this.Body.Position) * 100f);
			this.Body.LinearVelocity *= 0.99f;
		}

		private CapsizedGame game;
		private AnimatedTexture MainAnim;
		private float maxspeed;
		public float MainRotation;
		/// <summary>
		/// Target head angle for floaters; HeadRotation_final is the eased value written to
		/// Body.Rotation.
		/// </summary>
		public double HeadRotation;
		public double HeadRotation_final;
	}
}
