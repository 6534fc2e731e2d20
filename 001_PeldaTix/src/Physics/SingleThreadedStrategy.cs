using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;

namespace PeldaTix.Physics
{
	// Token: 0x0200002F RID: 47
	internal class SingleThreadedStrategy : UpdateStrategy
	{
		// Token: 0x06000138 RID: 312 RVA: 0x00009A46 File Offset: 0x00007C46
		public SingleThreadedStrategy(PhysicsSimulator simulator, Engine engine) : base(simulator, engine)
		{
		}

		// Token: 0x06000139 RID: 313 RVA: 0x0000CD6F File Offset: 0x0000AF6F
		public override void PreUpdate(GameTime gameTime)
		{
		}

		// Token: 0x0600013A RID: 314 RVA: 0x00009A50 File Offset: 0x00007C50
		public override void PostUpdate(GameTime gameTime)
		{
			// Steps physics and then refreshes the draw cache on the calling thread, after game
			// logic has run.
			base.UpdateSim(gameTime);
			base.Synchronize();
		}
	}
}
