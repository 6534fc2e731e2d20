/*
 * Draws one player's heads-up display: pain overlays, scoreboards, a weapon strip, health, lives,
 * fuel and powerup bars, the current weapon and its ammo, short console messages, and a compass or
 * radar aimed at the nearest objective. The constructor loads every texture and font and builds
 * HudTransform, which maps a 1024 by 720 layout onto this player's part of the screen. Think
 * updates per-call state: it fades colours in, decays pain and weapon-switch alpha, expires
 * console lines and picks the compass target for the current level or game type. Draw and
 * DrawConsole only read the fields Think leaves behind, so the compass stays hidden until Think
 * has found a target. Every fade is counted per Think call, so its speed follows how often Think
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PeldaTix.Capsized.Entities;

namespace PeldaTix.Capsized
{
    /// <summary>
    /// PlayerNumber 1 reads game.Player1Ent and 2 reads game.Player2Ent afresh on every Think and
    /// Draw, so the player entity is looked up each time rather than stored.
    /// </summary>
    public class Hud
    {
        Engine engine;
        CapsizedGame game;
        int PlayerNumber;
        /// <summary>
        /// Compass needle angle in radians from Math.Atan2; it is a field, so it keeps its last
        /// value whenever Think finds no new target.
        /// </summary>
        float needlerotate = 0;

        /// <summary>
        /// Large icons shown beside the ammo count for the current weapon, chosen by
        /// CurrentWeaponIndex from 0 (hook) to 8.
        /// </summary>
        Texture2D blaster, hook, mortar, pulse, railgun, hagar, immolator, nano, rpg;
        /// <summary>
        /// Strip icons for weapon slots 1 to 8; wp_blaster's width also sets how far the strip
        /// start moves left for each counted slot.
        /// </summary>
        Texture2D wp_blaster, wp_mortar, wp_pulse, wp_railgun, wp_hagar, wp_immolator, wp_nano, wp_rpg;
        Texture2D overlay, overlay_pain, overlay_pain1;
        Texture2D bars, fuelbar, fuelbar_orange, healthbar, timerbar, lifebar;
        Texture2D compass_rescue, compass_destroy, compass_portal, compass_alienbrain, compass_shippart, compass_blank, compass_blank_large;
        Texture2D compassobjective, compassneedle, dot, x;
        /// <summary>
        /// Radar offsets from the compass centre, rebuilt by Think for supply crates and deathmatch
        /// opponents, each clamped to at most 40 units long.
        /// </summary>
        public List<Vector2> dotPositions;
        SpriteFont HudFont, ConsoleFont, PointsFont;

        /// <summary>
        /// Nearest target chosen by Think; Draw shows the compass only when this is non-null, and
        /// since it is never reset, a target from an earlier call can persist.
        /// </summary>
        Entity currentobjective;

        /// <summary>
        /// Both start fully transparent; Think raises HudColor's alpha by 1 per call up to 175 and
        /// CursorColor's by 2 per call up to exactly 250.
        /// </summary>
        public Color HudColor;
        public Color CursorColor;
        /// <summary>
        /// 255 while the player's weapon-switch time lies ahead, then down by 5 per Think call,
        /// reaching exactly 0 after 51 calls; used as the byte alpha of the weapon strip.
        /// </summary>
        public int WeaponSwitchAlpha = 0;

        /// <summary>
        /// ConsolePos and PointsPos are reset at the start of each draw; newItem holds one radar
        /// offset while Think builds it.
        /// </summary>
        Vector2 ConsolePos, PointsPos, newItem;
        /// <summary>
        /// Maps the 1024 by 720 HUD layout into this player's screen area; built in the constructor
        /// and, for single-screen play, rebuilt by Think.
        /// </summary>
        Matrix HudTransform;

        /// <summary>
        /// Alphas of the two pain overlays: painTint rises below 25 health, painTint1 below 55.
        /// </summary>
        public float painTint, painTint1;

        /// <summary>
        /// ConsoleNotify keeps ConsoleItems to two entries; ConsoleItemsRemoved gathers expired
        /// entries so they can be removed after enumeration.
        /// </summary>
        public List<ConsoleText> ConsoleItems, ConsoleItemsRemoved;

        public Hud(Engine engine, CapsizedGame game, int PlayerNumber)
        {
            this.engine = engine;
            this.game = game;
            this.PlayerNumber = PlayerNumber;

            ConsoleItems = new List<ConsoleText>();
            ConsoleItemsRemoved = new List<ConsoleText>();

            // Alpha 0 so the HUD starts invisible and Think fades it in.
            HudColor = new Color(Color.White, 0);
            CursorColor = new Color(Color.White, 0);

            overlay = engine.Content.Load<Texture2D>("Hud\\overlay");

            // The shared pain overlays are used unless PlayerCount is not 1 and ScreenCount is
            // exactly 1, in which case each player loads its own _p1 or _p2 variant.
            if (engine.PlayerCount == 1 || engine.ScreenCount != 1)
            {
                overlay_pain = engine.Content.Load<Texture2D>("Hud\\overlay_pain");
                overlay_pain1 = engine.Content.Load<Texture2D>("Hud\\overlay_pain1");
            }
            else
            {
                if (PlayerNumber == 1)
                {
                    overlay_pain = engine.Content.Load<Texture2D>("Hud\\overlay_pain_p1");
                    overlay_pain1 = engine.Content.Load<Texture2D>("Hud\\overlay_pain1_p1");
                }
                else
                {
                    overlay_pain = engine.Content.Load<Texture2D>("Hud\\overlay_pain_p2");
                    overlay_pain1 = engine.Content.Load<Texture2D>("Hud\\overlay_pain1_p2");
                }
            }

            bars = engine.Content.Load<Texture2D>("Hud\\bars");
            blaster = engine.Content.Load<Texture2D>("Hud\\blaster");
            hook = engine.Content.Load<Texture2D>("Hud\\hook");
            mortar = engine.Content.Load<Texture2D>("Hud\\mortar");
            pulse = engine.Content.Load<Texture2D>("Hud\\pulse");
            railgun = engine.Content.Load<Texture2D>("Hud\\railgun");
            hagar = engine.Content.Load<Texture2D>("Hud\\hagar");
            immolator = engine.Content.Load<Texture2D>("Hud\\immolator");
            nano = engine.Content.Load<Texture2D>("Hud\\nano");
            rpg = engine.Content.Load<Texture2D>("Hud\\rpg");

            wp_blaster = engine.Content.Load<Texture2D>("Hud\\weapons\\blaster");
            wp_mortar = engine.Content.Load<Texture2D>("Hud\\weapons\\mortar");
            wp_pulse = engine.Content.Load<Texture2D>("Hud\\weapons\\pulse");
            wp_railgun = engine.Content.Load<Texture2D>("Hud\\weapons\\railgun");
            wp_hagar = engine.Content.Load<Texture2D>("Hud\\weapons\\hagar");
            wp_immolator = engine.Content.Load<Texture2D>("Hud\\weapons\\immolator");
            wp_nano = engine.Content.Load<Texture2D>("Hud\\weapons\\nano");
            wp_rpg = engine.Content.Load<Texture2D>("Hud\\weapons\\rpg");

            fuelbar = engine.Content.Load<Texture2D>("Hud\\fuelbar");
            fuelbar_orange = engine.Content.Load<Texture2D>("Hud\\fuelbar_orange");
            healthbar = engine.Content.Load<Texture2D>("Hud\\healthbar");
            lifebar = engine.Content.Load<Texture2D>("Hud\\lifebar");
            timerbar = engine.Content.Load<Texture2D>("Hud\\timerbar");

            compass_blank = engine.Content.Load<Texture2D>("Hud\\compass_blank");
            compass_blank_large = engine.Content.Load<Texture2D>("Hud\\compass_blank_large");
            compass_portal = engine.Content.Load<Texture2D>("Hud\\compass_portal");
            compass_alienbrain = engine.Content.Load<Texture2D>("Hud\\compass_alienbrain");
            compass_shippart = engine.Content.Load<Texture2D>("Hud\\compass_shippart");
            compass_destroy = engine.Content.Load<Texture2D>("Hud\\compass_destroy");
            compass_rescue = engine.Content.Load<Texture2D>("Hud\\compass_rescue");
            compassneedle = engine.Content.Load<Texture2D>("Hud\\compassneedle");
            dot = engine.Content.Load<Texture2D>("Hud\\dot");
            x = engine.Content.Load<Texture2D>("Hud\\x");

            dotPositions = new List<Vector2>();

            HudFont = engine.Content.Load<SpriteFont>("Fonts\\F28");
            ConsoleFont = engine.Content.Load<SpriteFont>("Fonts\\F12");
            PointsFont = engine.Content.Load<SpriteFont>("Fonts\\Franklin22");

            // Screens wider than 1500 pixels swap in the larger scoreboard font.
            if (engine.ScreenManager.ScreenWidth > 1500)
            {
                PointsFont = engine.Content.Load<SpriteFont>("Fonts\\Franklin28");
            }

            // Applied in order: shift x by (ScreenWidth - 1024) / 2 to centre the layout, shift y
            // by ScreenHeight - 720 to pin its bottom to the screen bottom, flatten z with the
            // scale, then add a vertical offset; at 1280 by 720 with several screens this gives
            // (128, 0) and then -360.
            if (engine.ScreenCount > 1)
            {
                int offsetY = -(engine.ScreenManager.ScreenHeight / 2);
                HudTransform = Matrix.CreateTranslation(new Vector3((engine.ScreenManager.ScreenWidth - 1024f) / 2f, engine.ScreenManager.ScreenHeight - 720, 0)) * Matrix.CreateScale(new Vector3(1, 1, 0)) * Matrix.CreateTranslation(new Vector3(0, offsetY, 0));
            }
            else
            {
                int offsetY = 0;

                // For player 2 the total vertical shift is (ScreenHeight - 720) + (100 -
                // ScreenHeight) = -620 at any height, so its HUD sits 620 units above player 1's.
                if (PlayerNumber == 2)
                    offsetY = 100 - engine.ScreenManager.ScreenHeight;

                HudTransform = Matrix.CreateTranslation(new Vector3((engine.ScreenManager.ScreenWidth - 1024f) / 2f, engine.ScreenManager.ScreenHeight - 720, 0)) * Matrix.CreateScale(new Vector3(1, 1, 0)) * Matrix.CreateTranslation(new Vector3(0, offsetY, 0));
            }
        }

        /// <summary>
        /// Stamps the message with engine.TotalSeconds; Think drops it once it is older than 5
        /// seconds and DrawConsole fades it by its age.
        /// </summary>
        public void ConsoleNotify(string Text, bool italic)
        {
            // ConsoleText is a value type here: the local is filled field by field without new,
            // and the language requires every field to be assigned before Add copies it.
            ConsoleText New;

            New.Text = Text;

            // Non-italic messages are shown in upper case; italic ones keep their casing.
            if (italic == false)
                New.Text = Text.ToUpper();

            New.Time = engine.TotalSeconds;
            New.italic = italic;

            ConsoleItems.Add(New);

            // A third entry pushes out the oldest at index 0, so only the two newest remain.
            if (ConsoleItems.Count > 2)
            {
                ConsoleItems.RemoveAt(0);
            }
        }

        /// <summary>
        /// Shorthand for a non-italic, upper-cased message.
        /// </summary>
        public void ConsoleNotify(string Text)
        {
            ConsoleNotify(Text, false);
        }

        /// <summary>
        /// Runs in a fixed order: colour fades, weapon-switch alpha, pain tints, console expiry,
        /// then compass selection, where later branches can replace the target picked by earlier
        /// ones.
        /// </summary>
        public void Think()
        {
            Player player = null;

            if (PlayerNumber == 1)
                player = game.Player1Ent;

            if (PlayerNumber == 2)
                player = game.Player2Ent;

            if (HudColor.A < 175)
                HudColor.A++;

            if (CursorColor.A < 250)
                CursorColor.A += 2;

            // Only single-screen transforms are rebuilt here, so they follow changes to
            // ScreenWidth and ScreenHeight; multi-screen transforms stay as the constructor built
            // them.
            if (engine.ScreenCount == 1)
            {
                int offsetY = 0;

                if (PlayerNumber == 2)
                    offsetY = 100 - engine.ScreenManager.ScreenHeight;

                HudTransform = Matrix.CreateTranslation(new Vector3((engine.ScreenManager.ScreenWidth - 1024f) / 2f, engine.ScreenManager.ScreenHeight - 720, 0)) * Matrix.CreateScale(new Vector3(1, 1, 0)) * Matrix.CreateTranslation(new Vector3(0, offsetY, 0));
            }

            // Hold the strip at full alpha while the switch window lasts, then let it fade.
            if (player.WeaponSwitchTime > engine.TotalSeconds)
            {
                WeaponSwitchAlpha = 255;
            }
            else
            {
                if (WeaponSwitchAlpha > 0)
                    WeaponSwitchAlpha -= 5;
            }

            float dis = 0;
            float closest = float.PositiveInfinity;

            // Between health 25 and 55 painTint1 is (55 - health) / 30, which is 0 at 55 and 1 at
            // 25; below 25 it is held at 1, and above 55 it fades by 0.01 per call until it is no
            // more than 0.005.
            if (player.health < 55)
            {
                if (player.health > 25)
                {
                    painTint1 = (55 - player.health) / 30;
                }
                else
                {
                    painTint1 = 1;
                }
            }
            else
            {
                if (painTint1 > 0.005f)
                    painTint1 -= 0.01f;
            }

            // painTint is (25 - health) / 25, which is 1 at 0 health and 0 at 25; at 25 and above
            // it fades the same way as painTint1.
            if (player.health < 25)
            {
                painTint = (25 - player.health) / 25;
            }
            else
            {
                if (painTint > 0.005f)
                    painTint -= 0.01f;
            }

            double GameTime;
            // Expired messages are gathered first and removed in a second loop, because a List
            // cannot be changed while foreach enumerates it; Remove matches by value, as
            // ConsoleText is a struct.
            foreach(ConsoleText item in ConsoleItems)
            {
                GameTime = engine.TotalSeconds - item.Time;

                if(GameTime > 5)
                {
                    ConsoleItemsRemoved.Add(item);
                }
            }
            foreach(ConsoleText item in ConsoleItemsRemoved)
            {
                ConsoleItems.Remove(item);
            }

            if (player == null)
                return;

            // The portal is the default target and does not update closest, so any candidate from
            // a later branch replaces it regardless of distance.
            if(game.PortalEnt != null)
            {
                // Math.Atan2 of player position minus target position gives the angle of the
                // vector from the target to the player; every target type below uses the same
                // formula.
                needlerotate = (float)Math.Atan2((player.Body.Position.Y - game.PortalEnt.Body.Position.Y), (player.Body.Position.X - game.PortalEnt.Body.Position.X));
                currentobjective = game.PortalEnt;
                compassobjective = compass_portal;
            }

            // closest is shared by all branches in this call, so a later branch takes over only if
            // its candidate is nearer than the one already chosen.
            if(game.levelnumber == 4 || game.levelnumber == 11)
            {
                foreach (AlienBrain i in game.AlienBrains)
                {
                    dis = Vector2.Distance(player.Body.Position, i.Body.Position);

                    if (dis < closest)
                    {
                        closest = dis;
                        needlerotate = (float)Math.Atan2((player.Body.Position.Y - i.Body.Position.Y), (player.Body.Position.X - i.Body.Position.X));
                        currentobjective = i;
                        compassobjective = compass_destroy;
                    }
                }
            }
            if (game.levelnumber == 5)
            {
                // While the main hook holds a ShipMate, the method returns here: the compass keeps
                // the portal heading set above, or its earlier target with no portal, and the
                // deathmatch and armless branches are skipped.
                if(player.Hook_main != null && player.Hook_main.Body1.Tag != null && ((Entity)player.Hook_main.Body1.Tag).Classname == "ShipMate")
                {
                    return;
                }
                else
                {
                    foreach (ShipMate i in game.ShipMates)
                    {
                        dis = Vector2.Distance(player.Body.Position, i.Body.Position);

                        if (dis < closest)
                        {
                            closest = dis;
                            needlerotate = (float)Math.Atan2((player.Body.Position.Y - i.Body.Position.Y), (player.Body.Position.X - i.Body.Position.X));
                            currentobjective = i;
                            compassobjective = compass_rescue;
                        }
                    }
                }
            }
            if (game.levelnumber == 6)
            {
                foreach (Priest p in game.Priests)
                {
                    dis = Vector2.Distance(player.Body.Position, p.Body.Position);

                    if (dis < closest)
                    {
                        closest = dis;
                        needlerotate = (float)Math.Atan2((player.Body.Position.Y - p.Body.Position.Y), (player.Body.Position.X - p.Body.Position.X));
                        currentobjective = p;
                        compassobjective = compass_destroy;
                    }
                }
            }
            if (game.levelnumber == 7)
            {
                foreach (HeavyGuard p in game.HeavyGuards)
                {
                    dis = Vector2.Distance(player.Body.Position, p.Body.Position);

                    if (dis < closest)
                    {
                        closest = dis;
                        needlerotate = (float)Math.Atan2((player.Body.Position.Y - p.Body.Position.Y), (player.Body.Position.X - p.Body.Position.X));
                        currentobjective = p;
                        compassobjective = compass_destroy;
                    }
                }
            }

            // Radar dots are rebuilt on each call that reaches this point, so they do not pile up
            // across frames.
            dotPositions.Clear();

            if (game.levelnumber == 9 || engine.gametype == GameType.TIMETRIAL)
            {
                foreach (SupplyCrate sc in game.SupplyCrates)
                {
                    // Crates with nodraw set are left off both the radar and the compass.
                    if (!sc.nodraw)
                    {
                        dis = Vector2.Distance(player.Body.Position, sc.Body.Position);
                        // The world offset from player to crate is divided by 80 and clamped to
                        // length 40: a crate 2000 units to the right plots at (25, 0), while one
                        // 4000 away would be 50 and is clamped to the 40-unit rim.
                        newItem = (Vector2.Subtract(sc.Body.Position, player.Body.Position) / 80);
                        if (newItem.Length() > 40)
                            newItem = Vector2.Normalize(newItem) * (40);
                        dotPositions.Add(newItem);
                        if (dis < closest)
                        {
                            closest = dis;
                            needlerotate = (float)Math.Atan2((player.Body.Position.Y - sc.Body.Position.Y), (player.Body.Position.X - sc.Body.Position.X));
                            currentobjective = sc;
                            // Crates use the blank compass face, since Draw shows the radar dots
                            // rather than a needle for them.
                            compassobjective = compass_blank;
                        }
                    }
                }
            }
            if (game.levelnumber == 10)
            {
                // Same early return as the ship-mate case, but for a hooked ShipPart; here
                // dotPositions has already been cleared.
                if (player.Hook_main != null && player.Hook_main.Body1.Tag != null && ((Entity)player.Hook_main.Body1.Tag).Classname == "ShipPart")
                {
                    return;
                }
                else
                {
                    foreach (ShipPart i in game.ShipParts)
                    {
                        dis = Vector2.Distance(player.Body.Position, i.Body.Position);
                        if (dis < closest)
                        {
                            closest = dis;
                            needlerotate = (float)Math.Atan2((player.Body.Position.Y - i.Body.Position.Y), (player.Body.Position.X - i.Body.Position.X));
                            currentobjective = i;
                            compassobjective = compass_shippart;
                        }
                    }
                }
            }
            if (game.levelnumber == 12)
            {
                // This level checks the fixed hook instead of the main hook, and skips retargeting
                // while it holds an entity whose Classname is crystal.
                if(player.Hook_fixed != null && player.Hook_fixed.Body.Tag != null && ((Entity)player.Hook_fixed.Body.Tag).Classname == "crystal")
                {
                    return;
                }
                else
                {
                    foreach(Entity entity in game.EndBosses)
                    {
                        dis = Vector2.Distance(player.Body.Position, entity.Body.Position);

                        if (dis < closest)
                        {
                            closest = dis;
                            needlerotate = (float)Math.Atan2((player.Body.Position.Y - entity.Body.Position.Y), (player.Body.Position.X - entity.Body.Position.X));
                            currentobjective = entity;
                            compassobjective = compass_destroy;
                        }
                    }
                }
            }

            // Every other living player is a candidate; offsets are divided by 40, twice the crate
            // scale, so an opponent 1000 units away plots 25 units out and anyone beyond 1600 sits
            // on the rim.
            if (engine.gametype == GameType.DEATHMATCH)
            {
                foreach (Player play in game.Players)
                {
                    if (play != player && play.dead == false)
                    {
                        dis = Vector2.Distance(player.Body.Position, play.Body.Position);
                        newItem = (Vector2.Subtract(play.Body.Position, player.Body.Position) / 40);
                        if (newItem.Length() > 40)
                            newItem = Vector2.Normalize(newItem) * (40);
                        dotPositions.Add(newItem);
                        if (dis < closest)
                        {
                            closest = dis;
                            needlerotate = (float)Math.Atan2((player.Body.Position.Y - play.Body.Position.Y), (player.Body.Position.X - play.Body.Position.X));
                            currentobjective = play;
                            compassobjective = compass_blank;
                        }
                    }
                }
            }


            // Armless mode aims at the nearest entry of engine.Enemies and adds no radar dots.
            if (engine.gametype == GameType.ARMLESS)
            {
                foreach (Entity entity in engine.Enemies)
                {
                    dis = Vector2.Distance(player.Body.Position, entity.Body.Position);

                    if (dis < closest)
                    {
                        closest = dis;
                        needlerotate = (float)Math.Atan2((player.Body.Position.Y - entity.Body.Position.Y), (player.Body.Position.X - entity.Body.Position.X));
                        currentobjective = entity;
                        compassobjective = compass_destroy;
                    }
                }
            }
        }

        /// <summary>
        /// Draws in HudTransform space with additive blending; lines start at y 580 and stack
        /// downward 20 units apiece.
        /// </summary>
        public void DrawConsole(SpriteBatch SpriteBatch)
        {
            SpriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, HudTransform);

            ConsolePos = new Vector2((1024 / 2), 580);

            double GameTime;
            float Alpha;
            float textWidth;
            foreach (ConsoleText item in ConsoleItems)
            {
                GameTime = engine.TotalSeconds - item.Time;
                // Alpha falls as 1 / age in seconds: 1 at one second, 0.5 at two, and 0.2 at five,
                // just before Think removes the line.
                Alpha = (1 / (float)GameTime);
                textWidth = ConsoleFont.MeasureString(item.Text).X;
                // Centres each line on x 512: a 200-wide string starts at 412 and ends at 612.
                ConsolePos.X = (1024 / 2) - textWidth / 2;
                // A darkener strip as wide as the text and one line high sits behind it, its alpha
                // capped at 0.35 so it stays fainter than the text.
                SpriteBatch.Draw(engine.ScreenManager.darkener, new Rectangle((int)ConsolePos.X, (int)ConsolePos.Y, (int)textWidth, 20), new Color(Color.White, Math.Min(Alpha, 0.35f)));
                SpriteBatch.DrawString(ConsoleFont, item.Text, ConsolePos, new Color(Color.White, Alpha));
                ConsolePos.Y += 20;
            }

            SpriteBatch.End();
        }

        /// <summary>
        /// Uses two sprite batches: the first in raw screen pixels for overlays, debug text and
        /// scores, the second in HudTransform space for the strip, bars, ammo and compass; it reads
        /// the values Think last set.
        /// </summary>
        public void Draw(SpriteBatch SpriteBatch)
        {
            Player player = null;

            if (PlayerNumber == 1)
                player = game.Player1Ent;

            if (PlayerNumber == 2)
                player = game.Player2Ent;
            SpriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
            // Overlays are stretched over the whole screen only when there is one screen; the pain
            // overlays take their alpha from painTint and painTint1.
            if(engine.ScreenCount == 1)
            {
                SpriteBatch.Draw(overlay, new Rectangle(0, 0, engine.ScreenManager.ScreenWidth, engine.ScreenManager.ScreenHeight), Color.White);
                
                SpriteBatch.Draw(overlay_pain, new Rectangle(0, 0, engine.ScreenManager.ScreenWidth, engine.ScreenManager.ScreenHeight), new Color(Color.White, painTint));

                SpriteBatch.Draw(overlay_pain1, new Rectangle(0, 0, engine.ScreenManager.ScreenWidth, engine.ScreenManager.ScreenHeight), new Color(Color.White, painTint1));
            }

            if (engine.DebugMode)
            {
                SpriteBatch.DrawString(ConsoleFont, engine.MousePosition.X.ToString() + " | " + engine.MousePosition.Y.ToString(), new Vector2(10, 10), Color.White);
            }

            if(engine.gametype == GameType.DEATHMATCH)
            {
                // Scoreboard at (50, 65) in screen pixels, one 22-pixel row per player in
                // game.Players order.
                PointsPos.X = 50;
                PointsPos.Y = 65;

                foreach(Player play in game.Players)
                {
                    SpriteBatch.DrawString(PointsFont, play.Name.ToUpper() + " - " + play.Score.ToString(), PointsPos, Color.White);
                    PointsPos.Y += 22;
                }
            }
            else if(engine.gametype == GameType.SURVIVAL)
            {
                PointsPos.X = 50;
                PointsPos.Y = 65;

                SpriteBatch.DrawString(PointsFont, "SCORE - " + player.Score.ToString(), PointsPos, Color.White);
            }

            SpriteBatch.End();

            SpriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, HudTransform);

            // Strip centre in layout units; in the MAIN game type, players other than 1 start
            // lower, at y 750.
            Vector2 drawPos = new Vector2(512, 615);

            

            if(engine.gametype == GameType.MAIN && PlayerNumber != 1)
                drawPos = new Vector2(512, 750);

            // Every slot in Weapons that is non-null with positive ammo moves the start left by
            // half the blaster icon width, and each drawn icon then advances by its own width;
            // with three counted slots and 64-wide icons the strip runs from 416 to 608, centred
            // on 512.
            for (int i = 0; i < player.Weapons.Length; ++i)
            {
                if (player.Weapons[i] != null && player.Weapons[i].Ammo > 0)
                {
                    drawPos.X -= (int)wp_blaster.Width / 2;
                }
            }

            // Slots 1 to 8 follow in fixed order; the selected slot is drawn at WeaponSwitchAlpha
            // and the rest at a third of it, so the whole strip fades out together after a switch.
            if (player.Weapons[1] != null && player.Weapons[1].Ammo > 0)
            {
                if (player.CurrentWeaponIndex == 1)
                {
                    SpriteBatch.Draw(wp_blaster, drawPos, new Color(HudColor, (byte)WeaponSwitchAlpha));
                }
                else
                {
                    SpriteBatch.Draw(wp_blaster, drawPos, new Color(HudColor, (byte)(WeaponSwitchAlpha / 3)));
                }

                drawPos.X += (int)wp_blaster.Width;
            }

            if (player.Weapons[2] != null && player.Weapons[2].Ammo > 0)
            {
                if (player.CurrentWeaponIndex == 2)
                {
                    SpriteBatch.Draw(wp_pulse, drawPos, new Color(HudColor, (byte)WeaponSwitchAlpha));
                }
                else
                {
                    SpriteBatch.Draw(wp_pulse, drawPos, new Color(HudColor, (byte)(WeaponSwitchAlpha / 3)));
                }

                drawPos.X += (int)wp_pulse.Width;
            }

            if (player.Weapons[3] != null && player.Weapons[3].Ammo > 0)
            {
                if (player.CurrentWeaponIndex == 3)
                {
                    SpriteBatch.Draw(wp_immolator, drawPos, new Color(HudColor, (byte)WeaponSwitchAlpha));
                }
                else
                {
                    SpriteBatch.Draw(wp_immolator, drawPos, new Color(HudColor, (byte)(WeaponSwitchAlpha / 3)));
                }

                drawPos.X += (int)wp_immolator.Width;
            }

            if (player.Weapons[4] != null && player.Weapons[4].Ammo > 0)
            {
                if (player.CurrentWeaponIndex == 4)
                {
                    SpriteBatch.Draw(wp_mortar, drawPos, new Color(HudColor, (byte)WeaponSwitchAlpha));
                }
                else
                {
                    SpriteBatch.Draw(wp_mortar, drawPos, new Color(HudColor, (byte)(WeaponSwitchAlpha / 3)));
                }

                drawPos.X += (int)wp_mortar.Width;
            }

            if (player.Weapons[5] != null && player.Weapons[5].Ammo > 0)
            {
                if (player.CurrentWeaponIndex == 5)
                {
                    SpriteBatch.Draw(wp_railgun, drawPos, new Color(HudColor, (byte)WeaponSwitchAlpha));
                }
                else
                {
                    SpriteBatch.Draw(wp_railgun, drawPos, new Color(HudColor, (byte)(WeaponSwitchAlpha / 3)));
                }

                drawPos.X += (int)wp_railgun.Width;
            }

            if (player.Weapons[6] != null && player.Weapons[6].Ammo > 0)
            {
                if (player.CurrentWeaponIndex == 6)
                {
                    SpriteBatch.Draw(wp_hagar, drawPos, new Color(HudColor, (byte)WeaponSwitchAlpha));
                }
                else
                {
                    SpriteBatch.Draw(wp_hagar, drawPos, new Color(HudColor, (byte)(WeaponSwitchAlpha / 3)));
                }

                drawPos.X += (int)wp_hagar.Width;
            }

            if (player.Weapons[7] != null && player.Weapons[7].Ammo > 0)
            {
                if (player.CurrentWeaponIndex == 7)
                {
                    SpriteBatch.Draw(wp_nano, drawPos, new Color(HudColor, (byte)WeaponSwitchAlpha));
                }
                else
                {
                    SpriteBatch.Draw(wp_nano, drawPos, new Color(HudColor, (byte)(WeaponSwitchAlpha / 3)));
                }

                drawPos.X += (int)wp_nano.Width;
            }

            if (player.Weapons[8] != null && player.Weapons[8].Ammo > 0)
            {
                if (player.CurrentWeaponIndex == 8)
                {
                    SpriteBatch.Draw(wp_rpg, drawPos, new Color(HudColor, (byte)WeaponSwitchAlpha));
                }
                else
                {
                    SpriteBatch.Draw(wp_rpg, drawPos, new Color(HudColor, (byte)(WeaponSwitchAlpha / 3)));
                }

                drawPos.X += (int)wp_rpg.Width;
            }

            // Time trial shows only the health segments, moved to y 600 and without the bars
            // frame.
            if (engine.gametype == GameType.TIMETRIAL)
            {
                for (int i = 0; i < player.health / 5; i++)
                {
                    SpriteBatch.Draw(healthbar, new Vector2(417 + 10 * i, 600), HudColor);
                }
            }
            else
            {
                SpriteBatch.Draw(bars, new Vector2(0, 650), HudColor);

                // One segment per 5 health, 10 units apart from x 27: 100 health gives 20
                // segments, the last at x 217.
                for (int i = 0; i < player.health / 5; i++)
                {
                    SpriteBatch.Draw(healthbar, new Vector2(27 + 10 * i, 675), HudColor);
                }

                // Only the first active powerup, checked in antigravity, nano, shield order, gets
                // a timer, one segment per whole second left, so 3.7 seconds shows 3; each powerup
                // draws at its own y.
                double powerup_time = 0;

                if (player.Powerup_antigravity > engine.TotalSeconds)
                {
                    powerup_time = player.Powerup_antigravity - engine.TotalSeconds;
                    for (int i = 0; i < (int)(powerup_time); i++)
                    {
                        SpriteBatch.Draw(timerbar, new Vector2(417 + 10 * i, 560), HudColor);
                    }
                }
                else if (player.Powerup_nano > engine.TotalSeconds)
                {
                    powerup_time = player.Powerup_nano - engine.TotalSeconds;
                    for (int i = 0; i < (int)(powerup_time); i++)
                    {
                        SpriteBatch.Draw(timerbar, new Vector2(417 + 10 * i, 565), HudColor);
                    }
                }
                else if (player.Powerup_shield > engine.TotalSeconds)
                {
                    powerup_time = player.Powerup_shield - engine.TotalSeconds;
                    for (int i = 0; i < (int)(powerup_time); i++)
                    {
                        SpriteBatch.Draw(timerbar, new Vector2(417 + 10 * i, 570), HudColor);
                    }
                }

                // Lives are hidden for player 2 and in survival and deathmatch; markers run
                // leftwards from x 197, and the break after index 11 caps them at 12.
                if (PlayerNumber != 2 && engine.gametype != GameType.SURVIVAL && engine.gametype != GameType.DEATHMATCH)
                {
                    for (int i = 0; i < player.Lives; i++)
                    {
                        SpriteBatch.Draw(lifebar, new Vector2(197 - 10 * i, 653), HudColor);
                        if (i > 10)
                            break;
                    }
                }

                // One segment per 5 fuel from x 400, drawn orange while JetpackRecharge is set.
                for (int i = 0; i < player.jetpackfuel / 5; i++)
                {
                    if (player.JetpackRecharge)
                    {
                        SpriteBatch.Draw(fuelbar_orange, new Vector2(400 + 10 * i, 675), HudColor);
                    }
                    else
                    {
                        SpriteBatch.Draw(fuelbar, new Vector2(400 + 10 * i, 675), HudColor);
                    }
                }

                // Large icon for the current weapon; index 0 shows the hook.
                if (player.CurrentWeaponIndex == 0)
                {
                    SpriteBatch.Draw(hook, new Vector2(780, 650), HudColor);
                }

                else if (player.CurrentWeaponIndex == 1)
                {
                    SpriteBatch.Draw(blaster, new Vector2(780, 650), HudColor);
                }
                else if (player.CurrentWeaponIndex == 2)
                {
                    SpriteBatch.Draw(pulse, new Vector2(780, 650), HudColor);
                }
                else if (player.CurrentWeaponIndex == 3)
                {
                    SpriteBatch.Draw(immolator, new Vector2(780, 650), HudColor);
                }
                else if (player.CurrentWeaponIndex == 4)
                {
                    SpriteBatch.Draw(mortar, new Vector2(780, 650), HudColor);
                }
                else if (player.CurrentWeaponIndex == 5)
                {
                    SpriteBatch.Draw(railgun, new Vector2(780, 650), HudColor);
                }
                else if (player.CurrentWeaponIndex == 6)
                {
                    SpriteBatch.Draw(hagar, new Vector2(780, 650), HudColor);
                }
                else if (player.CurrentWeaponIndex == 7)
                {
                    SpriteBatch.Draw(nano, new Vector2(780, 650), HudColor);
                }
                else if (player.CurrentWeaponIndex == 8)
                {
                    SpriteBatch.Draw(rpg, new Vector2(780, 650), HudColor);
                }

                // Counts above 99 are drawn 20 units further left to fit a third digit and appear
                // even when noammo is set; smaller counts are hidden for weapons whose primary
                // fire has noammo.
                if (player.CurrentWeapon.Ammo > 99)
                {
                    SpriteBatch.DrawString(HudFont, ((int)player.CurrentWeapon.Ammo).ToString(), new Vector2(900, 660), HudColor);
                }
                else
                {
                    if(!player.CurrentWeapon.Primary.noammo)
                        SpriteBatch.DrawString(HudFont, ((int)player.CurrentWeapon.Ammo).ToString(), new Vector2(920, 660), HudColor);
                }
            }

            // The compass is skipped when the game config disables it, for players other than 1 in
            // the MAIN game type, and in survival.
            if (!engine.ScreenManager.LoadSaveConfig.GameCfg.NoCompass)
            {
                if (engine.gametype != GameType.MAIN || PlayerNumber == 1)
                {
                    if (engine.gametype != GameType.SURVIVAL)
                    {
                        if (engine.gametype == GameType.DEATHMATCH)
                        {
                            Vector2 cpos = new Vector2(830, 510);

                            if (currentobjective != null) //Deathmatch
                            {
                                // newFrame is the compass centre minus a quarter of the dot's
                                // size; since dot and x are drawn at scale 0.5, that quarter is
                                // half their drawn size, which centres them on the compass.
                                Vector2 newFrame = cpos + new Vector2((int)(compassobjective.Width / 2), (int)(compassobjective.Height / 2)) - new Vector2((int)(dot.Width / 4), (int)dot.Height / 4);
                                SpriteBatch.Draw(compassobjective, cpos, null, HudColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                                // The x marks the player at the centre, and each dot is drawn at
                                // an offset Think computed from it.
                                SpriteBatch.Draw(x, newFrame, null, Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
                                foreach (Vector2 pos in dotPositions)
                                {
                                    SpriteBatch.Draw(dot, newFrame + pos, null, Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
                                }
                            }
                        }
                        else if (game.levelnumber == 9 || engine.gametype == GameType.TIMETRIAL)
                        {
                            // Supply-crate radar, laid out like the deathmatch one and using the
                            // same newFrame arithmetic.
                            if (currentobjective != null)
                            {
                                Vector2 cpos = new Vector2(830, 510);
                                Vector2 newFrame = cpos + new Vector2((int)(compassobjective.Width / 2), (int)(compassobjective.Height / 2)) - new Vector2((int)(dot.Width / 4), (int)dot.Height / 4);
                                SpriteBatch.Draw(compassobjective, new Vector2(830, 510), null, HudColor, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                                SpriteBatch.Draw(x, newFrame, null, Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
                                foreach (Vector2 pos in dotPositions)
                                {
                                    SpriteBatch.Draw(dot, newFrame + pos, null, Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
                                }
                            }
                        }
                        else
                        {
                            if (currentobjective != null)
                            {
                                // Needle mode: the face is drawn at (830, 510) and the needle at
                                // its centre, found from compass_portal's size.
                                SpriteBatch.Draw(compassobjective, new Vector2(830, 510), HudColor);
                                // The needle turns about its own centre by needlerotate minus the
                                // player body's rotation, so its heading is relative to how the
                                // player is turned.
                                SpriteBatch.Draw(compassneedle, new Vector2(830, 510) + new Vector2((int)(compass_portal.Width / 2), (int)(compass_portal.Height / 2)), null, HudColor,
                                    needlerotate - player.Body.Rotation, new Vector2((int)compassneedle.Width / 2, (int)compassneedle.Height / 2), 1, SpriteEffects.None, 0f);
                            }
                        }
                    }
                }
            }

            SpriteBatch.End();
        }
    }
}
