/*
 * Runs physics on a separate thread, one step per frame. PostUpdate stores the frame time, syncs
 * draw caches and wakes the worker, which steps the simulator while the game continues. The next
 * PreUpdate blocks until that step finishes, then syncs again. idleEvent is clear while a step is
 * pending or running, and processEvent releases the worker once per signal.
 */
using System.Threading;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;

namespace PeldaTix.Physics
{
	internal class MultiThreadedStrategy : UpdateStrategy
	{
		public MultiThreadedStrategy(PhysicsSimulator simulator, Engine engine) : base(simulator, engine)
		{
			this.physicsThread = new Thread(new ThreadStart(this.StartThinking))
			{
				Name = "PhysicsThread"
			};
			this.physicsThread.Start();
		}

		public override void Dispose()
		{
			// The exit flag and a zero-elapsed GameTime are set before waking the thread, so it
			// runs one last Think, leaves its loop, and Join can return.
			this.doExit = true;
			this.gameTime = new GameTime();
			this.processEvent.Set();
			this.physicsThread.Join();
			this.physicsThread = null;
			base.Dispose();
		}

		private void StartThinking()
		{
			while (!this.doExit)
			{
				this.processEvent.WaitOne();
				this.Think();
			}
		}

		public override void PostUpdate(GameTime gameTime)
		{
			this.gameTime = gameTime;
			base.Synchronize();
			// idleEvent is cleared before the worker is signalled, so a following PreUpdate cannot
			// pass before the step has even started.
			this.idleEvent.Reset();
			this.processEvent.Set();
		}

		public override void PreUpdate(GameTime gameTime)
		{
			this.idleEvent.WaitOne();
			base.Synchronize();
		}

		private void Think()
		{
			this.idleEvent.Reset();
			base.UpdateSim(this.gameTime);
			this.idleEvent.Set();
		}

		private Thread physicsThread;

		private bool doExit;

		private readonly AutoResetEvent processEvent = new AutoResetEvent(false);

		/// <summary>
		/// Starts signalled so the first PreUpdate does not block before any step has run.
		/// </summary>
		private readonly ManualResetEvent idleEvent = new ManualResetEvent(true);

		private GameTime gameTime;
	}
}
