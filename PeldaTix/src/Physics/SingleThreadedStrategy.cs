/*
 * Steps physics on the game thread inside PostUpdate and then refreshes the body draw caches;
 * PreUpdate does nothing.
 */
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;

namespace PeldaTix.Physics
{
	internal class SingleThreadedStrategy : UpdateStrategy
	{
		public SingleThreadedStrategy(PhysicsSimulator simulator, Engine engine) : base(simulator, engine)
		{
		}

		public override void PreUpdate(GameTime gameTime)
		{
		}

		public override void PostUpdate(GameTime gameTime)
		{
			base.UpdateSim(gameTime);
			base.Synchronize();
		}
	}
}
