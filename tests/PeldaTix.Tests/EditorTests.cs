using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PeldaTix.LevelEditor;
using PeldaTix.NewMenu;
using Xunit;

namespace PeldaTix.Tests
{
    public class EditorTests
    {
        [Fact]
        public void ABrushDraggedInTheEditorIsSavedAndPlayedWhereItWasDropped()
        {
            using (GameHarness game = new GameHarness((ref GameConfig c) => { c.DeveloperMode = true; }))
            {
                game.TickUntil(() => game.Top<MainMenuScreen>() != null, what: "main menu");
                game.Press(Keys.Enter);
                game.TickUntil(() => game.Top<SinglePlayer>() != null, what: "campaign map");
                game.Press(Keys.Enter);
                game.Press(Keys.Enter);
                Engine level = game.Begin();
                Assert.Equal("CrashSite", level.Level);

                game.Press(Keys.Escape);
                game.TickUntil(() => game.Top<PauseMenuScreen>() != null, what: "pause menu");
                game.Press(Keys.Down);
                game.Press(Keys.Down);
                game.Press(Keys.Enter);
                // Passing the running level makes Begin skip its Engine, so the wait only ends
                // once the editor's own Engine is on top.
                Engine editor = game.Begin(level);
                Assert.IsType<Editor>(editor.Gamecode);

                // The left wall, grabbed above the entity markers and dragged 140 pixels right.
                Brush wall = editor.Brushes.Where(b => b.height > b.width).OrderBy(b => b.x).First();
                // The saved file and the replayed level are matched to this brush by its position
                // in Brushes, so the list order must survive saving and loading.
                int index = editor.Brushes.IndexOf(wall);
                float oldX = wall.x;
                Matrix view = editor.Gamecode.Camera1.Transform;
                // The grab point is the brush's horizontal centre, 300 world units above the
                // camera centre. The camera transform turns it into screen pixels, which is the
                // space the mouse works in.
                Vector2 grab = Vector2.Transform(new Vector2(wall.x + wall.width / 2, editor.Gamecode.Camera1.Position.Y - 300), view);
                Drag(game, grab, grab + new Vector2(140, 0));
                game.Press(Keys.F3);

                // Screen pixels divided by the view scale give world units. For example, at M11 =
                // 0.5 the 140-pixel drag moves the brush 280 units.
                float movedX = oldX + 140 / view.M11;
                LevelData saved;
                // The relative path resolves inside the harness folder, because GameHarness made
                // that folder the current directory.
                using (FileStream file = File.OpenRead(Path.Combine("Content", "CrashSite.lvl")))
                    saved = (LevelData)new XmlSerializer(typeof(LevelData)).Deserialize(file);
                Assert.Equal(movedX, saved.Brushes[index].x, 2);

                game.Press(Keys.Escape);
                game.TickUntil(() => game.Top<PauseMenuScreen>() != null, what: "editor pause menu");
                game.Press(Keys.Down);
                game.Press(Keys.Down);
                game.Press(Keys.Enter);
                Engine played = game.Begin(editor);
                Assert.Equal(GameType.MAIN, played.gametype);
                // The body sits at the brush's centre, while the saved x is its left edge, so half
                // the width is added.
                Assert.Equal(movedX + wall.width / 2, played.Brushes[index].Body.Position.X, 2);
                Assert.Empty(game.Logs());
            }
        }

        /// <summary>Presses the left button at one point, moves to the other in steps, lets go.</summary>
        static void Drag(GameHarness game, Vector2 from, Vector2 to)
        {
            // Five pressed states at 0, 1/4, 1/2, 3/4 and all of the way, one per frame. The
            // editor sees a press at the grab point and then steady motion before the release.
            for (int i = 0; i <= 4; i++)
            {
                Vector2 at = Vector2.Lerp(from, to, i / 4f);
                Mouse.SetState(new MouseState((int)at.X, (int)at.Y, 0, ButtonState.Pressed, ButtonState.Released,
                    ButtonState.Released, ButtonState.Released, ButtonState.Released));
                game.Tick();
            }
            Mouse.SetState(new MouseState((int)to.X, (int)to.Y, 0, ButtonState.Released, ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released));
            game.Tick();
        }
    }
}
