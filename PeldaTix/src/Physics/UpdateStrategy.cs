/*
 * Provides the base for the physics update strategies. Each strategy registers with the screen
 * manager as an observer on creation and unregisters on Dispose. Subclasses call UpdateSim to step
 * the simulator by the frame time while the engine screen is active, and Synchronize to refresh
 * each body's draw cache.
 */
using System;

using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;
using PeldaTix.NewMenu;

namespace PeldaTix.Physics
{
	public abstract class UpdateStrategy : IDisposable, ScreenManagerObserver
	{
		protected UpdateStrategy(PhysicsSimulator simulator, Engine engine)
		{
			this.simulator = simulator;
			this.engine = engine;
			engine.ScreenManager.AddObserver(this);
		}

		public abstract void PreUpdate(GameTime gameTime);

		public abstract void PostUpdate(GameTime gameTime);

		public virtual void Dispose()
		{
			this.engine.ScreenManager.RemoveObserver(this);
		}

		protected void UpdateSim(GameTime gameTime)
		{
			if (!((GameScreen)this.engine).IsActive)
			{
				return;
			}
			// Converts milliseconds to seconds, for example 16 ms becomes 0.016.
			this.simulator.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
		}

		protected void Synchronize()
		{
			for (int i = 0; i < this.simulator.BodyList.Count; i++)
			{
				// Null entries in the body list are skipped.
				if (this.simulator.BodyList[i] != null)
				{
					this.simulator.BodyList[i].SynchronizeDrawCache();
				}
			}
		}

		protected readonly PhysicsSimulator simulator;

		protected Engine engine;
	}
}
