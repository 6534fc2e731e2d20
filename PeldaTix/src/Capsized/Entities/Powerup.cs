/*
 * Implements a pickup that pulses in size and grants a timed powerup to a nearby player. Type "2"
 * means shield and "3" means nano; any other value means antigravity, both for the texture and for
 * the effect. Each tick, Think takes the first player in list order within 120 units. If that
 * player is alive and lacks an active powerup of this kind, it sets the expiry 20 seconds ahead,
 * notifies the HUD, plays effects, logs the pickup and queues the item for removal.
 */
using System;
using Microsoft.Xna.Framework;
using PeldaTix.Capsized;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.Capsized.Entities
{
	internal class Powerup : Entity
	{
		public Powerup(Engine engine, Vector2 Position, string type)
		{
			this.engine = engine;
			this.game = (CapsizedGame)engine.Gamecode;
			this.StartPosition = Position;
			this.Classname = "Powerup";
			if (type == "2")
			{
				this.DefaultTextureName = "Items\\powerup_shield";
			}
			else if (type == "3")
			{
				this.DefaultTextureName = "Items\\powerup_nano";
			}
			else
			{
				this.DefaultTextureName = "Items\\powerup_antigravity";
			}
			this.width = 50f;
			this.height = 50f;
			this.MainTexture = engine.Content.Load<Texture2D>(this.DefaultTextureName);
			this.type = type;
			this.IsStatic = true;
			this.IgnoreGravity = true;
			this.mass = 20f;
			this.scale = 1f;
			this.scaleIncrease = 0.01f;
			this.fullbright = true;
			this.IgnoreCollisions = true;
			// White at alpha 175 draws the item partly translucent.
			this.Color = new Microsoft.Xna.Framework.Graphics.Color(Microsoft.Xna.Framework.Graphics.Color.White, 175);
		}

		public override void Think()
		{
			Player player = null;
			// Only the first player found in range is checked; if that player is dead, nothing
			// happens this tick.
			foreach (var p in game.Players)
				if (Vector2.Distance(p.Body.Position, this.Body.Position) < 120f) { player = p; break; }
			// Orients the sprite from the body's gravity vector, turned a further 3π/2.
			this.Body.Rotation = (float)Math.Atan2(this.Body.gravity.Y, this.Body.gravity.X) + MathHelper.Pi + MathHelper.PiOver2;
			// Scale moves by 0.01 per tick between 0.8 and 1.2, so each half of the pulse takes
			// about 40 ticks.
			this.scale += this.scaleIncrease;
			if (this.scale <= 0.8)
			{
				this.scaleIncrease = 0.01f;
			}
			if (this.scale >= 1.2)
			{
				this.scaleIncrease = -0.01f;
			}
			if (player != null && !player.dead)
			{
				if (this.type == "2")
				{
					// While the player's shield is still active, the item stays in the world
					// untaken, so durations do not stack.
					if (player.Powerup_shield > this.engine.TotalSeconds)
					{
						return;
					}
					if (player.Hud != null)
					{
						player.Hud.ConsoleNotify(Properties.Resources.EnergyShield);
					}
					// Expiry is stored as absolute engine time, not as a remaining duration.
					player.Powerup_shield = this.engine.TotalSeconds + 20.0;
				}
				else if (this.type == "3")
				{
					if (player.Powerup_nano > this.engine.TotalSeconds)
					{
						return;
					}
					if (player.Hud != null)
					{
						player.Hud.ConsoleNotify(Properties.Resources.NanoBots);
					}
					player.Powerup_nano = this.engine.TotalSeconds + 20.0;
				}
				else
				{
					if (player.Powerup_antigravity > this.engine.TotalSeconds)
					{
						return;
					}
					if (player.Hud != null)
					{
						player.Hud.ConsoleNotify(Properties.Resources.AntiGrav);
					}
					player.Powerup_antigravity = this.engine.TotalSeconds + 20.0;
				}
				this.game.ItemPickup.Trigger(this.Body.Position);
				// Removal is queued rather than done at once, and dead is set as well.
				this.engine.EntitiesToRemove.Add(this);
				this.engine.PlayCue("Power Up", this.engine.listener, this.emitter);
				this.engine.ScreenManager.LoadSaveConfig.AddLog(this.Body.Position, this.engine.TotalSeconds, "Powerup" + this.type);
				this.dead = true;
			}
		}

		private CapsizedGame game;
	}
}
