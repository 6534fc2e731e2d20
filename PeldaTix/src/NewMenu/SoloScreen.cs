/*
 * Solo menu with two entries: Campaign opens a loading screen for a single-player game, and Arcade
 * replaces this screen with the arcade screen. Its own input handling uses only up, down, select
 * and cancel, with no mouse hit-testing, and cancel goes back to the main menu.
 */
using System;
using Microsoft.Xna.Framework;

namespace PeldaTix.NewMenu
{
	internal class SoloScreen : MenuScreen
	{
		public SoloScreen(ScreenManager ScreenManager)
			: base("Main Menu")
		{
			// Entry order sets the indices: 0 is Campaign and 1 is Arcade.
			MenuEntry item = new MenuEntry("CAMPAIGN");
			MenuEntry item2 = new MenuEntry("ARCADE");

			item.Selected += SinglePlayerMenuEntrySelected;
			item2.Selected += ChallengesMenuEntrySelected;

			MenuEntries.Add(item);
			MenuEntries.Add(item2);
			menuoffset = new Vector2(200f, 0f);
		}

		/// <summary>
		/// Replaces the base handling: there is no mouse selection, cancel ignores noexit, and the
		/// return after select means cancel is not checked on that frame.
		/// </summary>
		public override void HandleInput(InputState input)
		{
			if (input.IsMenuUp(ControllingPlayer))
			{
				this.selectedEntry--;
				if (this.selectedEntry < 0)
				{
					this.selectedEntry = this.menuEntries.Count - 1;
				}
				this.ScreenManager.MenuTick();
			}
			if (input.IsMenuDown(ControllingPlayer))
			{
				this.selectedEntry++;
				if (this.selectedEntry >= this.menuEntries.Count)
				{
					this.selectedEntry = 0;
				}
				this.ScreenManager.MenuTick();
			}
			Microsoft.Xna.Framework.PlayerIndex playerIndex;
			if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
			{
				this.OnSelectEntry(this.selectedEntry, playerIndex);
				return;
			}
			if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
			{
				this.OnCancel(playerIndex);
			}
		}

		private void SinglePlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			// The SinglePlayer screen is handed to the loading screen with the selecting player,
			// and the fade sound plays after the load is requested.
			LoadingScreen.Load(this.ScreenManager, false, new Microsoft.Xna.Framework.PlayerIndex?(e.PlayerIndex), new GameScreen[]{
		    new SinglePlayer(this.ScreenManager)
		});
			this.ScreenManager.SoundBank.PlayCue("menu fades_02-01");
		}

		private void ChallengesMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			// This screen exits before Arcade is added, so only the arcade screen stays on top.
			this.ExitScreen();
			ScreenManager.AddScreen(new Arcade(this.ScreenManager, null), e.PlayerIndex);
		}

		/// <summary>
		/// Cancel goes back by adding a fresh main menu, rather than only closing this screen.
		/// </summary>
		protected override void OnCancel(PlayerIndex playerIndex)
		{
			ExitScreen();
			ScreenManager.AddScreen(new MainMenuScreen(ScreenManager), null);
		}
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
		}
	}
}
