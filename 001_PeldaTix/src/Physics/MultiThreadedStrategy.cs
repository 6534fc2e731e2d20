using System.Threading;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;

namespace PeldaTix.Physics
{
	// Token: 0x0200002E RID: 46
	internal class MultiThreadedStrategy : UpdateStrategy
	{
		// Token: 0x06000131 RID: 305 RVA: 0x00009978 File Offset: 0x00007B78
		public MultiThreadedStrategy(PhysicsSimulator simulator, Engine engine) : base(simulator, engine)
		{
			// One background thread runs the simulator; PreUpdate waits for it to finish a step
			// and PostUpdate wakes it for the next step.
			this.physicsThread = new Thread(new ThreadStart(this.StartThinking))
			{
				Name = "PhysicsThread"
			};
			this.physicsThread.Start();
		}

		// Token: 0x06000132 RID: 306 RVA: 0x000099BE File Offset: 0x00007BBE
		public override void Dispose()
		{
			// The flag is set before waking the thread, so it completes one last step and then
			// leaves its loop, which lets Join return.
			this.doExit = true;
			this.gameTime = new GameTime();
			this.processEvent.Set();
			this.physicsThread.Join();
			this.physicsThread = null;
			base.Dispose();
		}

		// Token: 0x06000133 RID: 307 RVA: 0x000099F1 File Offset: 0x00007BF1
		private void StartThinking()
		{
			while (!this.doExit)
			{
				this.processEvent.WaitOne();
				this.Think();
			}
		}

		// Token: 0x06000134 RID: 308 RVA: 0x00009A12 File Offset: 0x00007C12
		public override void PostUpdate(GameTime gameTime)
		{
			this.gameTime = gameTime;
			base.Synchronize();
			// The draw cache is synced before the thread is woken, so the copy never overlaps a
			// running step.
			this.idleEvent.Reset();
			this.processEvent.Set();
		}

		// Token: 0x06000135 RID: 309 RVA: 0x00009A2B File Offset: 0x00007C2B
		public override void PreUpdate(GameTime gameTime)
		{
			// Blocks until the previous physics step has finished, so game logic never touches
			// bodies during a step.
			this.idleEvent.WaitOne();
			base.Synchronize();
		}

		// Token: 0x06000136 RID: 310 RVA: 0x00009A3E File Offset: 0x00007C3E
		private void Think()
		{
			// Marks the thread busy for the duration of the step; idleEvent starts set, so the
			// first PreUpdate does not block.
			this.idleEvent.Reset();
			base.UpdateSim(this.gameTime);
			this.idleEvent.Set();
		}

		// Token: 0x040000D2 RID: 210
		private Thread physicsThread;

		// Token: 0x040000D3 RID: 211
		private bool doExit;

		// Token: 0x040000D4 RID: 212
		private readonly AutoResetEvent processEvent = new AutoResetEvent(false);

		// Token: 0x040000D5 RID: 213
		private readonly ManualResetEvent idleEvent = new ManualResetEvent(true);

		// Token: 0x040000D6 RID: 214
		private GameTime gameTime;
	}
}
