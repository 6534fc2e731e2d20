/*
 * Runs one player, driven either by a human (keyboard and mouse, or a gamepad) or by a simple bot,
 * and moves that player's own camera. The constructor loads textures, weapons, sounds and a
 * flashlight, then leaves the player static and almost transparent until Think releases it.
 * SetupClient attaches a camera and pad. Each frame, Think runs ClientThink for camera follow,
 * bounds, zoom and the level-end fade, then handles spawn fade-in, powerups and the hook beam
 * before base.Think. HandleInput turns input or the bot's FindGoal target into button flags, then
 * in the same call applies movement, jetpack, weapon switching, hook release and firing flags.
 * OnCollide keeps the onground and wall flags that jumping and walking read, and Die tears the
 * player down and sets the respawn time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Dynamics;
using PeldaTix.Debug.Drawing;
using PeldaTix.NewMenu;
using PeldaTix.Capsized.Weapons;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;

namespace PeldaTix.Capsized.Entities
{
    /// <summary>
    /// A Character subclass whose state is split between per-frame input flags written by
    /// HandleInput, camera state written by ClientThink, and timers that hold absolute engine times
    /// compared against engine.TotalSeconds.
    /// </summary>
    public class Player : Character
    {
        /// <summary>
        /// True while primary fire is held this frame; on a gamepad that means the right trigger is
        /// past 0.5.
        /// </summary>
        public bool FirstAttack;
        /// <summary>
        /// Previous frame's primary-fire state; semi-automatic weapons fire only when this is false
        /// and FirstAttack is true, giving one shot per press.
        /// </summary>
        public bool FirstAttack_old = false;
        public bool SecondAttack;

        /// <summary>
        /// On keyboard this is true only on the frame the hook key goes down, but on a gamepad it
        /// stays true while the left trigger is held, which is why the hook release checks test it
        /// with opposite polarity per device.
        /// </summary>
        public bool HookFire;
        /// <summary>
        /// Edge-triggered in both control schemes: true only on the frame the button or key goes
        /// from up to down.
        /// </summary>
        public bool AirBurstFire;

        /// <summary>
        /// Movement and jetpack flags, rewritten each HandleInput call from keys, the left stick,
        /// or the bot logic.
        /// </summary>
        public bool JetpackButton;
        public bool DownButton;
        public bool JumpButton;
        public bool RightButton;
        public bool LeftButton;

        /// <summary>
        /// Set with full rumble in Pain and cleared when the countdown below reaches zero.
        /// </summary>
        public bool isVibrating;
        /// <summary>
        /// Decremented by one per Think call, so the value 10 set in Pain lasts ten Think calls
        /// before the rumble is switched off.
        /// </summary>
        public float remainingVibrationDurationInMillis;

        /// <summary>
        /// Right stick scaled to about 200 units with Y flipped to screen direction; zero
        /// components are replaced by tiny values so the vector never has zero length.
        /// </summary>
        public Vector2 thumbsticks;

        public CapsizedCamera PlayerCamera;
        public Vector2 screenfocus;
        /// <summary>
        /// Last accepted aim vector for gamepad play; Draw adds it to the body position for the
        /// focus point and normalizes it for the crosshair, so it must never be zero, and the
        /// starting value aims to the right.
        /// </summary>
        public Vector2 sticks = new Vector2(100, -0.001f);

        /// <summary>
        /// Gap between the camera and the point it should reach, recomputed each ClientThink; the
        /// camera then moves a fixed fraction of it per call.
        /// </summary>
        public Vector2 CameraDistance;

        public GamePadState GamepadState;
        public GamePadState GamepadState_old;
        public KeyboardState KeyboardState;

        /// <summary>
        /// Selects which gamepad is read and rumbled; its numeric value indexes the InputState
        /// gamepad arrays.
        /// </summary>
        public PlayerIndex PlayerIndex;
        /// <summary>
        /// Chooses gamepad or keyboard-and-mouse handling throughout; for PlayerNumber 1 it is
        /// refreshed every HandleInput call from input.UsingGamepads.
        /// </summary>
        public bool UseGamepad;

        public int BotNumber;
        /// <summary>
        /// Only player number 1 gets the health-based torso texture swap in Think.
        /// </summary>
        public int PlayerNumber = 0;
        public double NearDeath_NextCameraTint;
        /// <summary>
        /// Absolute time until which the near-death state lasts; Pain pushes it eight seconds ahead
        /// whenever health falls below 25.
        /// </summary>
        public double NearDeath_TotalTime;
        /// <summary>
        /// Bots refresh their aim at most every 0.4 seconds using this time.
        /// </summary>
        public double NextBotLook;
        /// <summary>
        /// Next time a position log entry is written; advanced by exactly three seconds each time
        /// rather than reset from the current time.
        /// </summary>
        public double NextLog;

        //this is used to check for an error in camera
        public bool THEWORLDHASGONETOHELL;
        /// <summary>
        /// While this absolute time is in the future, a mouse player's camera aims halfway between
        /// the body and TempFocus.
        /// </summary>
        public double TempFocusTime;
        public Vector2 TempFocus;
        /// <summary>
        /// Per-call camera step; for example a 100-unit horizontal gap gives a step of 2 units,
        /// while a 30-unit vertical gap gives 2 units as well because the vertical divisor is
        /// smaller.
        /// </summary>
        public Vector2 CameraVelocity;

        /// <summary>
        /// Captured from MainTexture right after Initialize so Think can restore it when health
        /// recovers.
        /// </summary>
        public Texture2D TorsoOriginal;
        public Texture2D TorsoPain;
        public Texture2D TorsoPain2;
        public Texture2D TorsoAlt1;
        public Texture2D TorsoAlt2;
        public Texture2D TorsoAlt3;

        /// <summary>
        /// Looping sound for the shield powerup; Think reacquires it by name whenever it is not
        /// playing.
        /// </summary>
        public Cue push;

        public bool FlashlightTrigger;
        public bool PlayerStarting = false; //while the player is starting
        public double ShakeTime;
        public double NextShake;

        /// <summary>
        /// Powerup fields hold absolute engine times; a powerup is active while its time is greater
        /// than engine.TotalSeconds.
        /// </summary>
        public double Powerup_shield;
        public double Powerup_nano;
        public double Powerup_antigravity;
        /// <summary>
        /// When true, normal walking, jumping and jetpack are skipped and the free-flying movement
        /// in HandleInput is used instead.
        /// </summary>
        public bool NoGravityMovement;

        /// <summary>
        /// Nanobots spawned by the nano powerup; capped at five and emptied in Die.
        /// </summary>
        public List<Nanobot> Nanobots;

        /// <summary>
        /// A zero HookAbsPos1 means no hook line, which Think uses to stop the beam effect and the
        /// hook sound.
        /// </summary>
        public Vector2 HookAbsPos1, HookAbsPos2;  //used to draw the hook line

        /// <summary>
        /// Four lives normally; deathmatch and survival set Int32.MaxValue.
        /// </summary>
        public int Lives;
        /// <summary>
        /// While set, HandleInput switches the jetpack off and ignores all other input.
        /// </summary>
        public bool stunned;
        public int Score; //used in survival and Death Match modes

        public string Name;

        /// <summary>
        /// Next time oxygen damage is applied in time-trial mode, once per second.
        /// </summary>
        public double NextOxygenPain;

        /// <summary>
        /// Set by ClientThink when the camera follows a projectile; HandleInput then stops before
        /// reading controls.
        /// </summary>
        public bool onprojectile;

        //AI Stuff
        public List<Entity> AI_WaypointsHit;
        /// <summary>
        /// Bot fields: waypoints already reached or timed out, the time of the next goal search,
        /// and the last waypoint chosen, used as a retreat point.
        /// </summary>
        public double AI_WaypointTime;
        public double AI_NextGoal;
        public Entity LastGoal;

        /// <summary>
        /// Binds a camera and input device to this player. The camera must be a CapsizedCamera or
        /// the cast throws; until this runs PlayerCamera stays null and Think skips ClientThink, so
        /// bots and non-local players never move a camera.
        /// </summary>
        public void SetupClient(Camera PlayerCamera, PlayerIndex PlayerIndex, bool UseGamepad)
        {
            this.PlayerCamera = (CapsizedCamera)PlayerCamera;
            this.PlayerIndex = PlayerIndex;
            this.UseGamepad = UseGamepad;

            // Keyboard players are named Player; gamepad players get Gamepad1 to Gamepad4 from
            // their index.
            Name = "Player";

            if (UseGamepad == false)
                Name = "Player";//default
            else
            {
                if (PlayerIndex == PlayerIndex.One)
                    Name = "Gamepad1";
                else if (PlayerIndex == PlayerIndex.Two)
                    Name = "Gamepad2";
                else if (PlayerIndex == PlayerIndex.Three)
                    Name = "Gamepad3";
                else if (PlayerIndex == PlayerIndex.Four)
                    Name = "Gamepad4";
            }

            // Stops any rumble left on that pad index; unlike Die, this is done whether or not a
            // gamepad is used.
            GamePad.SetVibration(PlayerIndex, 0f, 0f);
            isVibrating = false;
        }

        /// <summary>
        /// Sets Classname before Initialize because every texture path below is built from it.
        /// </summary>
        public Player(Engine engine, Vector2 Position)
        {
            StartPosition = Position;

            Classname = "Player";

            // Number of frames in the run animation.
            runFrames = 8;
            
            // Initialize must come before the MainTexture read below, which records the default
            // torso.
            Initialize(engine, Position);

            TorsoPain = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\torso_pain");
            TorsoPain2 = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\torso_pain2");
            LegsIdle_wall = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\idle_wall");
            TorsoAlt1 = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\torso_1");
            TorsoAlt2 = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\torso_2");
            TorsoAlt3 = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\torso_3");

            // Saved so Think can swap back from the pain torsos.
            TorsoOriginal = MainTexture;

            // Starts nearly invisible; Think raises alpha by 2 per call until 250, then sets it to
            // 255.
            Color.A = 2;

            // Keeps the player frozen in place until the spawn logic in Think clears IsStatic.
            IsStatic = true;

            // Gib textures are loaded without storing the result so the content manager already
            // has them cached when gibs are spawned on death.
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib1");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib2");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib3");
            
            // Collision size in world units; Crushed and the jump dust use height / 2, which is 55
            // with integer division.
            width = 91;
            height = 110;

            mass = 100;
            health = 100;
            // No starting fuel except in deathmatch, which starts with 50.
            jetpackfuel = 0;

            if (engine.gametype == GameType.DEATHMATCH)
                jetpackfuel = 50;

            shotoffset = -5;
            projoffset = 50;

            LegShiftConstant = 5;

            // Character settings whose effect lives in the base class.
            stopInActivating = true;
            PersonalGravity = false;

            //remvoe if player is onscreen
            nodraw = true;//used to make sure player doesn't ram into anything while starting

            RedBlood = true;
            facingright = true;

            // Body-part rotation factors passed on to the base class.
            TorsoRotationConstant = 1.8f;
            HeadRotationConstant = 1.4f;
            WeaponRotationConstant = 1.25f;

            // The hook and airburst weapons use the same two textures.
            HookWeapon = new PeldaTix.Capsized.Weapons.Hook(
                engine.Content.Load<Texture2D>("Characters\\Player\\hook"),
                engine.Content.Load<Texture2D>("Projectiles\\mortar"));

            AirBurstWeapon = new PeldaTix.Capsized.Weapons.Airburst(
                engine.Content.Load<Texture2D>("Characters\\Player\\hook"),
                engine.Content.Load<Texture2D>("Projectiles\\mortar"));

            // Armless mode uses a different arm texture; HandleInput also clears every attack flag
            // in that mode.
            if (engine.gametype == GameType.ARMLESS)
            {
                Weapons[1] = new PeldaTix.Capsized.Weapons.Blaster(engine.Content.Load<Texture2D>("Characters\\Player\\armless"),
                    engine.Content.Load<Texture2D>("Projectiles\\blaster"),
                    engine.Content.Load<Texture2D>("Projectiles\\blaster_large"));
            }
            else
            {
                Weapons[1] = new PeldaTix.Capsized.Weapons.Blaster(engine.Content.Load<Texture2D>("Characters\\Player\\blaster"),
                    engine.Content.Load<Texture2D>("Projectiles\\blaster"),
                    engine.Content.Load<Texture2D>("Projectiles\\blaster_large"));
            }

            // Slot 1 is the starting weapon and the fallback the next-weapon search returns to.
            CurrentWeaponIndex = 1;
            CurrentWeapon = Weapons[CurrentWeaponIndex];

            // Two line brushes for the hook, a wide translucent cyan one and a narrow white one,
            // both loaded onto the graphics device below.
            Hookline = new LineBrush(12, new Color(new Vector4(0.29f, 0.89f, 0.89f, 0.8f)));
            Hookline2 = new LineBrush(8, new Color(new Vector4(1f, 1f, 1f, 1f)));

            Hookline.Load(engine.ScreenManager.GraphicsDevice);
            Hookline2.Load(engine.ScreenManager.GraphicsDevice);

            // Looping cues fetched once; jetscue and weaponcue are stopped right away so they
            // start in a stopped state.
            jetpackcue = engine.Sound.GetCue("low");
            hookcue = engine.Sound.GetCue("hook_idle");
            weaponcue = engine.Sound.GetCue("blaster_chargeup");
            jetscue = engine.Sound.GetCue("Player Jets - RUN");

            jetscue.Stop(AudioStopOptions.Immediate);
            weaponcue.Stop(AudioStopOptions.Immediate);

            // Only these two cues are added to the engine's sound cue list here.
            engine.SoundCues.Add(jetpackcue);
            engine.SoundCues.Add(weaponcue);

            // The flashlight is a separate entity added to the engine and disabled at start;
            // HandleInput toggles it and Think moves it each call.
            FlashLight = new Light(engine, Position, 1024, 768, 0, Color.White);
            FlashLight.MainTexture = engine.FlashLightTexture;
            engine.AddEntity(FlashLight);
            FlashLight.disabled = true;

            Lives = 4;

            // Modes with endless respawns get effectively unlimited lives.
            if (engine.gametype == GameType.DEATHMATCH || engine.gametype == GameType.SURVIVAL)
                Lives = Int32.MaxValue;

            // Both flags are cleared by Think once spawning ends, so nothing targets the player
            // while it fades in.
            PlayerStarting = true;
            game.NoTargetMode = true;

            push = engine.Sound.GetCue("priest_push");
            push.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(push);

            // Die and Think walk these lists, so they must exist before the first update.
            AI_WaypointsHit = new List<Entity>();

            Nanobots = new List<Nanobot>();

            NoCollisionBrushes = new List<Brush>();
        }

        /// <summary>
        /// Stops rumble, logs the death and increments the total death count before the dead check,
        /// so repeated calls still log and count. The first call scores the death, releases the
        /// hook, removes nanobots and no-collide brushes, queues removal, stops sounds, spawns gibs
        /// and sets a respawn two seconds ahead.
        /// </summary>
        public override void Die()
        {
            if (UseGamepad)
                GamePad.SetVibration(PlayerIndex, 0f, 0f);
            isVibrating = false;
            engine.ScreenManager.LoadSaveConfig.AddLog(Body.Position, engine.TotalSeconds, "Death");
            engine.ScreenManager.LoadSaveConfig.GameCfg.TotalDeaths++;

            // Everything after this runs once per life.
            if (dead)
                return;

            Player enemy;
            
            // Survival shows the final score and stores it as the level's best when it beats the
            // saved one; levelnumber is one-based, so level 1 uses index 0.
            if (engine.gametype == GameType.SURVIVAL)
            {
                Hud.ConsoleNotify(Properties.Resources.TotalScoreOf + " " + Score.ToString());

                //save the data to the config file
                //player score
                if (Score > engine.ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[game.levelnumber - 1].SurvivalScore)
                    engine.Config.LevelInfos[game.levelnumber - 1].SurvivalScore = Score;

                engine.ScreenManager.LoadSaveConfig.SaveSteamStats();

                // Survival scores start again from zero after each death.
                Score = 0;
            }
            else if (engine.gametype == GameType.DEATHMATCH && LastAttacker != null && LastAttacker.Classname == "Player")
            {
                // The casts rely on Classname Player meaning the object is a Player.
                enemy = (Player)LastAttacker;

                // A self-kill shows -1 on this player's HUD and costs a point; a kill by another
                // player shows +1 on the killer's HUD and gives them a point.
                if (enemy == this && enemy.Hud != null)
                    Hud.ConsoleNotify("-1");
                else if (enemy != null && enemy.Hud != null)
                    enemy.Hud.ConsoleNotify("+1");

                if ((Player)LastAttacker == this)
                    Score--;
                else
                    ((Player)LastAttacker).Score++;
            }

            // Releases the hook before dead is set.
            releaseHook();
            dead = true;

            //remove nanobots
            if (Nanobots.Count > 0)
            {
                // Walks backwards so removing an item does not shift the ones still to be visited;
                // nanobots already dead stay in the list.
                for (int i = Nanobots.Count - 1; i >= 0; i--)
                {
                    if (!Nanobots[i].dead)
                    {
                        Nanobots[i].Die();
                        Nanobots.Remove(Nanobots[i]);
                    }
                }
            }

            //remove special bodies
            for (int i = NoCollisionBrushes.Count - 1; i >= 0; i--)
            {
                // Clearing TempNoCollide makes these brushes solid again, since OnCollide ignores
                // a brush only while its TempNoCollide is this player's geom.
                NoCollisionBrushes[i].TempNoCollide = null;
                NoCollisionBrushes.Remove(NoCollisionBrushes[i]);
            }

            // Both this player and its separate flashlight entity are queued on the engine's
            // removal list.
            engine.EntitiesToRemove.Add(this);
            engine.EntitiesToRemove.Add(FlashLight); //remove light

            engine.PlayCue("gib", engine.listener, emitter);

            // Every looping cue the player may own is stopped so none keeps playing after death.
            if (hookcue.IsPlaying)
                hookcue.Stop(AudioStopOptions.Immediate);
            if (jetpackcue.IsPlaying)
                jetpackcue.Stop(AudioStopOptions.Immediate);
            if (weaponcue.IsPlaying)
                weaponcue.Stop(AudioStopOptions.Immediate);
            if (push.IsPlaying)
                push.Stop(AudioStopOptions.Immediate);

            if (jetscue.IsPlaying)
                jetscue.Stop(AudioStopOptions.Immediate);

            game.BunchOGibs(this);

            // Respawn becomes possible two seconds after death.
            RespawnTime = engine.TotalSeconds + 2.0f;

            // NextDouble is in [0, 1), so the last branch takes the rest and each of the five
            // screams gets a 20 percent share.
            Random random = new Random();
            double r = random.NextDouble();
            if (r < 0.2f)
                engine.PlayCue("helmet screams-NORM_01", engine.listener, emitter);
            else if (r < 0.4f)
                engine.PlayCue("helmet screams-NORM_02", engine.listener, emitter);
            else if (r < 0.6f)
                engine.PlayCue("helmet screams-NORM_03", engine.listener, emitter);
            else if (r < 0.8f)
                engine.PlayCue("helmet screams-NORM_04", engine.listener, emitter);
            else if (r < 1.0f)
                engine.PlayCue("helmet screams-NORM_05", engine.listener, emitter);

            // Blocks pain sounds for 1.5 seconds so they do not play over the death scream.
            NextPainNoise = engine.TotalSeconds + 1.5d;
        }

        /// <summary>
        /// For gamepad players the aim point is the draw position plus the last stick vector, and
        /// the crosshair sits 200 units out along that vector's direction; mouse players get their
        /// focus in HandleInput instead.
        /// </summary>
        public override void Draw(SpriteBatch SpriteBatch)
        {
            if (UseGamepad)
            {
			    focus = this.Body.DrawPosition+sticks;
                gamepadcrosshair = Body.DrawPosition + Vector2.Normalize(sticks) * 200;
            }

            base.Draw(SpriteBatch);
        }

        /// <summary>
        /// Overridden with an empty body, so nothing is drawn for the hook here.
        /// </summary>
        public override void DrawHook(SpriteBatch SpriteBatch)
        {
        }

        /// <summary>
        /// Returning false drops the contact and true keeps it. The order matters: noclip, then the
        /// fixed categories Cat31 (always solid) and Cat30 (never solid, the category a fading-in
        /// player gets), then no-collide and player-to-player passes, and the level borders, which
        /// collide without touching the ground flags.
        /// </summary>
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (game.NoClipMode)
                return false;
            if (geom2.CollisionCategories == CollisionCategory.Cat31)
                return true;
            if (geom2.CollisionCategories == CollisionCategory.Cat30)
                return false;

            if (!geom2.Body.IsStatic)
            {
                if (geom2.Tag != null && ((Brush)geom2.Tag).TempNoCollide == Geom) //no collision
                    return false;
                // Moving bodies that belong to another Player are ignored, so players pass through
                // each other.
                if (geom2.Body.Tag != null && (((Entity)geom2.Body.Tag).TempNoCollide == Geom ||
                    ((Entity)geom2.Body.Tag).Classname == "Player"))
                    return false;
            }

            // The four level border geoms always collide but skip the contact scan below.
            if (geom2 == engine.BordersGeom[0])
                return true;
            if (geom2 == engine.BordersGeom[1])
                return true;
            if (geom2 == engine.BordersGeom[2])
                return true;
            if (geom2 == engine.BordersGeom[3])
                return true;

            // Keeps the latest contacts for other code to read.
            ContactList = contactList;
            Vector2 relativepos;

            foreach (Contact contact in contactList)
            {
                //for some reason crushable brushes don't kill players when they pass through them,
                //so this is just a hack to make sure players don't get stuck under crushable
                //brushes
                if (geom2.Body.IsStatic && contact.Separation < -50.0f && geom2.Tag != null)
                    Die();

                // Rotating the contact offset by the negative body angle puts it in the body's own
                // frame, so below and beside follow the body's tilt.
                relativepos = contact.Position - Body.Position;
                relativepos = Vector2.Transform(relativepos, Matrix.CreateRotationZ(-Body.Rotation));

                // Ground and wall state is only picked up here, not cleared; contacts are ignored
                // once grounded or while in vines.
                if (!onground && !invines)
                {
                    // A contact more than 30 units below the centre is ground; for example a
                    // contact 40 below with separation -6 sets onground and calls Landing(6).
                    if (relativepos.Y > 30)
                    {
                        if (!onground)
                            Landing(contact.Separation * -1);
                        onground = true;
                        onwall_left = false;
                        onwall_right = false;
                    }
                    else if (relativepos.Y > -40 && relativepos.X < -30)
                    {
                        onground = true;
                        onwall_left = true;
                        onwall_right = false;
                    }
                    else if (relativepos.Y > -40 && relativepos.X > 30)
                    {
                        onground = true;
                        onwall_right = true;
                        onwall_left = false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Ignores damage once dead. Shows shake and blood unless in time trial, records where the
        /// hit came from, scales the damage by difficulty, applies it unless god mode is on, and
        /// starts rumble, the pain animation, the near-death timer and a throttled pain sound.
        /// </summary>
        public override void Pain(Vector2 Location, float amount)
        {
            if (dead)
                return;

            if (engine.gametype != GameType.TIMETRIAL)
            {
                // Camera shake grows with damage; 30 damage gives 1 and 2 as the two shake values.
                if (PlayerCamera != null)
                    PlayerCamera.Pain(amount / 30, amount / 15);

                game.RedBlood.Trigger(Location);
            }

            LastPainLocation = Location;
            LastPainLocationBody = LastPainLocation - Body.Position;

            // Difficulty is fixed at 2 except in the main and armless modes, which read their own
            // configured value.
            int difficulty = 2;
            if (engine.gametype == GameType.MAIN)
                difficulty = engine.Config.GameDifficulty;
            else
            if (engine.gametype == GameType.ARMLESS)
                difficulty = engine.Config.ArcadeDifficulty;

            // Difficulty 1, 2 and 3 scale damage by 0.45, 0.7 and 1.0; for example 20 damage on
            // difficulty 2 removes 14 health, and any other difficulty value leaves the amount
            // unchanged.
            if (difficulty == 2)
                amount *= 0.7f;
            else if (difficulty == 3)
                amount *= 1f;
            else if (difficulty == 1)
                amount *= 0.45f;

            if (!game.GodMode)
                health -= amount;

            // Full rumble for ten Think calls, counted down in Think.
            if (UseGamepad)
            {
                GamePad.SetVibration(PlayerIndex, 1f, 1f);
                isVibrating = true;
                remainingVibrationDurationInMillis = 10;
            }

            // The pain animation is only restarted once the previous one has ended, so repeated
            // hits do not keep extending it.
            if (PainAnimTime < engine.TotalSeconds)
                PainAnimTime = engine.TotalSeconds + 0.5f;

            if (health < 25)
                NearDeath_TotalTime = engine.TotalSeconds + 8;

            // Pain sounds are silent in time trial and at most one per 1.5 seconds; the three cues
            // get 30, 30 and 40 percent of rolls.
            if (engine.gametype != GameType.TIMETRIAL && NextPainNoise < engine.TotalSeconds)
            {
                Random random = new Random();
                double r = random.NextDouble();
                if (r < 0.3f)
                    engine.PlayCue("player_pain2", engine.listener, emitter);
                else if (r < 0.6f)
                    engine.PlayCue("player_pain3", engine.listener, emitter);
                else if (r < 1.0f)
                    engine.PlayCue("player_pain4", engine.listener, emitter);

                NextPainNoise = engine.TotalSeconds + 1.5d;
            }
        }

        /// <summary>
        /// Amount is the overlap depth OnCollide passes in. Below 4 nothing plays, above 10 is a
        /// hard landing. The cue number goes up before use, so cues 1, 2, 3 play in turn; nothing
        /// plays while hooked, and the shared footstep timer then mutes steps for 0.5 seconds.
        /// </summary>
        public override void Landing(float Amount)
        {
            if (Amount < 4)
                return;

            if (Hook == null && NextFootStep < engine.TotalSeconds)
            {
                CurrentLanding++;
                if (Amount > 10)
                    engine.PlayCue("Player Land Hard " + CurrentLanding.ToString(), engine.listener, emitter);
                else
                    engine.PlayCue("Player Land Soft " + CurrentLanding.ToString(), engine.listener, emitter);
                if (CurrentLanding >= 3)
                    CurrentLanding = 0;

                NextFootStep = engine.TotalSeconds + 0.5f;
            }
        }

        /// <summary>
        /// Crush damage only counts while on the ground; the mass and velocity arguments are not
        /// used, and the damage location is offset by half the height on Y.
        /// </summary>
        public override void Crushed(float amount, float mass, Vector2 Velocity)
        {
            //crushed lying on the ground is sometimes equal to crushed on wall
            if (onground)
                Pain(Body.Position - new Vector2(0, height / 2), amount);
        }

        /// <summary>
        /// Picks a screen focus from game state, moves the camera a fraction of the way toward it,
        /// clamps the camera inside the level, handles the level-complete fade, world spin and
        /// zoom, and writes periodic logs.
        /// </summary>
        public void ClientThink()
        {
            //for 1v1 modes, we need to check the player camera's general position and see where it falls
            //between both players. This is so we can set both players on the same screen.
            Vector2 PlayersDistance = Vector2.Zero;

            // The distance between the two players is only used when one screen is shared by two
            // players; otherwise it stays zero.
            if (this.engine.ScreenCount == 1 && this.game.Player2Ent != null)
                PlayersDistance = this.Body.Position - this.game.Player2Ent.Body.Position;

            onprojectile = false;
            if (UseGamepad)
            {
                // Gamepad focus: own body when alone or the partner is dead; the partner's body
                // when this player is dead (Body minus the distance); otherwise the midpoint.
                if (this.game.Player2Ent == null)
                    this.screenfocus = Body.Position;
                else if (this.game.Player2Ent.dead)
                    this.screenfocus = Body.Position;
                else if (this.dead)
                    this.screenfocus = this.Body.Position - PlayersDistance;
                else
                    this.screenfocus = this.Body.Position - PlayersDistance / 2;
            }
            else
            {
                // Mouse focus in priority order: a live camera-follow projectile, a temporary
                // focus, a mouse lead when alone, then the same two-player rules as for gamepads.
                if (this.LastProjectile != null && !this.LastProjectile.dead && this.LastProjectile.firetype.camerafollow)
                {
                    this.screenfocus = this.LastProjectile.Body.Position;
                    onprojectile = true;
                }
                else if (this.TempFocusTime > this.engine.TotalSeconds)
                {
                    //take a look at a position other than your own general one, then return back
                    Vector2 distance = 0.5f * (this.TempFocus - this.Body.Position);
                    this.screenfocus = this.Body.Position + distance;
                }
                else if (this.game.Player2Ent == null)
                {
                    // Alone, the camera leads by 30 percent of the scaled mouse offset once that
                    // offset is over 400; for example an offset of 600 at scale 1 shifts the focus
                    // 180 units toward the mouse.
                    if ((engine.MousePosition - this.PlayerCamera.Position).Length() * PlayerCamera.Scale > 400)
                        this.screenfocus = this.Body.Position + 
                            0.3f * (((engine.MousePosition - this.PlayerCamera.Position)) * this.PlayerCamera.Scale);
                    else
                        this.screenfocus = this.Body.Position;
                }
                else if (this.game.Player2Ent.dead)
                    this.screenfocus = this.Body.Position;
                else if (this.dead)
                    this.screenfocus = this.Body.Position - PlayersDistance;
                else
                    this.screenfocus = this.Body.Position - PlayersDistance / 2;
            }

            // A NaN focus is logged and the player is killed so the camera can recover on respawn;
            // the flag checked here switches that off.
            if (float.IsNaN(screenfocus.X) && !THEWORLDHASGONETOHELL)
            {
                this.engine.ScreenManager.LoadSaveConfig.AddLog(Body.Position, engine.TotalSeconds, "Death Error");
                //set player to die
                Die();
                return;
            }

            // The vertical target sits 50 units above the focus on one screen; on split screen it
            // sits 150 above, shifted by half the screen height.
            if (engine.ScreenCount > 1)
                CameraDistance.Y = screenfocus.Y - 150 + engine.ScreenManager.ScreenHeight / 2 - PlayerCamera.Position.Y;
            else
                CameraDistance.Y = screenfocus.Y - 50 - PlayerCamera.Position.Y;
            // The horizontal target adds the body's velocity so the camera looks ahead in the
            // direction of travel.
            CameraDistance.X = screenfocus.X + Body.LinearVelocity.X - PlayerCamera.Position.X;

            // Closes one fiftieth of the horizontal gap and one fifteenth of the vertical gap per
            // call, so the camera eases in and follows vertical motion faster.
            CameraVelocity = new Vector2(CameraDistance.X / 50, CameraDistance.Y / 15);

            // Only the next tint time is scheduled here.
            if (health < 40 && NearDeath_TotalTime > engine.TotalSeconds && NearDeath_NextCameraTint < engine.TotalSeconds)
            {
                NearDeath_NextCameraTint = engine.TotalSeconds + 2;
            }

            // A dead player's camera stops moving but is still clamped below.
            if (!dead)
                PlayerCamera.Position += CameraVelocity;

            // Camera Bounds check
            float temp_cameraheight = game.levelheight;

            //when you get to the level 1 ship the level height changes, this is definitely a hack
            if (engine.gametype == GameType.MAIN && game.levelnumber == 1)
            {
                if (this.PlayerCamera.Position.X < 13400)
                    temp_cameraheight = 2100;
                else if (this.PlayerCamera.Position.X < 14400 && this.Body.Position.Y < 1960)
                    temp_cameraheight = 2100;
            }

            // The camera centre is kept at least 0.525 of a screen height, in world units, from
            // the top and bottom; for example a 720-pixel screen at scale 0.75 gives a minimum Y
            // of 504.
            if (engine.ScreenCount > 1)
            {
                if (PlayerCamera.Position.Y > engine.ScreenManager.ScreenHeight/2/PlayerCamera.Scale + 
                    temp_cameraheight - engine.ScreenManager.ScreenHeight * 0.525f / PlayerCamera.Scale)
                    PlayerCamera.Position.Y = engine.ScreenManager.ScreenHeight/2 / PlayerCamera.Scale + 
                        temp_cameraheight - engine.ScreenManager.ScreenHeight * 0.525f / PlayerCamera.Scale;
                if (PlayerCamera.Position.Y < engine.ScreenManager.ScreenHeight * 0.525f / PlayerCamera.Scale)
                    PlayerCamera.Position.Y = engine.ScreenManager.ScreenHeight * 0.525f / PlayerCamera.Scale;
            }
            else
            {
                if (PlayerCamera.Position.Y > temp_cameraheight - 
                    engine.ScreenManager.ScreenHeight * 0.525f / PlayerCamera.Scale)
                    PlayerCamera.Position.Y = temp_cameraheight - engine.ScreenManager.ScreenHeight * 0.525f / PlayerCamera.Scale;
                if (PlayerCamera.Position.Y < engine.ScreenManager.ScreenHeight * 0.525f / PlayerCamera.Scale)
                    PlayerCamera.Position.Y = engine.ScreenManager.ScreenHeight * 0.525f / PlayerCamera.Scale;
            }

            // The same margin is applied horizontally against the level width.
            if (PlayerCamera.Position.X < engine.ScreenManager.ScreenWidth * 0.525f / PlayerCamera.Scale)
                PlayerCamera.Position.X = engine.ScreenManager.ScreenWidth * 0.525f / PlayerCamera.Scale;
            if (PlayerCamera.Position.X > game.levelwidth - engine.ScreenManager.ScreenWidth * 0.525f / PlayerCamera.Scale)
                PlayerCamera.Position.X = game.levelwidth - engine.ScreenManager.ScreenWidth * 0.525f / PlayerCamera.Scale;

            // Once the level is complete, alpha drops 4 per call; from 255 it passes 3 after 63
            // calls, then the game stops and the LevelComplete screen opens, with the last flag
            // true only for level 12, and gameexiting stops this from running twice.
            if (game.levelcomplete && !game.gameexiting)
            {
                Color.A -= 4;
                if (Color.A <= 6)
                {
                    engine.StopGame();
                    if (game.levelnumber == 12)
                        engine.ScreenManager.AddScreen(new PeldaTix.NewMenu.LevelComplete(engine.gametype, game.levelnumber,
                            game.endtext1, game.endtext2, true), null);
                    else
                        engine.ScreenManager.AddScreen(new PeldaTix.NewMenu.LevelComplete(engine.gametype, game.levelnumber,
                            game.endtext1, game.endtext2, false), null);
                    game.gameexiting = true;
                }
            }

            //change the camera angle is in timetrial and worldspin is on
            if (engine.gametype == GameType.TIMETRIAL && engine.Config.WorldSpin)
            {
                if (-Body.Rotation < PlayerCamera.Rotation - 5.0f)
                    PlayerCamera.Rotation -= MathHelper.TwoPi;
                if (-Body.Rotation > PlayerCamera.Rotation + 5.0f)
                    PlayerCamera.Rotation += MathHelper.TwoPi;
                PlayerCamera.Rotation = MathHelper.Lerp(PlayerCamera.Rotation, -Body.Rotation, 0.03f);
            }

            //get the correct viewpoint for this screen

            //Trying to balance normal gameplay and zoomed out mode, so this is set up for both
            if (engine.ScreenCount > 1)
            {
                //these functions adjust your zoom settings and the distance between the sides
                //of the screen and the player.
                float temp_screenheight = (engine.ScreenManager.ScreenHeight - 720f) / 360f;
                float temp_velocity = Body.LinearVelocity.Length() / 4000;
                if (float.IsNaN(temp_velocity))
                    temp_velocity = 0f;
                if (temp_velocity > 0.2f)
                    temp_velocity = 0.2f;
                float real_scale = 0.55f + 0.19999999f * temp_screenheight - temp_velocity - PlayerCamera.toSkew / 10;
                PlayerCamera.Scale += 0.008f * (real_scale - PlayerCamera.Scale);
                if (PlayerCamera.Scale > 1.0f)
                    PlayerCamera.Scale = 1.0f;
            }
            else
            {
                //these functions adjust your zoom settings and the distance between the sides
                //of the screen and the player.
                float temp_screenheight = (engine.ScreenManager.ScreenHeight - 720f) / 360f;
                float temp_velocity = Body.LinearVelocity.Length() / 4000;
                if (float.IsNaN(temp_velocity))
                    temp_velocity = 0f;
                if (temp_velocity > 0.2f)
                    temp_velocity = 0.2f;
                // Single screen: a player standing still alone at 720 pixels aims for 0.75, at
                // 1080 for 1.0, and moving at 400 for 0.65; distance to a partner zooms out
                // further, but never below 0.45.
                float real_scale = 0.75f + 0.25f * temp_screenheight - temp_velocity - PlayerCamera.toSkew / 10 - PlayersDistance.Length() / 4000;
                if (real_scale < 0.45f)
                    real_scale = 0.45f;
                PlayerCamera.Scale += 0.008f * (real_scale - PlayerCamera.Scale);
                if (PlayerCamera.Scale > 1.0f)
                    PlayerCamera.Scale = 1.0f;
            }

            // Logs the position every three seconds and moves one queued physics error into the
            // log each time; because NextLog only moves in steps of three, a late call logs again
            // on following calls until it catches up.
            if (NextLog < engine.TotalSeconds)
            {
                engine.ScreenManager.LoadSaveConfig.AddLog(Body.Position, engine.TotalSeconds, "Player");

                if (engine.Physics.Errors.Count > 0)
                {
                    engine.ScreenManager.LoadSaveConfig.AddLog(Body.Position, engine.TotalSeconds, engine.Physics.Errors[0]);
                    engine.Physics.Errors.RemoveAt(0);
                }

                NextLog += 3d;
            }

            //this is for the elimination-clone mode to stop teleport the other player back to me if it gets
            //too far away.
            if (PlayersDistance.Length() > 2200)
                this.game.Player2Ent.Body.Position = this.game.Player1Ent.Body.Position;
        }

        /// <summary>
        /// Per-frame update that must run base.Think last, after camera, velocity caps, textures,
        /// rumble, spawn release, footsteps, flashlight, hook handling, beam, shield and nanobots.
        /// </summary>
        public override void Think()
        {
            //client settings like camera
            if (PlayerCamera != null)
                ClientThink();

            //Keep body velocity under a certain amount, DON'T REMOVE THIS - Lil' Players need it!
            if (Body.LinearVelocity.X > 4000)
                Body.LinearVelocity.X = 4000;
            // Each velocity axis is capped at 4000 on its own, so a diagonal speed can reach about
            // 5657.
            if (Body.LinearVelocity.X < -4000)
                Body.LinearVelocity.X = -4000;
            if (Body.LinearVelocity.Y > 4000)
                Body.LinearVelocity.Y = 4000;
            if (Body.LinearVelocity.Y < -4000)
                Body.LinearVelocity.Y = -4000;

            //random painful images, who did this?! :)
            if (PlayerNumber == 1)
            {
                // Below 30 health shows the second pain torso, below 60 the first, otherwise the
                // original.
                if (health < 30)
                    MainTexture = TorsoPain2;
                else
                if (health < 60)
                    MainTexture = TorsoPain;
                else
                    MainTexture = TorsoOriginal;
            }

            // Counts down the rumble started in Pain.
            if (isVibrating)
            {
                remainingVibrationDurationInMillis--;

                if (remainingVibrationDurationInMillis <= 0)
                {
                    if (UseGamepad)
                        GamePad.SetVibration(PlayerIndex, 0f, 0f);
                    isVibrating = false;
                }
            }

            // if the player isn't dead, then respawn them if they are in deathmatch or in single player
            // and it isn't respawning them because they just respawned it
            if (!nodraw)
            {
                //Re-enable collisions once we have cleared the spawn area
                if (engine.gametype == GameType.DEATHMATCH || game.PlayerDeaths > 0)
                {

                    //fade away
                    if (Body.IsStatic)
                    {
                        // Fade-in after a death or in deathmatch: two alpha per call from 2
                        // reaches 250 after 124 calls. Meanwhile the geom is put in Cat30, which
                        // other players' OnCollide ignore, and at the end the body is freed,
                        // collisions restored and targeting allowed again.
                        Color.A += 2;
                        Geom.CollisionCategories = CollisionCategory.Cat30;

                        if (Color.A >= 250)
                        {
                            Body.ClearForce();
                            Body.IsStatic = false;
                            Geom.CollisionCategories = CollisionCategory.All;
                            PlayerStarting = false;
                            game.NoTargetMode = false;
                            Color.A = 255;
                        }
                    }
                }
                else if (game.StartTimeGame > engine.TotalSeconds - 2) //clear the start time
                {
                    //fade away
                    if (Body.IsStatic)
                    {
                        Body.ClearForce();
                        Body.IsStatic = false;
                        Color.A = 255;
                    }

                    if (engine.gametype == GameType.MAIN && game.levelnumber == 1)
                    {
                        focus = Body.Position + new Vector2(100, 10);
                        if (Body.LinearVelocity.X < 250)
                            Body.ApplyForce(new Vector2(200000, 0));
                        
                    }
                }
                else if (PlayerStarting)
                {
                    game.NoTargetMode = false;
                    PlayerStarting = false;
                }
            }

            // if your stepping then output footsteps every so often
            if (Math.Abs(Body.LinearVelocity.X) > 100 && onground && NextFootStep < engine.TotalSeconds)
            {
                CurrentFootStep++;
                engine.PlayCue("Stepping_0" + CurrentFootStep.ToString(), engine.listener, emitter);
                if (CurrentFootStep == 8)
                    CurrentFootStep = 0;

                NextFootStep = engine.TotalSeconds + 0.25f;
            }

            //update lighth effect
            if (FlashLight != null)
            {
                // The light is placed 410 units from the weapon offset along the negative weapon
                // direction and turned to match the weapon angle.
                FlashLight.Body.Position = Body.Position + WeaponOffset -
                    410 * new Vector2((float)Math.Cos(WeaponRotation), (float)Math.Sin(WeaponRotation));
                FlashLight.Body.Rotation = WeaponRotation;
            }

            // For a hook fixed to a body: the hook is released when the hook projectile's lifetime
            // is more than three seconds ahead of now and the attach point has drifted over 500
            // units from that body's centre; otherwise the held body is slowed and turned.
            if (LastHook != null && Hook_fixed != null && Hook_fixed.Body != null && !Hook_fixed.Body.IsDisposed)
            {
                //if your hook is over 3 seconds old and over 500 pixels away, remove it
                //(if fixed from a fragile point, stop it from going crazy)
                if ((LastHook.lifetime - engine.TotalSeconds) > 3.0f &&
                    Vector2.Distance(Hook_fixed.WorldAttachPoint, Hook_fixed.Body.Position) > 500)
                {
                    releaseHook();
                }
                else
                {
                    //hook speed hack?
                    if (Hook_fixed.Body.LinearVelocity.X > 600)
                        Hook_fixed.Body.LinearVelocity.X = 600;
                    if (Hook_fixed.Body.LinearVelocity.Y > 600)
                        Hook_fixed.Body.LinearVelocity.Y = 600;
                    if (Hook_fixed.Body.LinearVelocity.X < -600)
                        Hook_fixed.Body.LinearVelocity.X = -600;
                    if (Hook_fixed.Body.LinearVelocity.Y < -600)
                        Hook_fixed.Body.LinearVelocity.Y = -600;

                    Hook_fixed.Body.AngularVelocity *= 0.95f;
                    Hook_fixed.Body.LinearVelocity *= 0.95f;

                    // Torque turns the held body toward the weapon angle plus a quarter turn, with
                    // a 0.1 radian dead band; the sign flips for bodies wider than tall.
                    if (Hook_fixed.Body.height > Hook_fixed.Body.width)
                    {
                        if (Hook_fixed.Body.Rotation < WeaponRotation + MathHelper.PiOver2) //the weapon rotation is stupid man
                            Hook_fixed.Body.ApplyAngularImpulse(-40000);
                        else if (Hook_fixed.Body.Rotation > WeaponRotation + MathHelper.PiOver2 + 0.1f)
                            Hook_fixed.Body.ApplyAngularImpulse(40000);
                    }
                    else
                    {
                        if (Hook_fixed.Body.Rotation < WeaponRotation + MathHelper.PiOver2)
                            Hook_fixed.Body.ApplyAngularImpulse(40000);
                        else if (Hook_fixed.Body.Rotation > WeaponRotation + MathHelper.PiOver2 + 0.1f)
                            Hook_fixed.Body.ApplyAngularImpulse(-40000);
                    }

                    game.EnergyFieldEffect.Trigger(Hook_fixed.Body.Position);
                }
            }

            //hook line setup
            if (HookAbsPos1 != Vector2.Zero)
            {
                Vector2 direction;
                Vector2 realhookpos = Vector2.Zero;

                direction = HookAbsPos1 - HookAbsPos2;
                int length = (int)Math.Abs(direction.Length());

                LineEmitter HookBeamEmitter = game.EnergyBeam["Beam"] as LineEmitter;
                HookBeamEmitter.Angle = (float)Math.Atan2(HookAbsPos1.Y - HookAbsPos2.Y, HookAbsPos1.X - HookAbsPos2.X);
                HookBeamEmitter.Length = length;
                HookBeamEmitter.ReleaseQuantity = (int)(HookBeamEmitter.Length / 3);
            
            if (length > 50)
                game.EnergyBeam.Trigger(HookAbsPos1 + (HookAbsPos2-(HookAbsPos1 + realhookpos))/2);
            
            // A cue that has stopped cannot be played again in XACT, so a new cue with the same
            // name is fetched; a merely prepared cue is played and positioned, ignoring any error.
            if (hookcue.IsStopped)
            {
                hookcue = engine.ScreenManager.SoundBank.GetCue(hookcue.Name);
                hookcue.Play();
			}
            else if (!hookcue.IsPlaying && !hookcue.IsStopped)
                 {
                    try {hookcue.Play();hookcue.Apply3D(engine.listener, emitter);}
                    catch {}
				}
            }
            else  if(hookcue.IsPlaying) {hookcue.Stop(AudioStopOptions.Immediate);}

            // Shield: plays the push loop, repels projectiles within 240 units that are not this
            // player's and not hooks, and pushes other non-projectile dynamic entities within 300
            // units.
            if (Powerup_shield > engine.TotalSeconds)
            {
                game.PowerupEnergyShield.Trigger(Body.Position);

                //sfx
                if (!push.IsPlaying)
                {
                    push = engine.Sound.GetCue(push.Name);
                    push.Apply3D(engine.listener, emitter);
                    push.Play();
                }
                else
                    push.Apply3D(engine.listener, emitter);

                for (int i = 0; i < game.Projectiles.Count; i++)
                {
                    Vector2 distance = game.Projectiles[i].Body.Position - Body.Position;

                    float n = distance.Length() ;

                    if (n < 240 && game.Projectiles[i].WeaponType != null && game.Projectiles[i].Attacker != this && !game.Projectiles[i].firetype.isHook)
                    {
                        // Unshieldable projectiles are destroyed; others get a push that shrinks
                        // with distance, for example at 200 units a light one gets 50000 times
                        // 0.8, which is 40000.
                        if (game.Projectiles[i].firetype.noShielding)
                            game.Projectiles[i].Die();
                        else if (game.Projectiles[i].Body.Mass < 10)
                            game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(game.Projectiles[i].Body.Position - Body.Position) * 50000 * (1 - n / 1000));
                        else
                            game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(game.Projectiles[i].Body.Position - Body.Position) * 200000 * (1 - n / 1000));
                    }
                }

                // Entities of 5 mass or less are not pushed, and this player's own body is
                // skipped.
                foreach (Entity enemy in engine.Entities)
                {
                    if (enemy.Classname != "Projectile" && !enemy.Body.IsStatic)
                    {
                        float distance = (enemy.Body.Position - Body.Position).Length();

                        if (distance < 300 && enemy.Body != Body && enemy.Body.Mass > 5)
                        {
                            enemy.Body.ApplyForce(Vector2.Normalize(enemy.Body.Position - Body.Position) *
                                150000 * (1 - distance / 1000));
                        }
                    }
                }
            }
            else if (push.IsPlaying)
                push.Stop(AudioStopOptions.Immediate);

            // While nano is active one nanobot is added per Think, placed up to 40 units away on
            // each axis, until five exist.
            if (Powerup_nano > engine.TotalSeconds)
            {
                if (Nanobots.Count < 5)
                {
                    Nanobot nanobot = new Nanobot(engine, this, Body.Position + new Vector2(
                        Engine.RandomBetween(-40, 40), Engine.RandomBetween(-40, 40)));
                    engine.AddEntity(nanobot);//add the pulse
                    Nanobots.Add(nanobot);
                }
            }
            else if (Nanobots.Count > 0)
            {
                for (int i = 0; i < Nanobots.Count; i++)
                {
                    if (!Nanobots[i].dead)
                    {
                        Nanobots[i].Die();
                        Nanobots.Remove(Nanobots[i]);
                    }
                }
            }

            // Runs the base character update after all player-specific work.
            base.Think();
        }

        /// <summary>
        /// Reads input into button flags, or computes them for a bot, then acts on them in the same
        /// call: flashlight, weapon switch, walking, jumping, jetpack, hook release, charged shots,
        /// firing flags, free-flying movement and noclip.
        /// </summary>
        public void HandleInput(InputState input)
        {
            // No input while dead, frozen during spawn, or during the main game's first-level
            // intro.
            if (dead || Body.IsStatic || engine.gametype == GameType.MAIN && PlayerStarting && game.levelnumber == 1)
                return;

            if (PlayerNumber == 1)
                UseGamepad = input.UsingGamepads;

            // A stunned player loses the jetpack and ignores all other input.
            if (stunned)
            {
                JetpackActive = false;

                return;
            }

            // Time trial drains 5 health per second before difficulty scaling, which is 3.5 on the
            // default difficulty.
            if (engine.gametype == GameType.TIMETRIAL && NextOxygenPain < engine.TotalSeconds)
            {
                Pain(Body.Position, 5);

                NextOxygenPain = engine.TotalSeconds + 1;
            }

            // The hooked entity is set not to collide with this player on every call; a hooked egg
            // gets its death time pushed one second ahead each call, so it lasts as long as it is
            // held.
            if (Hook_fixed != null && Hook_fixed.Body.Tag != null)
            {
                ((Entity)Hook_fixed.Body.Tag).TempNoCollide = Geom;

                if (((Entity)Hook_fixed.Body.Tag).Classname == "Egg")
                    ((HopperEgg)Hook_fixed.Body.Tag).DieTime = engine.TotalSeconds + 1;
            }

            if (!BotThink) //human
            {
                //Positions
                if (UseGamepad)
                {
                    // Right-stick aim: Y is flipped to screen direction and zeros are nudged off
                    // zero so the vector can always be normalized.
                    thumbsticks.X = 200 * GamepadState.ThumbSticks.Right.X;
                    thumbsticks.Y = 200 * GamepadState.ThumbSticks.Right.Y * -1;
                    if (thumbsticks.Y == 0)
                        thumbsticks.Y = -0.001f; //set to non-zero
                    if (thumbsticks.X == 0)
                        thumbsticks.X = 0.001f;

                    // Only deflections worth 50 or more, a quarter of the stick's range, change
                    // the aim, so a released stick keeps the last direction.
                    if (thumbsticks.Length() >= 50)
                        sticks = thumbsticks;
                }
                else
                    focus = engine.MousePosition;

                // Controls are not read while the camera follows a projectile.
                if (onprojectile) //follow the projectile only
                    return;

                KeyboardState = Keyboard.GetState();
                //Controls
                if (UseGamepad)
                {
                    // The pad index's hash code, the enum's value, selects this pad in the input
                    // state arrays.
                    GamepadState = input.CurrentGamePadStates[PlayerIndex.GetHashCode()];
                    GamepadState_old = input.LastGamePadStates[PlayerIndex.GetHashCode()];

                    // Gamepad map: right trigger fires, right shoulder is secondary, A or left
                    // stick up jumps, left stick click is the jetpack, left trigger holds the
                    // hook, left shoulder and B are single presses.
                    FirstAttack = GamepadState.Triggers.Right > 0.5f;
                    FirstAttack_old = GamepadState_old.Triggers.Right > 0.5f;

                    SecondAttack = GamepadState.IsButtonDown(Buttons.RightShoulder);
                    JumpButton = ((GamepadState.Buttons.A == ButtonState.Pressed) || GamepadState.ThumbSticks.Left.Y > 0.5f);
                    JetpackButton = GamepadState.IsButtonDown(Buttons.LeftStick);
                    HookFire = (GamepadState.Triggers.Left > 0.5f);
                    AirBurstFire = GamepadState.IsButtonDown(Buttons.LeftShoulder) && !GamepadState_old.IsButtonDown(Buttons.LeftShoulder);

                    RightButton = (GamepadState.ThumbSticks.Left.X) > 0.25f;
                    LeftButton = (GamepadState.ThumbSticks.Left.X) < -0.25f;

                    FlashlightTrigger = GamepadState.Buttons.B == ButtonState.Pressed && GamepadState_old.Buttons.B != ButtonState.Pressed;
                }
                //mouse!
                else
                {
                    // Keyboard map uses the configured keys; airburst, hook and flashlight trigger
                    // only on the frame their key goes down.
                    FirstAttack = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire1);
                    FirstAttack_old = input.IsDownOld(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire1);

                    SecondAttack = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire2);
                    AirBurstFire = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Ram) 
                        && !input.IsDownOld(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Ram);
                    JetpackButton = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Jetpack);
                    JumpButton = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Up);
                    DownButton = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Down);
                    HookFire = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Hook) 
                        && !input.IsDownOld(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Hook);
                    RightButton = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Right);
                    LeftButton = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Left);

                    FlashlightTrigger = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Flashlight) && !input.IsDownOld(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.Flashlight);
                }

                // Armless mode cannot attack at all.
                if (engine.gametype == GameType.ARMLESS)
                {
                    FirstAttack = false;
                    FirstAttack_old = false;
                    SecondAttack = false;
                }

                // In time trial with the hook option set, hook input is cleared.
                if (engine.gametype == GameType.TIMETRIAL && engine.Config.Hook)
                    HookFire = false;
            }
            else if (BotThink)
            {
                // Bot: every flag is cleared each call and set again from the target; the target
                // is searched again at most every 0.1 seconds.
                JetpackButton = LeftButton = RightButton = DownButton = JumpButton = FirstAttack = false;

                if (AI_NextGoal < engine.TotalSeconds)
                {
                    FindGoal();
                    AI_NextGoal = engine.TotalSeconds + 0.1f;
                }

                if (enemy != null)
                {
                    Entity target = enemy;

                    //shoot at players, but back off to the last waypoint when too close
                    if (enemy.Classname == "Player")
                    {
                        FirstAttack = true;
                        if (Vector2.Distance(Body.Position, enemy.Body.Position) < 150 && LastGoal != null)
                            target = LastGoal;
                    }

                    // Steps toward the target unless already pressed against a wall on that side.
                    if (target.Body.Position.X < Body.Position.X && !onwall_left)
                        LeftButton = true;
                    else if (target.Body.Position.X > Body.Position.X && !onwall_right)
                        RightButton = true;

                    // A target above keeps an active jetpack on; one more than 50 above makes the
                    // bot jump, and one more than 150 above starts the jetpack when fuel is above
                    // 50.
                    if (target.Body.Position.Y < Body.Position.Y)
                    {
                        if (JetpackActive)
                            JetpackButton = true;

                        if (target.Body.Position.Y < Body.Position.Y - 50)
                        {
                            if (target.Body.Position.Y < Body.Position.Y - 150 && jetpackfuel > 50)
                                JetpackButton = true;
                            JumpButton = true;
                        }
                    }

                    // Aim follows the target every 0.4 seconds.
                    if (NextBotLook < engine.TotalSeconds)
                    {
                        focus = enemy.Body.Position;
                        NextBotLook = engine.TotalSeconds + 0.4;
                    }
                }
            }

            //FLASHLIGHT (ON / OFF)
            if (FlashlightTrigger)
            {
                // The sound matches the state being switched to.
                if (FlashLight.disabled)
                    engine.PlayCue("Flashlight On", engine.listener, emitter);
                else
                    engine.PlayCue("Flashlight Off", engine.listener, emitter);
                FlashLight.disabled = !FlashLight.disabled;
            }

            //hook fire
            if (CurrentWeapon.Primary.isHook && FirstAttack)
                HookFire = true;

            //Weapon Switch
            if (WeaponSwitchTime < engine.TotalSeconds)
            {
                bool WeaponSwitchButtonRight = false;
                bool WeaponSwitchButtonLeft = false;

                // Number keys 1 to 8 select a slot on key-down only; if several go down together
                // the highest wins, and the slot must exist with at least one ammo.
                int SelectedWeapon = 0;
                if (input.CurrentKeyboardState.IsKeyDown(Keys.D1) && !input.LastKeyboardState.IsKeyDown(Keys.D1))
                    SelectedWeapon = 1;
                if (input.CurrentKeyboardState.IsKeyDown(Keys.D2) && !input.LastKeyboardState.IsKeyDown(Keys.D2))
                    SelectedWeapon = 2;
                if (input.CurrentKeyboardState.IsKeyDown(Keys.D3) && !input.LastKeyboardState.IsKeyDown(Keys.D3))
                    SelectedWeapon = 3;
                if (input.CurrentKeyboardState.IsKeyDown(Keys.D4) && !input.LastKeyboardState.IsKeyDown(Keys.D4))
                    SelectedWeapon = 4;
                if (input.CurrentKeyboardState.IsKeyDown(Keys.D5) && !input.LastKeyboardState.IsKeyDown(Keys.D5))
                    SelectedWeapon = 5;
                if (input.CurrentKeyboardState.IsKeyDown(Keys.D6) && !input.LastKeyboardState.IsKeyDown(Keys.D6))
                    SelectedWeapon = 6;
                if (input.CurrentKeyboardState.IsKeyDown(Keys.D7) && !input.LastKeyboardState.IsKeyDown(Keys.D7))
                    SelectedWeapon = 7;
                if (input.CurrentKeyboardState.IsKeyDown(Keys.D8) && !input.LastKeyboardState.IsKeyDown(Keys.D8))
                    SelectedWeapon = 8;
                if (SelectedWeapon != 0 && Weapons[SelectedWeapon] != null && Weapons[SelectedWeapon].Ammo >= 1)
                {
                    CurrentWeapon = Weapons[SelectedWeapon];
                    CurrentWeaponIndex = SelectedWeapon;
                    engine.PlayCue("weapon_switch", engine.listener, emitter);
                    WeaponSwitchTime = engine.TotalSeconds + 0.25f;
                }

                //xbox 360 specific
                if (UseGamepad)
                {
                    if (GamepadState.IsButtonDown(Buttons.DPadRight))
                        WeaponSwitchButtonRight = true;
                    else
                    if (GamepadState.IsButtonDown(Buttons.DPadLeft))
                        WeaponSwitchButtonLeft = true;
                }
                else
                {
                    WeaponSwitchButtonRight = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.NextWeap);
                    WeaponSwitchButtonLeft = input.IsDown(engine.ScreenManager.LoadSaveConfig.GameCfg.Keys.PrevWeap);
                }
                // Searches upward from the next slot to slot 9 for a weapon with ammo; for example
                // from slot 1 with ammo only in slot 3 it picks 3, and if slot 9 is reached with
                // nothing found it falls back to slot 1.
                if (WeaponSwitchButtonRight)
                {
                    Weapon temp = CurrentWeapon;
                    for (int i = CurrentWeaponIndex + 1; i < 10; i++)
                    {
                        if (Weapons[i] != null && Weapons[i].Ammo >= 1)
                        {
                            CurrentWeapon = Weapons[i];
                            CurrentWeaponIndex = i;
                            if (temp == CurrentWeapon) // couldn't find a suitable weapon
                                break;

                            engine.PlayCue("weapon_switch", engine.listener, emitter);

                            WeaponSwitchTime = engine.TotalSeconds + 0.25f;
                            break;
                        }
                        else if (i == 9)
                        {
                            CurrentWeapon = Weapons[1];
                            CurrentWeaponIndex = 1;
                            if (temp != CurrentWeapon)
                            {
                                engine.PlayCue("weapon_switch", engine.listener, emitter);

                                WeaponSwitchTime = engine.TotalSeconds + 0.25f;
                            }
                        }
                    }
                }
                // Searches downward; on reaching slot 0 it wraps and takes the highest slot from 9
                // down that has a weapon with ammo, so from slot 1 it goes straight to the highest
                // armed slot.
                if (WeaponSwitchButtonLeft)
                {
                    Weapon temp = CurrentWeapon;
                    for (int i = CurrentWeaponIndex - 1; i >= 0; i--)
                    {
                        if (i == 0)
                        {
                            int n = 9;
                            CurrentWeapon = null;
                            while (CurrentWeapon == null)
                            {
                                CurrentWeapon = Weapons[n];
                                CurrentWeaponIndex = n;
                                if (CurrentWeapon != null && CurrentWeapon.Ammo < 1)
                                    CurrentWeapon = null;
                                n--;
                            }
                            if (temp != CurrentWeapon) // couldn't find a suitable weapon
                            {
                                engine.PlayCue("weapon_switch", engine.listener, emitter);

                                WeaponSwitchTime = engine.TotalSeconds + 0.25f;
                            }
                            break;
                        }
                        else if (Weapons[i] != null && Weapons[i].Ammo >= 1)
                        {
                            CurrentWeapon = Weapons[i];
                            CurrentWeaponIndex = i;
                            if (temp != CurrentWeapon)
                            {
                                engine.PlayCue("weapon_switch", engine.listener, emitter);

                                WeaponSwitchTime = engine.TotalSeconds + 0.25f;
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                // During the cooldown the weapon tilts by 0.8 times the remaining time, starting
                // at 0.2 radians and shrinking to zero, mirrored when facing left.
                rotationoffset = (float)(WeaponSwitchTime - engine.TotalSeconds) * 0.8f;

                if (!facingright)
                    rotationoffset *= -1;
            }

            //moves and jetpacks!
            if (!NoGravityMovement && !(Powerup_antigravity > engine.TotalSeconds))
            {
                #region Human

                #region Left / Right

                // Forces act along the body's own X axis. Reversing against more than 100 units of
                // speed uses 350000, adding speed uses 250000, and at 400 or more in the pressed
                // direction no force is added; when both directions are held, right wins.
                float multiplier = 0; //left / right
                if (LeftButton)
                {
                    if (RelativeLinearVelocity.X > 100) //gain momentum
                        multiplier = -350000;
                    else
                    if (RelativeLinearVelocity.X > -400) //if not at max, add more velocity
                        multiplier = -250000;
                }

                if (RightButton)
                {
                    if (RelativeLinearVelocity.X < -100)
                        multiplier = 350000;
                    else
                    if (RelativeLinearVelocity.X < 400)
                        multiplier = 250000;
                }

                Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * multiplier,
                    (float)Math.Sin(Body.Rotation) * multiplier));

                // While grounded and walking, an extra force of a fifth of the walk force is
                // added, or a third when world gravity Y is over 1000.
                if (onground)
                {
                    if (RightButton || LeftButton)
                    {
                        if (game.WorldGravity.Y > 1000) //Moon gravity
                        {
                            Body.ApplyForce(new Vector2(
                                (float)Math.Sin(Body.Rotation) * (-Math.Abs(multiplier) / 3),
                                (float)Math.Cos(Body.Rotation) * (-Math.Abs(multiplier) / 3)));
                        }
                        else
                        {
                            Body.ApplyForce(new Vector2(
                                (float)Math.Sin(Body.Rotation) * (-Math.Abs(multiplier) / 5),
                                (float)Math.Cos(Body.Rotation) * (-Math.Abs(multiplier) / 5)));
                        }
                    }
                }

                // Jetpack thrust of 100000 pushes opposite the body's local down while vertical
                // speed is above -400.
                if (JetpackActive && Body.LinearVelocity.Y > -400)
                {
                    multiplier = 100000;

                    Body.ApplyForce(new Vector2(
                        (float)Math.Cos(Body.Rotation + MathHelper.PiOver2) * -multiplier,
                        (float)Math.Sin(Body.Rotation + MathHelper.PiOver2) * -multiplier));
                }

                #endregion

                #region Jumping

                // A jump pushes 5,000,000 against local down once per 0.5 seconds, cycles jump
                // cues 1 to 15 and puts dust at the feet.
                if (JumpButton && onground && NextJump < engine.TotalSeconds)
                {
                    CurrentJump++;
                    engine.PlayCue("Player jump " + CurrentJump.ToString(), engine.listener, emitter);
                    if (CurrentJump == 15)
                        CurrentJump = 0;
                    //jumping upwards
                    multiplier = 5000000;
                    Body.ApplyForce(new Vector2(
                        (float)Math.Cos(Body.Rotation + MathHelper.PiOver2) * -multiplier,
                        (float)Math.Sin(Body.Rotation + MathHelper.PiOver2) * -multiplier));
                    NextJump = engine.TotalSeconds + 0.5f;

                    game.PlayerDust.Trigger(Body.Position + new Vector2(0, height / 2));
                }

                // On a hook or in vines, down (key or left stick) and jump push 60000 along or
                // against local down; keyboard players read a default gamepad state here, whose
                // sticks are zero.
                if ((Hook_main != null || invines) &&
                    (DownButton || GamepadState.ThumbSticks.Left.Y < -0.5f))
                {
                    Body.ApplyForce(new Vector2(
                        (float)Math.Cos(Body.Rotation + MathHelper.PiOver2) * 60000,
                        (float)Math.Sin(Body.Rotation + MathHelper.PiOver2) * 60000));
                }

                if (JumpButton && (Hook_main != null || invines))
                {
                    Body.ApplyForce(new Vector2(
                        (float)Math.Cos(Body.Rotation + MathHelper.PiOver2) * -60000,
                        (float)Math.Sin(Body.Rotation + MathHelper.PiOver2) * -60000));
                }

                #endregion

                #region Jetpack

                // Starts the jetpack: bots play no cue, a stopped cue is replaced before playing,
                // and ground and wall flags are cleared while gravity is turned off.
                if (JetpackButton && !JetpackActive && (jetpackfuel > 0 || (JetpackRecharge && jetpackfuel > 20)))
                {
                    if (!BotThink) //track can't be played twice
                    {
                        if (jetpackcue.IsPlaying)
                            jetpackcue.Resume();
                        else
                        if (jetpackcue.IsStopped)
                        {
                            jetpackcue = engine.ScreenManager.SoundBank.GetCue(jetpackcue.Name);
                            jetpackcue.Play();
                        }
                        else
                        {
                            try { jetpackcue.Play(); }
                            catch { }
                        }
                    }

                    JetpackActive = true;
                    onground = false;
                    onwall_left = false;
                    onwall_right = false;

                    Body.IgnoreGravity = true;
                }
                else if (JetpackButton && jetpackfuel > 0 && JetpackActive)
                {
                    if (NextJetPackSound < engine.TotalSeconds)
                    {
                        NextJetPackSound = engine.TotalSeconds + 3.0f;
                    }

                    // Fuel per call is 0.1 normally, 0.2 with recharge, and 0.5 with recharge in
                    // deathmatch; for example 50 fuel lasts 100 calls at 0.5.
                    if (JetpackRecharge) //speed
                    {
                        if (engine.gametype == GameType.DEATHMATCH)
                            jetpackfuel -= 0.5f;
                        else
                            jetpackfuel -= 0.2f;
                    }
                    else
                        jetpackfuel -= 0.1f;

                    game.Jetpack.Trigger(Body.Position + JetPackOffset);
                    game.Jetpack_smoke.Trigger(Body.Position + JetPackOffset);
                }
                else if (JetpackActive)
                {
                    if (jetpackcue.IsPlaying)
                        jetpackcue.Stop(AudioStopOptions.Immediate);
                    engine.PlayCue("stop", engine.listener, emitter);

                    NextJetPackRecharge = engine.TotalSeconds + 1.0f;
                    JetpackActive = false;
                    Body.IgnoreGravity = false;
                }
                #endregion

                #endregion
            }

            // The fixed hook's world anchor follows hookPosition each call.
            if (Hook_fixed != null)
                Hook_fixed.WorldAttachPoint = hookPosition_fixed;

            //release hook if you are holding the hooking direction key and you fire again
            if (UseGamepad)
            {
                if (!HookFire && LastHook != null && !LastHook.dead)
                    LastHook.Die();
            }
            else if (HookFire && LastHook != null && !LastHook.dead)
                LastHook.Die();

            // A joint whose first body has been disposed is released.
            if (Hook_main != null && Hook_main.Body1.IsDisposed)
            {
                releaseHook();
            }

            // Chooses the beam ends: hook point to the attach point on the held body, the two
            // joint anchors after moving the player-side anchor to hookPosition, or the flying
            // hook to hookPosition; zero means no line.
            if (Hook_fixed != null && !Hook_fixed.Body.IsDisposed)
            {
                HookAbsPos1 = hookPosition;
                HookAbsPos2 = Hook_fixed.Body.GetWorldPosition(Hook_fixed.BodyAttachPoint);
            }
            else
                if (Hook_main != null && !Hook_main.Body1.IsDisposed)
                {
                    Hook_main.AttachPoint2 = hookPosition - Body.Position;
                    HookAbsPos1 = Hook_main.Body1.GetWorldPosition(Hook_main.AttachPoint1);
                    HookAbsPos2 = Hook_main.Body2.GetWorldPosition(Hook_main.AttachPoint2);
                }
                else
                    if (LastHook != null && !LastHook.dead && LastHook.firetype.isHook)
                    {
                        HookAbsPos1 = LastHook.Body.Position;
                        HookAbsPos2 = hookPosition;
                    }
                    else
                        HookAbsPos1 = HookAbsPos2 = Vector2.Zero;

            // Releases an attached hook when the gamepad trigger is not held or the hook key is
            // pressed.
            if (UseGamepad && !HookFire || !UseGamepad && HookFire)
            {
                if (Hook != null)
                {
                    //airburst - only one jump while hooked to a non-static body
                    if (Hook_fixed != null && Hook_fixed.Body != null &&
                        !Hook_fixed.Body.IsDisposed && !Hook_fixed.Body.IsStatic)
                    {
                        if (!onground || Vector2.Distance(Hook_fixed.Body.Position, Body.Position) > 65)
                        {
                            if (Vector2.Distance(Hook_fixed.Body.Position, Body.Position) < 400)
                            {
                                Vector2 direction = hookPosition - Body.Position;
                                direction.Normalize();
                                float mass = 7000000f;
                                Hook_fixed.Body.ApplyForce(direction * mass);
                                game.Airburst.Trigger(hookPosition);
                                engine.PlayCue("airburst", engine.listener, emitter);
                            }
                        }
                    }

                    releaseHook();
                    // Clearing the flag stops the same press from firing a new hook at the check
                    // below.
                    HookFire = false;
                }
            }

            //charged weapons
            if (!FirstAttack && CurrentWeapon.Primary.Charged && CurrentCharge1 >= 1)
            {
                FireTypeFired = CurrentWeapon.Primary;
                FireWeapon();
                NextFire = engine.TotalSeconds + FireTypeFired.NextFire;
                CurrentCharge1 = 0;
            }
            if (!SecondAttack && CurrentWeapon.Secondary.Charged && CurrentCharge2 >= 1)
            {
                FireTypeFired = CurrentWeapon.Secondary;
                FireWeapon();
                NextFire = engine.TotalSeconds + FireTypeFired.NextFire;
                CurrentCharge2 = 0;
            }
            // Charges reset while a non-charged mode is fired, or always when neither mode is
            // charged.
            if ((SecondAttack && !CurrentWeapon.Secondary.Charged) || (FirstAttack && !CurrentWeapon.Primary.Charged)
                || (!CurrentWeapon.Primary.Charged && !CurrentWeapon.Secondary.Charged))
            {
                CurrentCharge1 = 0f;
                CurrentCharge2 = 0f;
            }

            // A new hook is fired only when none is attached.
            if (HookFire && Hook == null)
            {
                firingHook = true;
            }
            if (AirBurstFire)
            {
                firingAirBurst = true;
            }

            // Semi-automatic primary fires only on the press frame, automatic fires while held;
            // secondary is considered only when primary is not held.
            if (FirstAttack)
            {
                if (CurrentWeapon.Primary.semiauto)
                {
                    if (FirstAttack_old == false)
                        firingPrimary = true;
                }
                else //dont reset semiauto
                {
                    firingPrimary = true;
                }
            }
            else if (SecondAttack)
                firingSecondary = true;

            #region AntiGrav (Noodles)

            // Free-flying movement: velocity loses 2 percent per call and thrust of 170000 is
            // applied. Keyboard thrust on each axis stops at 600 speed, while gamepad thrust
            // follows the left stick and speed is clamped to 600 per axis.
            if (!game.NoClipMode)
            {
                if (NoGravityMovement || Powerup_antigravity > engine.TotalSeconds)
                {
                    if (jetpackcue.IsPlaying)
                        jetpackcue.Stop(AudioStopOptions.Immediate);

                    Body.LinearVelocity *= 0.98f;

                    float accel = 170000f;

                    Vector2 direction = Vector2.Zero;

                    bool temp_movement = false;
                    if (!UseGamepad)
                    {
                        if (DownButton || JumpButton || RightButton || LeftButton)
                            temp_movement = true;

                        // Down adds positive Y and jump negative Y because screen Y grows
                        // downward.
                        if (Body.LinearVelocity.Y < 600 && DownButton)
                            direction += new Vector2(0, accel); //Negative & Positive is backwards because of camera angle
                        if (Body.LinearVelocity.Y > -600 && JumpButton)
                            direction += new Vector2(0, -accel);
                        if (Body.LinearVelocity.X < 600 && RightButton)
                            direction += new Vector2(accel, 0);
                        if (Body.LinearVelocity.X > -600 && LeftButton)
                            direction += new Vector2(-accel, 0);
                    }
                    else //GAMEPAD
                    {
                        direction = GamepadState.ThumbSticks.Left * accel;
                        direction.Y = -direction.Y;
                        if (direction.Length() > 10f)
                            temp_movement = true;
                    }

                    if (temp_movement)
                    {
                        Body.ApplyForce(direction);

                        if (UseGamepad)
                        {
                            if (Body.LinearVelocity.X > 600)
                                Body.LinearVelocity.X = 600;
                            if (Body.LinearVelocity.X < -600)
                                Body.LinearVelocity.X = -600;
                            if (Body.LinearVelocity.Y > 600)
                                Body.LinearVelocity.Y = 600;
                            if (Body.LinearVelocity.Y < -600)
                                Body.LinearVelocity.Y = -600;
                        } 


                        // Both flame emitters point opposite the thrust direction.
                        ConeEmitter FlamesEmitter = game.PowerupAntiGrav["flames"] as ConeEmitter;
                        FlamesEmitter.Direction = (float)Math.Atan2(direction.Y, direction.X) + MathHelper.Pi;
                        ConeEmitter FlamesEmitter2 = game.PowerupAntiGrav["Copy of flames"] as ConeEmitter;
                        FlamesEmitter2.Direction = (float)Math.Atan2(direction.Y, direction.X) + MathHelper.Pi;

                        game.PowerupAntiGrav.Trigger(Body.Position + JetPackOffset);

                        // The jets loop is replaced and restarted with a start-up sound when it
                        // has stopped.
                        if (jetscue.IsStopped)
                        {
                            engine.PlayCue("Player Jets - INIT_01", engine.listener, emitter);

                            jetscue = engine.ScreenManager.SoundBank.GetCue(jetscue.Name);
                            jetscue.Play();
                        }
                    }
                    else
                    {
                        if (jetscue.IsPlaying)
                            jetscue.Stop(AudioStopOptions.Immediate);
                    }


                    // Gravity is switched off only by the antigravity powerup, not by free-flying
                    // mode alone.
                    if (Powerup_antigravity > engine.TotalSeconds)
                    {
                        Body.IgnoreGravity = true;
                        game.PowerupAntiGrav_idle.Trigger(Body.Position + JetPackOffset);
                    }
                }
                else if (!JetpackActive)
                {
                    Body.IgnoreGravity = false;
                    if (jetscue.IsPlaying)
                        jetscue.Stop(AudioStopOptions.Immediate);
                }
            }


            // Noclip clears forces and moves the body 20 units per call with W, A, S and D, read
            // directly from the keyboard whatever the bindings.
            if (game.NoClipMode)
            {
                Body.ClearForce();
                KeyboardState noclip = Keyboard.GetState();
                if (noclip.IsKeyDown(Keys.S))
                {
                    Body.Position = new Vector2(Body.Position.X, Body.Position.Y + 20);
                }
                KeyboardState noclip1 = Keyboard.GetState();
                if (noclip1.IsKeyDown(Keys.W))
                {
                    Body.Position = new Vector2(Body.Position.X, Body.Position.Y - 20);
                }
                KeyboardState noclip2 = Keyboard.GetState();
                if (noclip2.IsKeyDown(Keys.D))
                {
                    Body.Position = new Vector2(Body.Position.X + 20, Body.Position.Y);
                }
                if (Keyboard.GetState().IsKeyDown(Keys.A))
                {
                    Body.Position = new Vector2(Body.Position.X - 20, Body.Position.Y);
                }
            }

            #endregion
        }

        /// <summary>
        /// Kills a hook still in flight and disposes any hook joint, clearing all three references;
        /// it does nothing when nothing is attached, so Die, Think and HandleInput can call it
        /// freely.
        /// </summary>
        public void releaseHook()
        {
            if (LastHook != null && !LastHook.dead)
                LastHook.Die();

            if (Hook != null)
            {
                // The breakpoint is set before disposal.
                Hook.Breakpoint = 1f; //way to break it :)
                Hook.Dispose();
                Hook = null;
                Hook_fixed = null;
                Hook_main = null;
            }
        }

        /// <summary>
        /// Bot target search. The nearest visible live player within 1100 units wins; otherwise the
        /// nearest visible waypoint within 1100 not yet reached. Each line-of-sight test works by
        /// setting focus and calling RayCast, so focus ends up on the last thing tested.
        /// </summary>
        public void FindGoal()
        {
            Player closestenemy = null;
            float closestenemydistance = float.PositiveInfinity;
            foreach (Player player in this.game.Players)
            {
                if (!player.dead && player != this && Vector2.Distance(player.Body.Position, Body.Position) < 1100)
                {
                    //is the player in line of sight? and is it closer to me?
                    if (Vector2.Distance(player.Body.Position, Body.Position) < closestenemydistance)
                    {
                        focus = player.Body.Position;
                        RayCast();

                        if (SeesEnemy)
                        {
                            closestenemy = player;
                            closestenemydistance = Vector2.Distance(player.Body.Position, Body.Position);
                        }
                    }
                }
            }

            // A player still spawning is not chosen; the search moves on to waypoints.
            if (closestenemy != null && !closestenemy.PlayerStarting)
            {
                enemy = closestenemy;
                return;
            }

            //lets find our next destination;

            Waypoint closestwaypoint = null;
            float closestwaypointdistance = float.PositiveInfinity;
            float closestwaypointdistance_noline = float.PositiveInfinity;
            foreach (Waypoint waypoint in game.Waypoints)
            {
                if (!AI_WaypointsHit.Contains(waypoint) && Vector2.Distance(waypoint.Body.Position, Body.Position) < 1100)
                {
                    //make sure its in line of sight
                
                    focus = waypoint.Body.Position;
                    RayCast();

                    if (SeesEnemy && Vector2.Distance(waypoint.Body.Position, Body.Position) <
                            closestwaypointdistance)
                        {
                            closestwaypoint = waypoint;
                            closestwaypointdistance = Vector2.Distance(waypoint.Body.Position, Body.Position);
                        }
                    else if (!SeesEnemy && Vector2.Distance(waypoint.Body.Position, Body.Position) < closestwaypointdistance_noline)
                        {
                            closestwaypointdistance_noline = Vector2.Distance(waypoint.Body.Position, Body.Position);
                        }

                }
            }

            // With no waypoint left, the target is cleared and every reached waypoint is enabled
            // again, so the next search starts the route over.
            if (closestwaypoint == null)
            {
                enemy = null;
                foreach (Waypoint waypoint in AI_WaypointsHit)
                    waypoint.DisableTime = 0;

                AI_WaypointsHit.Clear();
                return;
            }

            // A new goal becomes the target and retreat point, and gets four seconds to be
            // reached.
            if (enemy != closestwaypoint)
            {
                enemy = closestwaypoint;
                LastGoal = closestwaypoint;

                closestwaypoint.DisableTime = engine.TotalSeconds + 4;
            }

            // A waypoint counts as reached within 200 units, or after its four seconds have
            // passed, so an unreachable waypoint is skipped after four seconds.
            if (Vector2.Distance(closestwaypoint.Body.Position, Body.Position) < 200 ||
                closestwaypoint.DisableTime < engine.TotalSeconds)
                AI_WaypointsHit.Add(closestwaypoint);
        }
    }
}
