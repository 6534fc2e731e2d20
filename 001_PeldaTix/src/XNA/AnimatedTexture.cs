using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.XNA
{
	// Token: 0x0200018B RID: 395
	public class AnimatedTexture
	{
		// Token: 0x06000908 RID: 2312 RVA: 0x0008E290 File Offset: 0x0008C490
		public AnimatedTexture(Vector2 origin, float rotation, float scale, float depth)
		{
			// The origin argument is not stored; Load sets Origin to the centre of one frame.
			this.Rotation = rotation;
			this.Scale = scale;
			this.Depth = depth;
		}

		// Token: 0x06000909 RID: 2313 RVA: 0x0008E2B8 File Offset: 0x0008C4B8
		public void Load(ContentManager content, string asset, int frameCount, int framesPerSec)
		{
			this.Texture = content.Load<Texture2D>(asset);
			this.framecount = frameCount;
			this.TimePerFrame = 1f / (float)framesPerSec;
			this.Frame = 0;
			this.TotalElapsed = 0f;
			this.Paused = false;
			// A frameCount of zero makes this modulo and the width division throw.
			this.Frame %= this.framecount;
			// Integer division: a 500-pixel sheet with 6 frames gives 83-pixel frames and leaves 2
			// pixels unused.
			this.FrameWidth = this.Texture.Width / this.framecount;
			this.sourcerect = new Rectangle(this.FrameWidth * this.Frame, 0, this.FrameWidth, this.Texture.Height);
			this.Origin = new Vector2((float)(this.Texture.Width / this.framecount / 2), (float)(this.Texture.Height / 2));
		}

		// Token: 0x0600090A RID: 2314 RVA: 0x0008E3A4 File Offset: 0x0008C5A4
		public void LoadWithBase(ContentManager content, string asset, int basewidth, int framesPerSec)
		{
			this.Texture = content.Load<Texture2D>(asset);
			// The frame count is taken from the sheet width, e.g. a 640-pixel sheet with a base
			// width of 64 gives 10 frames.
			this.framecount = this.Texture.Width / basewidth;
			this.TimePerFrame = 1f / (float)framesPerSec;
			this.Frame = 0;
			this.TotalElapsed = 0f;
			this.Paused = false;
			this.Frame %= this.framecount;
			this.FrameWidth = this.Texture.Width / this.framecount;
			this.sourcerect = new Rectangle(this.FrameWidth * this.Frame, 0, this.FrameWidth, this.Texture.Height);
			this.Origin = new Vector2((float)(this.Texture.Width / this.framecount / 2), (float)(this.Texture.Height / 2));
		}

		// Token: 0x0600090B RID: 2315 RVA: 0x0008E49C File Offset: 0x0008C69C
		public void Load(ContentManager content, string asset, string asset2, int frameCount, int framesPerSec)
		{
			this.framecount = frameCount;
			this.Texture = content.Load<Texture2D>(asset);
			this.Texture2 = content.Load<Texture2D>(asset2);
			this.TimePerFrame = 1f / (float)framesPerSec;
			this.Frame = 0;
			this.TotalElapsed = 0f;
			this.Paused = false;
			this.Frame %= this.framecount;
			this.FrameWidth = this.Texture.Width / this.framecount;
			this.sourcerect = new Rectangle(this.FrameWidth * this.Frame, 0, this.FrameWidth, this.Texture.Height);
			this.Origin = new Vector2((float)(this.Texture.Width / this.framecount / 2), (float)(this.Texture.Height / 2));
		}

		// Token: 0x0600090C RID: 2316 RVA: 0x0008E5AC File Offset: 0x0008C7AC
		public void UpdateFrame(float elapsed)
		{
			// While paused the elapsed time is not accumulated, so resuming does not skip frames.
			if (this.Paused)
			{
				return;
			}
			this.TotalElapsed += elapsed;
			// At most one frame advances per call; a long frame leaves the surplus in TotalElapsed
			// to be spent on following calls.
			if (this.TotalElapsed > this.TimePerFrame)
			{
				// AlwaysBackwardsHack inverts the meaning of Backwards.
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
					// When a second texture is loaded, each wrap alternates between the two
					// sheets, which must share the same frame layout.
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
				this.Origin = new Vector2((float)(this.Texture.Width / this.framecount / 2), (float)(this.Texture.Height / 2));
			}
		}

		// Token: 0x1700013B RID: 315
		// (get) Token: 0x0600090D RID: 2317 RVA: 0x000290A9 File Offset: 0x000272A9
		public bool IsPaused
		{
			get
			{
				return this.Paused;
			}
		}

		// Token: 0x0600090E RID: 2318 RVA: 0x0008E6D5 File Offset: 0x0008C8D5
		public void Reset()
		{
			this.Frame = 0;
			this.TotalElapsed = 0f;
		}

		// Token: 0x0600090F RID: 2319 RVA: 0x000290B1 File Offset: 0x000272B1
		public void Stop()
		{
			// Stop also rewinds to frame 0, while Pause keeps the current frame.
			this.Pause();
			this.Reset();
		}

		// Token: 0x06000910 RID: 2320 RVA: 0x000290BF File Offset: 0x000272BF
		public void Play()
		{
			this.Paused = false;
		}

		// Token: 0x06000911 RID: 2321 RVA: 0x000290C8 File Offset: 0x000272C8
		public void Pause()
		{
			this.Paused = true;
		}

		// Token: 0x0400073A RID: 1850
		public bool Backwards;

		// Token: 0x0400073B RID: 1851
		public bool AlwaysBackwardsHack;

		// Token: 0x0400073C RID: 1852
		public Rectangle sourcerect;

		// Token: 0x0400073D RID: 1853
		public Texture2D TempTex;

		// Token: 0x0400073E RID: 1854
		public Texture2D Texture;

		// Token: 0x0400073F RID: 1855
		public Texture2D Texture2;

		// Token: 0x04000740 RID: 1856
		private int FrameWidth;

		// Token: 0x04000741 RID: 1857
		public int framecount;

		// Token: 0x04000742 RID: 1858
		private float TimePerFrame;

		// Token: 0x04000743 RID: 1859
		public int Frame;

		// Token: 0x04000744 RID: 1860
		private float TotalElapsed;

		// Token: 0x04000745 RID: 1861
		private bool Paused;

		// Token: 0x04000746 RID: 1862
		public float Rotation;

		// Token: 0x04000747 RID: 1863
		public float Scale;

		// Token: 0x04000748 RID: 1864
		public float Depth;

		// Token: 0x04000749 RID: 1865
		public Vector2 Origin;
	}
}
