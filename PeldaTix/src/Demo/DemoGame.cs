/*
 * Runs the demo mode. Construction sets up the demo camera and particle effects. AddEntities loads
 * a fixed log file through the save config and adds a Drawer entity for each Player in the level.
 * Input handling stops the game and opens a pause menu, and Think only adds up elapsed game time.
 */
using PeldaTix.NewMenu;

namespace PeldaTix.Demo
{
	public class DemoGame : Gamecode
	{
		public DemoGame(Engine engine)
		{
			this.engine = engine;
			this.Camera1 = new DemoCamera(engine);
			LoadParticleEffects();
		}

		public override void AddEntities(LevelData level)
		{
			engine.ScreenManager.LoadSaveConfig.LoadLog("4_575.log");
			for (int i0 = 0; i0 < level.Entities.Length; i0++)
			{
				// A Drawer is added for every Player entry; with several players, DemoDrawer keeps
				// only the last one.
				if (level.Entities[i0].Classname == "Player")
				{
					this.DemoDrawer = new Drawer(this, engine);
					engine.AddEntity(this.DemoDrawer);
				}
			}
		}
		public override void HandleInput(InputState input)
		{
			// The game is stopped before the menu check, so a pause from anyone but player one or
			// two stops it without opening a menu.
			if (input.IsPauseGame(null) && !levelcomplete)
			{
				engine.StopGame();
				if (input.IsPauseGame(new Microsoft.Xna.Framework.PlayerIndex?(Microsoft.Xna.Framework.PlayerIndex.One)))
				{
					engine.ScreenManager.AddScreen(new PauseMenuScreen(engine, null, false, checkpoint), null);
				}
				else if (input.IsPauseGame(new Microsoft.Xna.Framework.PlayerIndex?(Microsoft.Xna.Framework.PlayerIndex.Two)))
				{
					engine.ScreenManager.AddScreen(new PauseMenuScreen(engine, null, false, checkpoint), null);
				}
			}
		}
		public override void Think()
		{
			// Adds this frame's elapsed time on every Think, with no pause check here.
			gametime += engine.gameTime.ElapsedGameTime;            
		}
		public Microsoft.Xna.Framework.Graphics.Texture2D CurrentTexture;
		private Drawer DemoDrawer;
	}
}
