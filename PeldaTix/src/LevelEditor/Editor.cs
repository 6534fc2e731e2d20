using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PeldaTix.NewMenu;
using PeldaTix.Capsized.Entities;

namespace PeldaTix.LevelEditor
{
    /// <summary>
    /// The level editor. The engine keeps every brush static in EDITOR mode; the level's entities
    /// are shown as CustomEnt markers, which are the entities Levels.SaveLevel writes back. The
    /// movement keys move the camera, the left mouse button drags a brush or entity, F3 saves the
    /// level to Content\name.lvl and Esc opens the pause menu, whose PLAY LEVEL plays that file.
    /// </summary>
    public class Editor : Gamecode
    {
        // World units the camera moves per update while a movement key is held.
        const float CameraStep = 15f;

        // Entities have no size in the level file, so each marker is drawn this many units wide.
        const int MarkerSize = 64;

        Brush DragBrush;
        Entity DragEntity;
        // Added to the mouse position to give the dragged object's centre, so an object does not
        // jump to the cursor when it is picked off-centre.
        Vector2 DragOffset;
        string Help;
        string Status;
        double StatusTime;

        public Editor(Engine engine)
        {
            this.engine = engine;
            engine.ScreenManager.Game.IsMouseVisible = true;
            Camera1 = new EditorCamera(engine);
            LoadParticleEffects();

            Keybinds keys = engine.Config.Keys;
            Help = "F3: SAVE   " + keys.Up.Key + " " + keys.Left.Key + " " + keys.Down.Key + " " + keys.Right.Key
                + ": MOVE   MOUSE: DRAG   ESC: MENU";
        }

        /// <summary>
        /// Every entity of the level becomes a CustomEnt with the same class name, position, types
        /// and rotation. The camera starts on the player.
        /// </summary>
        public override void AddEntities(LevelData level)
        {
            Camera1.Position = level.camerastart;
            for (int i = 0; i < level.Entities.Length; i++)
            {
                EntData data = level.Entities[i];
                CustomEnt ent = new CustomEnt(engine, data.Classname, "Brushes\\_white", new Vector2(data.x, data.y),
                    data.type, data.type2, MarkerSize, MarkerSize, data.rotation);
                // The marker texture is drawn at the entity's size; an AnimatedBrush keeps its own
                // art at its own size.
                ent.scale = ent.width / ent.MainTexture.Width;
                if (data.Classname != "AnimatedBrush")
                {
                    ent.Color = Color.Orange;
                }
                engine.AddEntity(ent);

                if (data.Classname == "Player")
                {
                    Camera1.Position = ent.StartPosition;
                }
            }
        }

        /// <summary>
        /// Only the game clock runs. The entities' own Think is not called: CustomEnt emits its
        /// particles through Entity.ParticleËmitter, which needs a CapsizedGame.
        /// </summary>
        public override void Think()
        {
            gametime += engine.gameTime.ElapsedGameTime;
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsPauseGame(null))
            {
                engine.StopGame();
                engine.ScreenManager.AddScreen(new PauseMenuScreen(engine, null, false, false), null);
                return;
            }

            if (input.LastKeyboardState.IsKeyUp(Keys.F3) && input.CurrentKeyboardState.IsKeyDown(Keys.F3))
            {
                engine.Levels.SaveLevelFile(engine, engine.Level);
                Status = "SAVED CONTENT\\" + engine.Level.ToUpper() + ".LVL";
                StatusTime = gametime.TotalSeconds + 3;
            }

            Keybinds keys = engine.Config.Keys;
            if (input.IsDown(keys.Up)) { Camera1.Position.Y -= CameraStep; }
            if (input.IsDown(keys.Down)) { Camera1.Position.Y += CameraStep; }
            if (input.IsDown(keys.Left)) { Camera1.Position.X -= CameraStep; }
            if (input.IsDown(keys.Right)) { Camera1.Position.X += CameraStep; }

            // The mouse in world space, as the engine converts it, and in the unscaled space the
            // parallax brushes are drawn in.
            Vector2 mouse = new Vector2(input.CurrentMouseState.X, input.CurrentMouseState.Y);
            Vector2 world = Vector2.Transform(mouse, Matrix.Invert(Camera1.Transform));
            Vector2 flat = Vector2.Transform(mouse, Matrix.Invert(Camera1.TransformNoScale));

            if (input.CurrentMouseState.LeftButton != ButtonState.Pressed)
            {
                DragBrush = null;
                DragEntity = null;
            }
            else if (input.LastMouseState.LeftButton != ButtonState.Pressed)
            {
                Pick(world, flat);
            }

            if (DragEntity != null)
            {
                DragEntity.StartPosition = world + DragOffset;
                DragEntity.Body.Position = DragEntity.StartPosition;
            }
            if (DragBrush != null)
            {
                // The brush keeps its top-left corner in x and y and its centre in the body; both
                // move by the same amount, and SaveLevel writes the corner from the body.
                Vector2 move = (Parallax(DragBrush) ? flat : world) + DragOffset - BrushCenter(DragBrush);
                DragBrush.x += move.X;
                DragBrush.y += move.Y;
                DragBrush.Body.Position += move;
            }
        }

        /// <summary>
        /// Picks the topmost object under the mouse: entities, then the level's brushes, then the
        /// parallax brushes behind them, each in reverse draw order. Brushes without a texture are
        /// not drawn and cannot be picked.
        /// </summary>
        void Pick(Vector2 world, Vector2 flat)
        {
            for (int i = engine.Entities.Count - 1; i >= 0; i--)
            {
                Entity ent = engine.Entities[i];
                if (Inside(world, ent.Body.Position, ent.width, ent.height, ent.Body.Rotation))
                {
                    DragEntity = ent;
                    DragOffset = ent.Body.Position - world;
                    return;
                }
            }

            for (int pass = 0; pass < 2; pass++)
            {
                for (int i = engine.Brushes.Count - 1; i >= 0; i--)
                {
                    Brush bru = engine.Brushes[i];
                    if (bru.Texture == null || Parallax(bru) != (pass == 1))
                    {
                        continue;
                    }
                    Vector2 point = Parallax(bru) ? flat : world;
                    if (Inside(point, BrushCenter(bru), bru.width, bru.height, bru.Body.Rotation))
                    {
                        DragBrush = bru;
                        DragOffset = BrushCenter(bru) - point;
                        return;
                    }
                }
            }
        }

        static bool Parallax(Brush bru)
        {
            return bru.staticview_x != 0.0f || bru.staticview_y != 0.0f;
        }

        /// <summary>
        /// Where the engine draws the brush's centre: the body for a level brush, and for a
        /// parallax brush its x and y shifted by the camera as Engine.DrawStaticBrush does.
        /// </summary>
        Vector2 BrushCenter(Brush bru)
        {
            if (!Parallax(bru))
            {
                return bru.Body.Position;
            }
            Vector2 view = new Vector2(bru.staticview_x * Camera1.Position.X, bru.staticview_y * Camera1.Position.Y);
            if (bru.foreground)
            {
                return new Vector2(bru.x, bru.y) - view;
            }
            return new Vector2(bru.x, bru.y) + view;
        }

        static bool Inside(Vector2 point, Vector2 center, float width, float height, float rotation)
        {
            Vector2 local = Vector2.Transform(point - center, Matrix.CreateRotationZ(-rotation));
            return Math.Abs(local.X) <= width / 2 && Math.Abs(local.Y) <= height / 2;
        }

        /// <summary>
        /// Labels each entity with its class and type, and writes the help line and the last save.
        /// </summary>
        public override void Draw(SpriteBatch SpriteBatch, int Player)
        {
            SpriteFont font = engine.ScreenManager.fontsmall;

            SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Camera1.Transform);
            foreach (Entity ent in engine.Entities)
            {
                SpriteBatch.DrawString(font, ent.Classname + " " + ent.type,
                    ent.Body.DrawPosition + new Vector2(-ent.width / 2, ent.height / 2),
                    ent == DragEntity ? Color.Yellow : Color.White);
            }
            SpriteBatch.End();

            // Below the developer frame-rate counter in the top-left corner.
            SpriteBatch.Begin();
            SpriteBatch.DrawString(font, Help, new Vector2(20, 50), Color.White);
            if (StatusTime > gametime.TotalSeconds)
            {
                SpriteBatch.DrawString(font, Status, new Vector2(20, 50 + font.MeasureString(Help).Y), Color.Yellow);
            }
            SpriteBatch.End();
        }
    }
}
