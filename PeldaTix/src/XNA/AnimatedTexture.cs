/*
 * Plays a horizontal sprite strip by moving a source rectangle across equal-width frames. A Load
 * method slices the texture, UpdateFrame advances the frame once enough time has built up, and
 * callers draw with Texture, sourcerect and Origin. With the two-asset Load, the two textures swap
 * each time the strip wraps past its last frame. Playback runs backwards when exactly one of
 * Backwards and AlwaysBackwardsHack is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.XNA
{
	public class AnimatedTexture
	{
		/// <summary>
		/// Origin is not taken from the argument; the Load methods and UpdateFrame compute it.
		/// </summary>
		public AnimatedTexture(Vector2 origin, float rotation, float scale, float depth)
		{
			this.Rotation = rotation;
			this.Scale = scale;
			this.Depth = depth;
		}

		public void Load(ContentManager content, string asset, int frameCount, int framesPerSec)
		{
			this.Texture = content.Load<Texture2D>(asset);
			this.framecount = frameCount;
			// At 15 frames per second, each frame lasts about 0.0667 seconds.
			this.TimePerFrame = 1f / framesPerSec;
			this.Frame = 0;
			this.TotalElapsed = 0f;
			this.Paused = false;
			this.Frame %= this.framecount;
			// Uses integer division: a 600-wide texture with 6 frames gives 100-wide frames and an
			// origin at (50, height/2).
			this.FrameWidth = this.Texture.Width / this.framecount;
			this.sourcerect = new Rectangle(this.FrameWidth * this.Frame, 0, this.FrameWidth, this.Texture.Height);
			this.Origin = new Vector2(this.Texture.Width / this.framecount / 2, this.Texture.Height / 2);
		}

		public void LoadWithBase(ContentManager content, string asset, int basewidth, int framesPerSec)
		{
			this.Texture = content.Load<Texture2D>(asset);
			// The frame count comes from the width, so an 800-wide texture with basewidth 100
			// gives 8 frames.
			this.framecount = this.Texture.Width / basewidth;
			this.TimePerFrame = 1f / framesPerSec;
			this.Frame = 0;
			this.TotalElapsed = 0f;
			this.Paused = false;
			this.Frame %= this.framecount;
			this.FrameWidth = this.Texture.Width / this.framecount;
			this.sourcerect = new Rectangle(this.FrameWidth * this.Frame, 0, this.FrameWidth, this.Texture.Height);
			this.Origin = new Vector2(this.Texture.Width / this.framecount / 2, this.Texture.Height / 2);
		}

		/// <summary>
		/// Both textures share frameCount, and the frame width is measured from the first one.
		/// </summary>
		public void Load(ContentManager content, string asset, string asset2, int frameCount, int framesPerSec)
		{
			this.framecount = frameCount;
			this.Texture = content.Load<Texture2D>(asset);
			this.Texture2 = content.Load<Texture2D>(asset2);
			this.TimePerFrame = 1f / framesPerSec;
			this.Frame = 0;
			this.TotalElapsed = 0f;
			this.Paused = false;
			this.Frame %= this.framecount;
			this.FrameWidth = this.Texture.Width / this.framecount;
			this.sourcerect = new Rectangle(this.FrameWidth * this.Frame, 0, this.FrameWidth, this.Texture.Height);
			this.Origin = new Vector2(this.Texture.Width / this.framecount / 2, this.Texture.Height / 2);
		}

		public void UpdateFrame(float elapsed)
		{
			if (this.Paused)
			{
				return;
			}
			this.TotalElapsed += elapsed;
			// At most one frame advances per call; subtracting TimePerFrame below carries the
			// leftover time forward.
			if (this.TotalElapsed > this.TimePerFrame)
			{
				// Acts as an exclusive or: either flag alone reverses playback, and both together
				// cancel out.
				if (this.AlwaysBackwardsHack && !this.Backwards || !this.AlwaysBackwardsHack && this.Backwards)
				{
					this.Frame--;
					if (this.Frame < 0)
					{
						this.Frame = this.framecount - 1;
					}
				}
				else
				{
					this.Frame++;
				}
				// Overflow past the last frame wraps here; stepping backwards below zero wraps to
				// the last frame above.
				if (this.Frame > this.framecount - 1)
				{
					// Textures swap only on a forward wrap past the end; a backward wrap to the
					// last frame keeps the current texture.
					if (this.Texture2 != null)
					{
						this.TempTex = this.Texture;
						this.Texture = this.Texture2;
						this.Texture2 = this.TempTex;
					}
					this.Frame = 0;
				}
				this.TotalElapsed -= this.TimePerFrame;
				this.sourcerect = new Rectangle(this.FrameWidth * this.Frame, 0, this.FrameWidth, this.Texture.Height);
				this.Origin = new Vector2(this.Texture.Width / this.framecount / 2, this.Texture.Height / 2);
			}
		}

		public bool IsPaused
		{
			get
			{
				return this.Paused;
			}
		}

		public void Reset()
		{
			// sourcerect and Origin are not refreshed here; they catch up on the next frame step.
			this.Frame = 0;
			this.TotalElapsed = 0f;
		}

		public void Stop()
		{
			this.Pause();
			this.Reset();
		}

		public void Play()
		{
			this.Paused = false;
		}

		public void Pause()
		{
			this.Paused = true;
		}

		public bool Backwards;

		public bool AlwaysBackwardsHack;

		public Rectangle sourcerect;

		public Texture2D TempTex;

		public Texture2D Texture;

		public Texture2D Texture2;

		private int FrameWidth;

		public int framecount;

		private float TimePerFrame;

		public int Frame;

		private float TotalElapsed;

		private bool Paused;

		public float Rotation;

		public float Scale;

		public float Depth;

		public Vector2 Origin;
	}
}
