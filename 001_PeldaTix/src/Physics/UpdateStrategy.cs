using System;

using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;
using PeldaTix.NewMenu;

namespace PeldaTix.Physics
{
	// Token: 0x0200002D RID: 45
	public abstract class UpdateStrategy : IDisposable, ScreenManagerObserver
	{
		// Token: 0x0600012A RID: 298 RVA: 0x000098A9 File Offset: 0x00007AA9
		protected UpdateStrategy(PhysicsSimulator simulator, Engine engine)
		{
			this.simulator = simulator;
			this.engine = engine;
			engine.ScreenManager.AddObserver(this);
		}

		// Token: 0x0600012B RID: 299
		public abstract void PreUpdate(GameTime gameTime);

		// Token: 0x0600012C RID: 300
		public abstract void PostUpdate(GameTime gameTime);

		// Token: 0x0600012D RID: 301 RVA: 0x000098DF File Offset: 0x00007ADF
		public virtual void Dispose()
		{
			this.engine.ScreenManager.RemoveObserver(this);
		}

		// Token: 0x0600012E RID: 302 RVA: 0x000098F3 File Offset: 0x00007AF3
		protected void UpdateSim(GameTime gameTime)
		{
			// No simulation runs while the engine screen is inactive, so physics freezes during
			// menus.
			if (!((GameScreen)this.engine).IsActive)
			{
				return;
			}
			// Milliseconds is whole milliseconds, so 16.7 ms steps the simulator by 0.016 s.
			this.simulator.Update((float)gameTime.ElapsedGameTime.Milliseconds * 0.001f);
		}

		// Token: 0x0600012F RID: 303 RVA: 0x00009920 File Offset: 0x00007B20
		protected void Synchronize()
		{
			// Copies each body's state into its draw cache, so drawing reads a stable snapshot and
			// not bodies the simulator is changing.
			for (int i = 0; i < this.simulator.BodyList.Count; i++)
			{
				if (this.simulator.BodyList[i] != null)
				{
					this.simulator.BodyList[i].SynchronizeDrawCache();
				}
			}
		}

		// Token: 0x040000CF RID: 207
		protected readonly PhysicsSimulator simulator;

		// Token: 0x040000D0 RID: 208
		protected Engine engine;
	}
}
