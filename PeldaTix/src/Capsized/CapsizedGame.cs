/*
 * Runs one game session on top of the shared engine: loading the level, stepping entities each
 * frame, respawning players, resolving projectile impacts and scoring the finished level. The
 * constructor loads the crosshair and the two decal textures and sets the disable radii.
 * AddEntities then builds projectile pools, players, bots and level objects from LevelData. Think
 * runs every frame: it freezes far-off bodies around Camera1, runs entity logic, survival spawning
 * and burn damage, rebuilds dead players, and checks end conditions that lead into CompletedLevel.
 * ProjectileExplode is the impact path, using AddBulletHole for decals, AddExplosion for push
 * forces and FindNearestHit for splash damage. Players, Player1Ent and Player2Ent must stay in
 * step, since respawning replaces the list element and the matching reference together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PeldaTix.NewMenu;
using PeldaTix.Properties;
using PeldaTix.Capsized.Entities;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace PeldaTix.Capsized
{
	public class CapsizedGame : Gamecode
	{
		/// <summary>
		/// Holds every player, bots included. Player1Ent and Player2Ent point at elements of this
		/// list, and the respawn code in Think swaps a list element and its matching reference at
		/// the same time.
		/// </summary>
		public List<Player> Players = new List<Player>();
		public Player Player1Ent;
		public Player Player2Ent;
		/// <summary>
		/// Set by DrawCursor to Players[Player - 1] for the screen being drawn.
		/// </summary>
		public Player CurrentPlayer;
		/// <summary>
		/// Drawn by DrawCursor, centred on the aim point by subtracting half its width and height.
		/// </summary>
		Texture2D crosshair;

		public Portal PortalEnt;
		public List<ShipMate> ShipMates = new List<ShipMate>();
		public List<ShipPart> ShipParts = new List<ShipPart>();
		public List<HeavyGuard> HeavyGuards = new List<HeavyGuard>();
		public List<Priest> Priests = new List<Priest>();
		public List<Entity> EndBosses = new List<Entity>();
		public List<Entity> Tribals = new List<Entity>();
		public List<AlienBrain> AlienBrains = new List<AlienBrain>();
		public List<SupplyCrate> SupplyCrates = new List<SupplyCrate>();

		public List<Projectile> Projectiles = new List<Projectile>();
		/// <summary>
		/// AddEntities fills this with 50 Projectile objects built with false; FreeProjectilesGeom
		/// gets 30 built with true. Both pools are also added to the engine's entity list.
		/// </summary>
		public List<Projectile> FreeProjectiles = new List<Projectile>();
		public List<Projectile> FreeProjectilesGeom = new List<Projectile>();
		/// <summary>
		/// Player start positions gathered by AddEntities. StartSpotIndex picks one of them at each
		/// respawn in Think.
		/// </summary>
		public List<Vector2> StartSpots = new List<Vector2>();
		public int StartSpotIndex = 0;

		public Texture2D bullethole;
		/// <summary>
		/// Row-major pixel copy from GetData. The 2D array below holds the same colours indexed [x,
		/// y], which is the layout the decal stamping methods read.
		/// </summary>
		public Color[] bullethole_pixels_1d;
		public Color[,] bullethole_pixels_2d;

		public Texture2D bloodhole;
		public Color[] bloodhole_pixels_1d;
		public Color[,] bloodhole_pixels_2d;

		/// <summary>
		/// Cooldown shared by all Staypoints in Survival. Each Staypoint also has its own
		/// nextSurvivalSpawn, and both must have passed before that point spawns.
		/// </summary>
		double SurvivalNextSpawn = 0;
		/// <summary>
		/// Next time Disabling may run. Think pushes it 0.5 s ahead, so the brush and geom sweep
		/// runs at most twice a second.
		/// </summary>
		double NextBrushCheck = 0;
		public int BotNumber = 0;
		public int PlayerDeaths = 0;
		public int Player1Shots = 0;
		/// <summary>
		/// Added straight to the star total in CompletedLevel and halved for display.
		/// </summary>
		public float SecretsFound = 0;
		public bool newLevelEnemySeen = false;
		public int WeightSwitch;
		public int SecretCount = 0;
		/// <summary>
		/// Set to now + 1 s by both decal methods. ProjectileExplode only stamps a decal once this
		/// time has passed, so brushes gain at most one hole per second.
		/// </summary>
		public double NextBulletHole = 0;

        public Hud Player1Hud;
        public Hud Player2Hud;

		public List<Staypoint> Staypoints = new List<Staypoint>();
		public List<Gravpoint> Gravpoints = new List<Gravpoint>();
		public List<Telepoint> Telepoints = new List<Telepoint>();
		public List<SteamEmitter> SteamEmitters = new List<SteamEmitter>();
        /// <summary>
        /// Makes Think call SetupLevel once, on the first frame after the physics simulator holds
        /// any geoms.
        /// </summary>
        public bool WaypointSetup = false;

        /// <summary>
        /// Radius from Camera1 outside which Disabling turns off physics geoms. The _Static radius
        /// is the one at which movable brushes and entities are frozen instead. The constructor
        /// sets both from the player count.
        /// </summary>
        public float DisableDistance = 0f;
        public float DisableDistance_Static = 0f;

		public CapsizedGame(Engine engine)
		{
			this.engine = engine;
			engine.ScreenManager.Game.IsMouseVisible = false;

			LoadParticleEffects();
			crosshair = engine.Content.Load<Texture2D>("Hud\\crosshair");
			bullethole = engine.Content.Load<Texture2D>("Misc\\bullethole");
			bullethole_pixels_1d = new Color[bullethole.Width * bullethole.Height];
			bullethole.GetData(bullethole_pixels_1d);
			bullethole_pixels_2d = new Color[bullethole.Width, bullethole.Height];
			// Unpacks the row-major array into [x, y] form: pixel (x, y) sits at x + y * Width.
			// With a width of 16, pixel (3, 2) comes from index 3 + 32 = 35.
			for (int i = 0; i < bullethole.Width; i++) {
				for (int j = 0; j < bullethole.Height; j++) {
					bullethole_pixels_2d[i, j] = bullethole_pixels_1d[i + (j * bullethole.Width)];
				}
			}
			
			bloodhole = engine.Content.Load<Texture2D>("Misc\\bloodhole");
			bloodhole_pixels_1d = new Color[bloodhole.Width * bloodhole.Height];
			bloodhole.GetData(bloodhole_pixels_1d);
			bloodhole_pixels_2d = new Color[bloodhole.Width, bloodhole.Height];
			// Same unpacking as for the bullet hole, for the blood decal.
			for (int i = 0; i < bloodhole.Width; i++) {
				for (int j = 0; j < bloodhole.Height; j++) {
					bloodhole_pixels_2d[i, j] = bloodhole_pixels_1d[i + (j * bloodhole.Width)];
				}
			}

			// These assignments give the same empty lists as the field initializers. Waypoints,
			// which SetupLevel walks, is cleared here as well.
			Staypoints = new List<Staypoint>();
			Telepoints = new List<Telepoint>();
			SteamEmitters = new List<SteamEmitter>();
			Waypoints = new List<Waypoint>();
			Gravpoints = new List<Gravpoint>();
			AlienBrains = new List<AlienBrain>();
			
			Projectiles = new List<Projectile>();
			FreeProjectiles = new List<Projectile>();
			FreeProjectilesGeom = new List<Projectile>();
			
			ShipMates = new List<ShipMate>();
			ShipParts = new List<ShipPart>();
			Priests = new List<Priest>();
			HeavyGuards = new List<HeavyGuard>();
			EndBosses = new List<Entity>();
			Tribals = new List<Entity>();
			SupplyCrates = new List<SupplyCrate>();

			Players = new List<Player>();
			StartSpots = new List<Vector2>();
			StartSpotIndex = 0;

			// Camera2 exists only in split screen. The deathmatch second-player setup in
			// AddEntities and the player-2 respawn both use it.
			Camera1 = new CapsizedCamera(engine);
			if (engine.ScreenCount > 1)
			{
				Camera2 = new CapsizedCamera(engine);
			}

			// Split screen forces gamepad control for everyone. A single screen follows the
			// GamePad config setting.
			if (engine.ScreenCount > 1) {
				engine.UseGamePad = true;
			}
			else {
				engine.UseGamePad = engine.Config.GamePad;
			}

			// Starts true. In developer mode, F6 in HandleInput toggles it.
			NoTargetMode = true;

			// Two players get a smaller geom radius (3000 against 3500) but a larger freeze radius
			// (2175 against 1450). Both radii are measured from Camera1 only.
			if (engine.PlayerCount > 1)
			{
				DisableDistance = 3000f;
				DisableDistance_Static = 2175f;
			}
			else
			{
				DisableDistance = 3500f;
				DisableDistance_Static = 1450f;
			}
		}

		/// <summary>
		/// Readies a newly created player. Jetpack recharge is turned on in deathmatch or when the
		/// level flag jetpackrecharge is set. Gravity weaker than length 10 switches the player to
		/// no-gravity movement. The level start clocks are reset, and firing is blocked for half a
		/// second.
		/// </summary>
		public void SpawnPlayer(Player Player)
        {
			Player.nodraw = false;
			if (jetpackrecharge || engine.gametype == GameType.DEATHMATCH) { Player.JetpackRecharge = true; }
			if (WorldGravity.Length() < 10) { Player.NoGravityMovement = true; }
			
			// gameTime can be null before the engine's first update, and the clock reset is
			// skipped in that case.
			if (engine.gameTime != null) {
				StartTime = engine.gameTime.TotalRealTime.TotalSeconds;
				StartTimeGame = engine.TotalSeconds;
			}
			// PlayerDeaths is still zero at the first spawn, so the teleport effect only plays on
			// respawns.
			if (PlayerDeaths != 0) {
				Player_teleport.Trigger(Player.Body.Position);
			}

			Player.NextFire = engine.TotalSeconds + 0.5;
		}

		/// <summary>
		/// Links every waypoint to the others. It needs the level geometry in place, which is why
		/// Think waits for geoms before calling it.
		/// </summary>
		public override void SetupLevel()
		{
			foreach (Waypoint Wa in Waypoints)
			{
				Wa.FindOtherWaypoints();
			}
		}
		/// <summary>
		/// Ignores playerIndex and runs the per-player setup on every entry in Players.
		/// </summary>
		public override void SpawnPlayer(PlayerIndex playerIndex)
		{
			for (int i = 0; i < Players.Count; i++)
			{
				SpawnPlayer(Players[i]);
			}
		}

		/// <summary>
		/// Runs from Think every 0.5 s outside deathmatch. Movable solid brushes farther than
		/// DisableDistance_Static from Camera1 become static, and their joints are switched off if
		/// they have one. Nearer brushes are released after their force, impulse and torque are
		/// cleared, so no buildup is applied all at once. Jointed brushes are only released when
		/// LatchOpen is set or their type is null; other jointed brushes stay as they are.
		/// </summary>
		public void Disabling()
		{
			for(int i = 0; i < engine.Brushes.Count; i++)
			{
				Brush Brush = engine.Brushes[i];
				if (Brush.solid == 1 && Brush.movable == 1) {
					if (Vector2.Distance(Brush.Body.Position, Camera1.Position) > DisableDistance_Static) {
						if (Brush.JointPosition != Vector2.Zero) {
							Brush.Joint.Enabled = false;
						}
						Brush.Body.IsStatic = true;
					}
					else
					{
						if (Brush.JointPosition != Vector2.Zero) {
							if (Brush.LatchOpen || Brush.type == null) { //so it doesn't fall apart and cause havoc
								Brush.Body.ClearForce();
								Brush.Body.ClearImpulse();
								Brush.Body.ClearTorque();
								Brush.Body.IsStatic = false;
								Brush.Joint.Enabled = true;
							}
						}
						else {
							if (Brush.Body.IsStatic) {
								Brush.Body.ClearForce();
								Brush.Body.ClearImpulse();
								Brush.Body.ClearTorque();
								Brush.Body.IsStatic = false;
							}
						}
					}
				}
			}

			// The second pass toggles Body.Enabled for every geom except category Cat8 and the
			// four border geoms. A geom is disabled only when both AABB corners are beyond
			// DisableDistance. With one player, a geom whose Max is 3600 away and whose Min is
			// 3400 away stays enabled.
			foreach(Geom G in engine.Physics.GeomList)
			{
				if (G.CollisionCategories != CollisionCategory.Cat8 && G != engine.BordersGeom[0] && G != engine.BordersGeom[1] && G != engine.BordersGeom[2] && G != engine.BordersGeom[3])
				{
					if (Vector2.Distance(G.AABB.Max, Camera1.Position) > DisableDistance && Vector2.Distance(G.AABB.Min, Camera1.Position) > DisableDistance) {
						G.Body.Enabled = false;
					}
					else {
						G.Body.Enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// The Listener argument is not used. The cue always plays for engine.listener, and plays a
		/// second time for listener2 while a second player exists.
		/// </summary>
		public override void PlayCue(string name, AudioListener Listener, AudioEmitter emitter)
		{
			engine.Sound.PlayCue(name, engine.listener, emitter);
			if (Player2Ent != null)
				engine.Sound.PlayCue(name, engine.listener2, emitter);
		}

		/// <summary>
		/// Runs in this order each frame: HUD updates, the entity pass, players that are off
		/// screen, one-time waypoint setup, the throttled Disabling sweep, the Armless win check,
		/// thinking brushes, respawns, clock and listener updates, and the deathmatch limit checks.
		/// </summary>
		public override void Think()
		{
			if(Player1Hud != null)
                Player1Hud.Think();
            if(Player2Hud != null)
                Player2Hud.Think();
			
			for(int i = 0; i < engine.Entities.Count; i++)
			{
				Entity Entity = engine.Entities[i];

				// Outside deathmatch, a non-static entity with a geom that does not opt out via
				// NoDisable is frozen once both AABB corners lie beyond DisableDistance_Static. In
				// Survival, an enemy that moves out of range is removed instead of being kept.
				if (engine.gametype != GameType.DEATHMATCH && Entity.Geom != null && !Entity.NoDisable && !Entity.IsStatic) {
					if (Vector2.Distance(Entity.Geom.AABB.Max, Camera1.Position) > DisableDistance_Static && Vector2.Distance(Entity.Geom.AABB.Min, Camera1.Position) > DisableDistance_Static) {
						Entity.Body.IsStatic = true;
						Entity.Offscreen = true;
                        if (engine.gametype == GameType.SURVIVAL && engine.Enemies.Contains(Entity)) {
                            Entity.Remove();
                        }
					}
					else {
						// Forces are cleared before a frozen entity is released so it starts from
						// rest. Offscreen is reset only on this path.
						if (Entity.Body.IsStatic) {
							Entity.Body.ClearForce();
							Entity.Body.ClearImpulse();
							Entity.Body.ClearTorque();
							Entity.Body.IsStatic = false;
							Entity.Offscreen = false;
						}
					}
				}

				// Runs for off-screen entities too, so their sound emitters keep following their
				// bodies.
				Entity.emitter.Position = new Vector3(Entity.Body.Position, 0);

				// Off-screen entities skip Think, survival spawning, no-collide cleanup and burn
				// ticks.
				if (!Entity.Offscreen)
				{
					if (!Entity.dead) { Entity.Think(); }
					// Survival spawning from a Staypoint needs all of the following: a 30% roll
					// each frame, both the global and the per-point cooldown elapsed, fewer than
					// 20 enemies, and player 1 between 450 and 1500 units from the point.
					if (engine.gametype == GameType.SURVIVAL && Entity.Classname == "Staypoint" && Engine.RandomBetween(0f, 1f) < 0.3f && SurvivalNextSpawn < engine.TotalSeconds && Entity.nextSurvivalSpawn < engine.TotalSeconds && engine.Enemies.Count < 20 && Vector2.Distance(Entity.Body.Position, Player1Ent.Body.Position) < 1500 && Vector2.Distance(Entity.Body.Position, Player1Ent.Body.Position) > 450)
					{
						// Finds the distance to the nearest enemy. With no enemies it stays at
						// infinity, so the 150-unit spacing check below passes.
						float closest = float.PositiveInfinity;
						foreach (Entity E in engine.Enemies)
						{
							if (Vector2.Distance(E.Body.Position, Entity.Body.Position) < closest) {
								closest = Vector2.Distance(E.Body.Position, Entity.Body.Position);
							}
						}

						if (closest > 150) {
							Random r = new Random();
							double random = r.NextDouble();

							// Each table compares one roll against rising thresholds. For
							// Floaters, a roll of 0.5 falls between 0.45 and 0.9 and spawns one
							// SpitFloater, while rolls under 0.45 spawn a pair offset by (50, 50).
							// A SurvialEnemyType outside 1 to 3 uses the mixed table.
							if (engine.Config.SurvialEnemyType == 1) //Floaters
							{
								if (random < 0.45) {
									engine.AddEntity(new Floater(engine, Player1Ent, Entity.StartPosition, "", 0));
									engine.AddEntity(new Floater(engine, Player1Ent, Entity.StartPosition + new Vector2(50, 50), "", 0));
								}
								else if (random < 0.9) {
									engine.AddEntity(new SpitFloater(engine, Player1Ent, Entity.StartPosition, "", 0));
								}
								else {
									engine.AddEntity(new BigFloater(engine, Player1Ent, Entity.StartPosition, 0));
								}
							}
							else if (engine.Config.SurvialEnemyType == 2) //Walkers
							{
								// Walker bands: 20% each for Tribal, Predator, ShieldGuard and
								// Guard, then 10% Sniper, 5% Priest and 5% HeavyGuard.
								if (random < 0.2) {
									engine.AddEntity(new Tribal(engine, Entity.StartPosition, "", 0));
								}
								else if (random < 0.4) {
									engine.AddEntity(new Predator(engine, Entity.StartPosition, 0));
								}
								else if (random < 0.6) {
									engine.AddEntity(new ShieldGuard(engine, Entity.StartPosition, 0));
								}
								else if (random < 0.8) {
									engine.AddEntity(new Guard(engine, Entity.StartPosition, 0));
								}
								else if (random < 0.9) {
									engine.AddEntity(new Sniper(engine, Player1Ent, Entity.StartPosition, "", 0));
								}
								else if (random < 0.95) {
									engine.AddEntity(new Priest(engine, Player1Ent, Entity.StartPosition));
								}
								else {
									engine.AddEntity(new HeavyGuard(engine, Entity.StartPosition, "", 0));
								}
							}
							else if (engine.Config.SurvialEnemyType == 3) //Jumpers
							{
								// Even split: a Hunter, or two Hoppers offset by (50, 50).
								if (random < 0.5) {
									engine.AddEntity(new Hunter(engine, Entity.StartPosition, 6.1231995f));		
								}
								else {
									engine.AddEntity(new Hopper(engine, Player1Ent, Entity.StartPosition));
									engine.AddEntity(new Hopper(engine, Player1Ent, Entity.StartPosition + new Vector2(50, 50)));
								}
							}
							else //Everything
							{
								// Mixed table: eight 10% bands up to 0.8, then four 5% bands. The
								// Hopper band spawns three, at the point and at plus and minus
								// (50, 50).
								if (random < 0.1) {
									engine.AddEntity(new Floater(engine, Player1Ent, Entity.StartPosition, "", 0));
									engine.AddEntity(new Floater(engine, Player1Ent, Entity.StartPosition + new Vector2(50, 50), "", 0));
								}
								else if (random < 0.2) {
									engine.AddEntity(new Tribal(engine, Entity.StartPosition, "", 0));
								}
								else if (random < 0.3) {
									engine.AddEntity(new Predator(engine, Entity.StartPosition, 0));
								}
								else if (random < 0.4) {
									engine.AddEntity(new Hunter(engine, Entity.StartPosition, 6.1231995f));
								}
								else if (random < 0.5) {
									engine.AddEntity(new ShieldGuard(engine, Entity.StartPosition, 0));
								}
								else if (random < 0.6) {
									engine.AddEntity(new Guard(engine, Entity.StartPosition, 0));
								}
								else if (random < 0.7) {
									engine.AddEntity(new Sniper(engine, Player1Ent, Entity.StartPosition, "", 0));
								}
								else if (random < 0.8) {
									engine.AddEntity(new SpitFloater(engine, Player1Ent, Entity.StartPosition, "", 0));
								}
								else if (random < 0.85) {
									engine.AddEntity(new Hopper(engine, Player1Ent, Entity.StartPosition));
									engine.AddEntity(new Hopper(engine, Player1Ent, Entity.StartPosition + new Vector2(50, 50)));
									engine.AddEntity(new Hopper(engine, Player1Ent, Entity.StartPosition - new Vector2(50, 50)));
								}
								else if (random < 0.9) {
									engine.AddEntity(new Priest(engine, Player1Ent, Entity.StartPosition));
								}
								else if (random < 0.95) {
									engine.AddEntity(new BigFloater(engine, Player1Ent, Entity.StartPosition, 0));
								}
								else {
									engine.AddEntity(new HeavyGuard(engine, Entity.StartPosition, "", 0));
								}
							}

							// Counts one per spawn event, even when that event creates two or
							// three enemies.
							enemycount++;
							SpawnNew.Trigger(Entity.StartPosition);

							// ArcadeDifficulty sets the cooldowns. 1 gives 5 s global and 7 s for
							// this point, 2 gives 3 s and 7 s, and any other value gives 1.5 s and
							// 5 s. On difficulty 2 at time 100, no Staypoint spawns before 103 and
							// this one not before 107.
							int diff = engine.Config.ArcadeDifficulty;
							if (diff == 1) {
								SurvivalNextSpawn = engine.TotalSeconds + 5;
								Entity.nextSurvivalSpawn = engine.TotalSeconds + 7;
							}
							else if (diff == 2) {
								SurvivalNextSpawn = engine.TotalSeconds + 3;
								Entity.nextSurvivalSpawn = engine.TotalSeconds + 7;
							}
							else {
								SurvivalNextSpawn = engine.TotalSeconds + 1.5;
								Entity.nextSurvivalSpawn = engine.TotalSeconds + 5;
							}
							
						}
					}

					// The temporary collision exemption ends once the other body is more than 200
					// units away.
					if(Entity.TempNoCollide != null)
					{
						if(Vector2.Distance(Entity.TempNoCollide.Body.Position, Entity.Body.Position) > 200)
						{
							Entity.TempNoCollide = null;
						}
					}

					//START - FIRE

					if (Entity.onFireBlueTime > engine.TotalSeconds) {
						// Blue fire takes priority over green. While it lasts, a flame effect
						// appears every 0.1 s within ±10 units of the stored hit offset, and 2
						// damage is dealt every 0.5 s.
						if (Entity.nextFlame < engine.TotalSeconds) {
							FlamerImpact.Trigger(Entity.Body.Position + Entity.LastFlameLocation + new Vector2(Engine.RandomBetween(-10, 10), Engine.RandomBetween(-10, 10)));
							Entity.nextFlame = engine.TotalSeconds + 0.1f;
						}

						if (Entity.nextFlamePain < engine.TotalSeconds) {
							Entity.Pain(Entity.Body.Position + Entity.LastFlameLocation, 2);
							Entity.nextFlamePain = engine.TotalSeconds + 0.5f;
						}
					}
					else if (Entity.onFireGreenTime > engine.TotalSeconds) {
						// Green fire shows a flame every 0.075 s and deals 1 damage every 0.5 s.
						if (Entity.nextFlame < engine.TotalSeconds) {
							TorchFlame.Trigger(Entity.Body.Position + Entity.LastFlameLocation + new Vector2(Engine.RandomBetween(-10, 10), Engine.RandomBetween(-10, 10)));
							Entity.nextFlame = engine.TotalSeconds + 0.075f;
						}

						if (Entity.nextFlamePain < engine.TotalSeconds) {
							Entity.Pain(Entity.Body.Position + Entity.LastFlameLocation, 1);
							Entity.nextFlamePain = engine.TotalSeconds + 0.5f;
						}
					}

					//END - FIRE

				}
            }

			// The entity pass skips off-screen players, so their Think runs here instead.
			foreach (Player Player in Players)
			{
				if (Player.Offscreen) {
					Player.Think();
				}

				// A no-collision brush is dropped from the player's list once its partner body is
				// more than 300 units away. The body the grappling hook is fixed to is kept.
				for(int r = 0; r < Player.NoCollisionBrushes.Count; r++)
				{
					if (Player.Hook_fixed == null || Player.NoCollisionBrushes[r].Geom.Body != Player.Hook_fixed.Body)
					{
						if(Vector2.Distance(Player.NoCollisionBrushes[r].TempNoCollide.Body.Position, Player.NoCollisionBrushes[r].Body.Position) > 300)
						{
							Player.NoCollisionBrushes[r].TempNoCollide = null;
							Player.NoCollisionBrushes.Remove(Player.NoCollisionBrushes[r]);
						}
					}
				}
			}

			// SetupLevel is deferred until the physics world holds geoms, and then runs once.
			if (!WaypointSetup && engine.Physics.GeomList.Count > 0)
            {
                SetupLevel();
                WaypointSetup = true;
            }

            // Think skips the sweep in deathmatch, where nothing is frozen by distance.
            if(engine.gametype != GameType.DEATHMATCH && NextBrushCheck < engine.TotalSeconds) {
				NextBrushCheck = (engine.TotalSeconds + 0.5);
				Disabling();
            }

			// An Armless level ends as soon as the enemy list is empty.
			if (engine.gametype == GameType.ARMLESS && engine.Enemies.Count == 0)
			{
				CompletedLevel();
			}

			foreach (Brush Brush in engine.ThinkingBrushes)
			{
				Brush.Think();
			}

            // A player is rebuilt only after it is dead, its body has been disposed and its
            // RespawnTime has passed.
            for (int i = 0; i < Players.Count; i++)
            {
                if (Players[i].dead && Players[i].Body.IsDisposed && Players[i].RespawnTime < engine.TotalSeconds)
                {
					// Outside deathmatch, lives are read from Player1Ent because co-op keeps both
					// players' lives equal. At zero lives there is no respawn. Once nobody is
					// alive, the game-over pause menu opens a single time, guarded by allowPause.
					if (engine.gametype != GameType.DEATHMATCH && Player1Ent.Lives == 0)
					{
						bool anyAlive = false;
						for (int j = 0; j < Players.Count; j++)
						{
							if (!Players[j].dead) { anyAlive = true; }
						}

						if (engine.allowPause && !anyAlive)
						{
							engine.allowPause = false;
							engine.ScreenManager.AddScreen(new PauseMenuScreen(engine, null, true, checkpoint), Players[i].PlayerIndex);
						}

						continue;
					}

					// The new player gets one life fewer, floored at zero. A player with 1 life
					// comes back with 0, and the next death takes the no-lives branch above.
					int Lives = 0;
					Lives = Players[i].Lives - 1;
					if (Lives < 0) { Lives = 0; }

					// Role, identity, loadout and flashlight state are copied from the dead
					// player, because a new Player object replaces it.
					bool player1 = (Player1Ent == Players[i]);
					bool player2 = (Player2Ent == Players[i]);
					int bn = Players[i].BotNumber;
					int Score = Players[i].Score;
					string Name = Players[i].Name;
					PlayerIndex playerIndex = Players[i].PlayerIndex;
					bool gpad = Players[i].UseGamepad;
					Weapon[] Weapons = Players[i].Weapons;
					int CurrentWeaponIndex = Players[i].CurrentWeaponIndex;
					
					bool flashlightDisabled = Players[i].FlashLight.disabled;

					// Deathmatch and Survival cycle through the start spots with wraparound: with
					// three spots, index 2 moves to 0. Other modes always use the last spot.
					if (engine.gametype == GameType.DEATHMATCH || engine.gametype == GameType.SURVIVAL) {
						StartSpotIndex++;
						if (StartSpotIndex >= StartSpots.Count)
							StartSpotIndex = 0;
					}
					else {
						StartSpotIndex = StartSpots.Count - 1;
					}

					Vector2 spot = Vector2.Zero;

					// In the cooperative modes, the respawn position is a living teammate (the
					// last one the loop finds). A zero vector means none was found, so a teammate
					// standing exactly at the origin also falls back to the start spot.
					if (engine.gametype != GameType.DEATHMATCH)
					{
						for (int j = 0; j < Players.Count; j++)
						{
							if (Players[j] != Players[i] && !Players[j].dead)
							{
								spot = Players[j].Body.Position;
							}
						}
					}

					if (spot == Vector2.Zero)
						spot = StartSpots[StartSpotIndex];

					// The new Player takes the same slot in Players. For a human player it is set
					// up on that player's camera and HUD, and the old object is disposed after the
					// new one is created.
					Players[i] = new Player(engine, spot);
					if (player1)
					{
						Players[i].SetupClient(Camera1, playerIndex, gpad);
						Player1Ent.Dispose();
						Player1Ent = Players[i];
						Player1Ent.Hud = Player1Hud;
						Player1Ent.PlayerNumber = 1;
						PlayerDeaths++;
						Player1Ent.Lives = Lives;
						// Outside deathmatch, both players' life counts are synced to the new
						// value.
						if (engine.gametype != GameType.DEATHMATCH && Player2Ent != null) { Player2Ent.Lives = Lives; }
					}
					else if (player2)
					{
						Players[i].SetupClient(Camera2, playerIndex, gpad);
						Player2Ent.Dispose();
						Player2Ent = Players[i];
						Player2Ent.Hud = Player2Hud;
						Player2Ent.PlayerNumber = 2;
						Player2Ent.MainTexture = Player2Ent.TorsoAlt1;
						PlayerDeaths++;
						Player2Ent.Lives = Lives;
						if (engine.gametype != GameType.DEATHMATCH) { Player1Ent.Lives = Lives; }
					}
					else
					{
						// Bots keep their number, and their torso texture follows it: 1, 2, or any
						// other number.
						Players[i].BotThink = true;
						Players[i].BotNumber = bn;
						if (Players[i].BotNumber == 1) {
							Players[i].MainTexture = Players[i].TorsoAlt1;
						}
						else if (Players[i].BotNumber == 2) {
							Players[i].MainTexture = Players[i].TorsoAlt2;
						}
						else {
							Players[i].MainTexture = Players[i].TorsoAlt3;
						}
					}

					// Weapons carry over only outside Deathmatch and Survival. In those two modes
					// the respawned player keeps whatever loadout the new Player starts with.
					if (engine.gametype != GameType.DEATHMATCH && engine.gametype != GameType.SURVIVAL) {
						Players[i].Weapons = Weapons;
						Players[i].CurrentWeapon = Weapons[CurrentWeaponIndex];
						Players[i].CurrentWeaponIndex = CurrentWeaponIndex;
					}

					Players[i].Name = Name;
					Players[i].Score = Score;

					Players[i].FlashLight.disabled = flashlightDisabled;

					// The player is registered with the engine before SpawnPlayer runs.
					// PlayerDeaths has already been raised for human players, so the teleport
					// effect plays.
					engine.AddEntity(Players[i]);
					SpawnPlayer(Players[i]);

					// The lives message appears only while the count is under 100, and always on
					// Player1's HUD, even when player 2 respawns.
					if (Players[i] == Player1Ent || Players[i] == Player2Ent)
					{
						if (Player1Ent.Lives < 100)
							Player1Ent.Hud.ConsoleNotify(Lives.ToString() + " " + Resources.LivesLeft);
					}
                }
			}

			// Accumulated play time, used by the deathmatch time limit and by CompletedLevel's
			// scoring.
			gametime += engine.gameTime.ElapsedGameTime;

			// With WorldSpin on in time trial, gravity turns by 0.0025 each frame.
			if (engine.gametype == GameType.TIMETRIAL && engine.Config.WorldSpin) {
				this.GravityAngle += 0.0025f;
			}

			// The audio listener sits 50 units above player 1. It moves to the projectile instead
			// while the player rides a live projectile whose fire type has camerafollow set.
			if (Player1Ent != null) {
				if (Player1Ent.onprojectile && Player1Ent.LastProjectile != null && !Player1Ent.LastProjectile.dead && Player1Ent.LastProjectile.firetype.camerafollow)
					engine.listener.Position = new Vector3(Player1Ent.LastProjectile.Body.Position, 50);
				else
					engine.listener.Position = new Vector3(Player1Ent.Body.Position, 50);
				
				if (Player2Ent != null)
					engine.listener2.Position = new Vector3(Player2Ent.Body.Position, 50);
				
			}

			if (engine.gametype == GameType.DEATHMATCH) {
				// The frag check runs only while gameexiting is false and FragLimit is nonzero.
				// Any player at or over the limit ends the match.
				if (!gameexiting && engine.Config.FragLimit != 0) {
					foreach (Player Player in Players) {
						if (Player.Score >= engine.Config.FragLimit) {
							CompletedLevel();
							engine.ScreenManager.AddScreen(new LevelComplete(engine.gametype, levelnumber, endtext1, endtext2, false), null);
						}
					}
				}

				if(!gameexiting && engine.Config.TimeLimit > 0) {
					// TimeSpan.Minutes is the minutes part of the elapsed time, so a limit of 5
					// matches at any point from 5:00 through 5:59 of play.
					if (gametime.Minutes == engine.Config.TimeLimit) {
						CompletedLevel();
						engine.ScreenManager.AddScreen(new LevelComplete(engine.gametype, levelnumber, endtext1, endtext2, false), null);
					}
				}
			}
		}

		/// <summary>
		/// Player is the 1-based screen number. Nothing is drawn once gameexiting is set.
		/// </summary>
		public override void Draw(SpriteBatch SpriteBatch, int Player)
		{
			if (gameexiting) { return; }
			if (Player == 1 && Player1Hud != null)
                Player1Hud.Draw(SpriteBatch);
            else if (Player == 2 && Player2Hud != null)
                Player2Hud.Draw(SpriteBatch);
		}

        public override void DrawConsole(SpriteBatch SpriteBatch, int Player)
        {
			if (gameexiting) { return; }
			if (Player == 1 && Player1Hud != null)
                Player1Hud.DrawConsole(SpriteBatch);
            else if (Player == 2 && Player2Hud != null)
                Player2Hud.DrawConsole(SpriteBatch);
        }

		/// <summary>
		/// Picks the player by screen number, which relies on player 1 and player 2 holding the
		/// first two slots of Players. A player without its own camera, such as the co-op player 2
		/// that AddEntities sets up with null, uses player 1's camera.
		/// </summary>
		public override void DrawCursor(SpriteBatch SpriteBatch, int Player)
		{
			if (Player == 2 && Player2Ent == null) { return; }
			
			CurrentPlayer = Players[Player - 1];
			Camera camera = CurrentPlayer.PlayerCamera;
			if (camera == null) { camera = Player1Ent.PlayerCamera; }
			
			if (CurrentPlayer.Hud == null) { return; }

			SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, camera.Transform);
			// The crosshair is hidden while the player's body is static, as it is after
			// CompletedLevel freezes everyone. Gamepad players aim at gamepadcrosshair, mouse
			// players at focus.
			if(!CurrentPlayer.Body.IsStatic)
			{
				if (CurrentPlayer.UseGamepad)
				{
					SpriteBatch.Draw(crosshair,
						new Vector2(CurrentPlayer.gamepadcrosshair.X - crosshair.Width / 2, CurrentPlayer.gamepadcrosshair.Y - crosshair.Height / 2),
						CurrentPlayer.Hud.CursorColor);
				}
				else
				{
					SpriteBatch.Draw(crosshair,
						new Vector2(CurrentPlayer.focus.X - crosshair.Width / 2, CurrentPlayer.focus.Y - crosshair.Height / 2),
						CurrentPlayer.Hud.CursorColor);
				}
			}
			SpriteBatch.End();
		}

		public override void HandleInput(InputState input)
		{
			// Pause triggers include a pad that has just been unplugged: connected on an earlier
			// frame and not connected now. Only pads 1 and 2 are checked for this.
			bool gp1 = input.CurrentGamePadStates[0].IsConnected;
			bool gp2 = input.CurrentGamePadStates[1].IsConnected;
			bool gp3 = input.CurrentGamePadStates[2].IsConnected;
			bool gp4 = input.CurrentGamePadStates[3].IsConnected;

			bool gpp1 = input.GamePadWasConnected[0];
			bool gpp2 = input.GamePadWasConnected[1];

			bool gpdown1 = !gp1 && gpp1;
			bool gpdown2 = !gp2 && gpp2;

			// Clearing the flag makes an unplug trigger the pause once instead of on every frame.
			if (gpdown1) { input.GamePadWasConnected[0] = false; }
			if (gpdown2) { input.GamePadWasConnected[1] = false; }

			if (gpdown1 || gpdown2 ||
				input.IsPauseGame(null))
			{
				// No pause once the level is complete. Both pause paths open the same menu,
				// passing player 1's dead state and the checkpoint.
				if (!levelcomplete)
				{
					engine.StopGame();
					if (gpdown1 || input.IsPauseGame(PlayerIndex.One))
					{
						engine.ScreenManager.AddScreen(new PauseMenuScreen(engine, null, Player1Ent.dead, checkpoint), null);
					}
					else if (gpdown2 || input.IsPauseGame(PlayerIndex.Two))
					{
						engine.ScreenManager.AddScreen(new PauseMenuScreen(engine, null, Player1Ent.dead, checkpoint), null);
					}
				}
			}

			// Each developer key acts on the frame it goes from up to down, so holding it toggles
			// only once.
			if (engine.Config.DeveloperMode) 
			{
				if (input.LastKeyboardState.IsKeyUp(Keys.F4) && input.CurrentKeyboardState.IsKeyDown(Keys.F4)) { // F4
					Player1Ent.Hud.ConsoleNotify("Soundtrack: " + engine.Config.Soundtrack.ToString() );
				}
				if (input.LastKeyboardState.IsKeyUp(Keys.F5) && input.CurrentKeyboardState.IsKeyDown(Keys.F5)) { // F5
					GodMode = !GodMode;
					Player1Ent.Hud.ConsoleNotify("Godmode: " + GodMode.ToString());
				}
				if (input.LastKeyboardState.IsKeyUp(Keys.F6) && input.CurrentKeyboardState.IsKeyDown(Keys.F6)) { // F6
					NoTargetMode = !NoTargetMode;
					Player1Ent.Hud.ConsoleNotify("Notarget: " + NoTargetMode.ToString());
				}
				if (input.LastKeyboardState.IsKeyUp(Keys.F7) && input.CurrentKeyboardState.IsKeyDown(Keys.F7)) { // F7
					NoClipMode = !NoClipMode;
					Player1Ent.Hud.ConsoleNotify("No Clip: " + NoClipMode.ToString());
					
					// No-clip only switches gravity on player 1's body.
					if (NoClipMode) {
						Player1Ent.Body.IgnoreGravity = true;
					}
					else {
						Player1Ent.Body.IgnoreGravity = false;
					}
				}
				if (input.LastKeyboardState.IsKeyUp(Keys.F8) && input.CurrentKeyboardState.IsKeyDown(Keys.F8)) { // F8
					NoLevelParticles = !NoLevelParticles;
					Player1Ent.Hud.ConsoleNotify("No Level Particles: " + NoLevelParticles.ToString());
				}
				if (input.LastGamePadState.IsButtonUp(Buttons.X) && input.CurrentGamePadState.IsButtonDown(Buttons.X)) { // X
					NoLevelParticles = !NoLevelParticles;
					Player1Ent.Hud.ConsoleNotify("No Level Particles: " + NoLevelParticles.ToString());
				}
			}

			// Every player, bots included, receives input after the pause and developer checks.
			for (int i = 0; i < Players.Count; i++)
            {
				Players[i].HandleInput(input);
			}
		}

		public void CompletedLevel()
		{
			if (levelcomplete) { return; }

			// The flag makes repeat calls return at the top, so rewards and records are applied
			// once per level.
			levelcomplete = true;
			engine.Sound.PlayCue("claim");
			bool canSave = false;
			// All players are frozen in place. The frozen body also hides the crosshair in
			// DrawCursor.
			foreach (Player P in Players)
			{
				P.Body.IsStatic = true;
				SpawnNew.Trigger(P.Body.Position);
			}

			int stars = 0;
			// Elapsed play time is floored to whole seconds and split into minutes and seconds,
			// for example 425 s gives 7 minutes and 5 seconds.
			int totaltime = (int)Math.Floor(gametime.TotalSeconds);
			int minutes = totaltime / 60;
			int seconds = totaltime % 60;
			
			if (engine.gametype == GameType.DEATHMATCH)
			{
				// The winner has the highest score, and ties go to whoever comes first in Players.
				// If no one scores above zero, Player1Ent is named the winner.
				Player playerent = Player1Ent;
				int frags = 0;
				foreach (Player Player in Players)
				{
					if (Player.Score > frags) {
						frags = Player.Score;
						playerent = Player;
					}
				}

				endtext1 = Resources.GAMEOVER;
				string fragstring = playerent.Score.ToString();
				endtext2 = Resources.GAMEWONBY + " " + playerent.Name.ToUpper() + " " + Resources.WITH + " " + fragstring + " FRAGS";
				
				if (minutes > 0) {
					endtext2 += "\n" + minutes.ToString() + " " + Resources.MINUTES + " " + seconds.ToString() + " " + Resources.SECONDS;
				}
				else {
					endtext2 += "\n" + seconds.ToString() + " " + Resources.SECONDS;
				}
            }

			else if (engine.gametype == GameType.MAIN)
			{
				// Star scoring counts in half-stars: each text shows a value divided by 2.
				endtext1 = Resources.LEVELCOMPLETE;
				
				int basetime = 0;
				int maxtime = 0;
				// Per-level target minutes for levels 1 to 12. Any other level number keeps 0.
				if (levelnumber == 1) {
					basetime = 1;

				}
				else if (levelnumber == 2) {
					basetime = 0;
				}
				else if (levelnumber == 3) {
					basetime = 1;
				}
				else if (levelnumber == 4) {
					basetime = 3;
				}
				else if (levelnumber == 5) {
					basetime = 3;
				}
				else if (levelnumber == 6) {
					basetime = 3;
				}
				else if (levelnumber == 7) {
					basetime = 6;
				}
				else if (levelnumber == 8) {
					basetime = 5;
				}
				else if (levelnumber == 9) {
					basetime = 9;
				}
				else if (levelnumber == 10) {
					basetime = 7;
				}
				else if (levelnumber == 11) {
					basetime = 9;
				}
				else if (levelnumber == 12) {
					basetime = 9;
				}

				// maxtime is always 0 at this point, so the window is basetime to basetime + 10
				// minutes.
				if (maxtime == 0) { maxtime = basetime + 10; }

				// Clamps the minutes into the window. Finishing faster than basetime counts as
				// basetime, which gives the full 10 time stars; finishing slower than maxtime
				// gives none.
				int tempminutes = minutes;
				if (minutes < basetime) { tempminutes = basetime; }
				if (minutes > maxtime) { tempminutes = maxtime; }

				float MaxMinutes = (maxtime - tempminutes);
				float MaxMinutes_Original = (maxtime - basetime);
				int MaxStars = 10;
				// On level 4 (basetime 3, maxtime 13), a 7-minute finish gives 6 / 10 = 0.6, so
				// MaxStars = 10 + 6 = 16.
				float StarCalc = MaxMinutes / MaxMinutes_Original;
				MaxStars += (int)(StarCalc * 10);
				// Secrets are added, and deaths and (3 - GameDifficulty) * 2 are taken off. With
				// 16 time points, 1 secret, 2 deaths and difficulty 2, the total is 16 + 1 - 2 - 2
				// = 13, shown as 6.5.
				int AllStars = MaxStars + (int)SecretsFound - PlayerDeaths - ((3 - engine.Config.GameDifficulty) * 2);
				stars = AllStars;
				
				// Pads seconds to two digits, so 7:05 is not shown as 7:5.
				string secstring = seconds.ToString();
				if (seconds < 10)
				{
					secstring = "0" + seconds.ToString();
				}
				// MaxStars / 2 is integer division here, so 15 is shown as 7.
				endtext2 = minutes.ToString() + ":" + secstring + " " + Resources.TIME + ": " + (MaxStars / 2);
				
				// Each death counts as a half star, so 3 deaths are shown as 1.5.
				float deaths = (float)PlayerDeaths / 2;
				if (PlayerDeaths == 1) {
					endtext2 += "\n" + PlayerDeaths.ToString() + " " + Resources.DEATHS + ": " + deaths;
				}
				else {
					endtext2 += "\n" + PlayerDeaths.ToString() + " " + Resources.DEATHS + ": " + deaths;
				}

				// The shown difficulty value is the same 3 - GameDifficulty term that is taken off
				// the total, before doubling.
				endtext2 += "\n" + Resources.Difficulty + ": " + (3 - engine.Config.GameDifficulty).ToString();

				endtext2 += "\n" + Resources.SECRETS + ": " + ((float)SecretsFound) / 2;
				// Screens taller than 900 pixels give the total, kills and shots their own lines.
				// Shorter screens pack them together.
				if (engine.ScreenManager.ScreenHeight > 900) {
					endtext2 += "\n\n" + Resources.TOTALSCORE + ": " + ((float)AllStars / 2);
					endtext2 += "\n" + (currentKills).ToString() + " " + Resources.ENEMIESKILLED + " \n";
					endtext2 += Player1Shots + " " + Resources.SHOTSFIRED;
				}
				else {
					endtext2 += "\n" + Resources.TOTALSCORE + ": " + ((float)AllStars / 2);
					endtext2 += "\n" + (currentKills).ToString() + " " + Resources.ENEMIESKILLED + ", " + Player1Shots + " " + Resources.SHOTSFIRED;
				}
				
				// Writes a one-line summary of the run to the save config's log, then updates the
				// play statistics.
				string logstring = "Total: " + AllStars.ToString()
					+ " - " + "Time: " + minutes.ToString() + ":" + secstring + " - " + "Diff: " + engine.Config.GameDifficulty.ToString()
					+ " - " + "Secrets: " + SecretsFound.ToString() + " - " + "Deaths: " + PlayerDeaths.ToString() + " " + "Lives: " + Player1Ent.Lives;
				engine.ScreenManager.LoadSaveConfig.AddLog(Vector2.Zero, engine.TotalSeconds, logstring);
				CountPlayStats();
			}
			else
			{
				// Other modes show only the elapsed time.
				endtext1 = Resources.LEVELCOMPLETE;
				endtext2 = "";

				if (minutes > 0) {
					endtext2 += "\n" + minutes.ToString() + " " + Resources.MINUTES + " " + seconds.ToString() + " " + Resources.SECONDS;
				}
				else {
					endtext2 += "\n" + seconds.ToString() + " " + Resources.SECONDS;
				}
			}
			
				//level complete


			LevelInfo[] Levels = engine.Config.LevelInfos;
			// Single-screen deathmatch returns here, before any record is written.
			if (engine.gametype == GameType.DEATHMATCH && engine.ScreenCount == 1 && !canSave) { return; }
			if (engine.gametype == GameType.MAIN)
			{
				// LevelInfos is indexed by levelnumber - 1, so level numbers start at 1.
				Levels[levelnumber - 1].Beaten = true;
				if (engine.PlayerCount > 1)
					Levels[levelnumber - 1].COOPBeaten = true;

				if (Player1Shots == 0) { Levels[levelnumber - 1].BeatenNoShots = true; }
				// An empty enemy list at the finish marks the level as cleared of all enemies.
				if (engine.Enemies.Count == 0) { Levels[levelnumber - 1].BeatenAllEnemies = true; }
				// LowestDeaths stores deaths + 1, so 0 can mean "no record yet". A run without
				// deaths is stored as 1.
				if (Levels[levelnumber - 1].LowestDeaths == 0 || (PlayerDeaths + 1) < Levels[levelnumber - 1].LowestDeaths) {
					Levels[levelnumber - 1].LowestDeaths = PlayerDeaths + 1;
				}

				if (stars > Levels[levelnumber - 1].BestStars) {
					Levels[levelnumber - 1].BestStars = stars;
				}

				// Best times are kept separately for each GameDifficulty. A stored 0 means no time
				// yet, and any finish replaces it.
				if (engine.Config.GameDifficulty == 1) {
					if (engine.Config.LevelInfos[levelnumber - 1].BestTime == 0 || totaltime < Levels[levelnumber - 1].BestTime) {
						Levels[levelnumber - 1].BestTime = totaltime;
					}
				}
				else if (engine.Config.GameDifficulty == 2) {
					if (engine.Config.LevelInfos[levelnumber - 1].BestTime2 == 0 || totaltime < Levels[levelnumber - 1].BestTime2) {
						Levels[levelnumber - 1].BestTime2 = totaltime;
					}
				}
				else {
					if (engine.Config.LevelInfos[levelnumber - 1].BestTime3 == 0 || totaltime < Levels[levelnumber - 1].BestTime3) {
						Levels[levelnumber - 1].BestTime3 = totaltime;
					}
				}
			}
			else {
				// Single-screen Armless and time trial runs keep their own best times. Two-screen
				// deathmatch adds a duel to the count.
				if (engine.ScreenCount == 1) {
					if (engine.gametype == GameType.ARMLESS) {
						if (engine.Config.LevelInfos[levelnumber - 1].ArmlessTime == 0 || totaltime < Levels[levelnumber - 1].ArmlessTime) {
							Levels[levelnumber - 1].ArmlessTime = totaltime;
						}
					}
					else if (engine.gametype == GameType.TIMETRIAL) {
						if (engine.Config.LevelInfos[levelnumber - 1].TimeTrialTime == 0 || totaltime < Levels[levelnumber - 1].TimeTrialTime) {
							Levels[levelnumber - 1].TimeTrialTime = totaltime;
						}
					}
					else if (engine.gametype == GameType.DEATHMATCH) {
						engine.ScreenManager.LoadSaveConfig.GameCfg.BotMatchesWon += 1;
					}
				}
				else {
					if (engine.gametype == GameType.DEATHMATCH) {
						engine.ScreenManager.LoadSaveConfig.GameCfg.DuelMatches += 1;
					}
				}
			}
		}

		/// <summary>
		/// Spawns one gib somewhere inside the entity's width-by-height box. Player gibs are
		/// flagged as coloured. Each gib gets a random push of ±400000 on X and -1500000 to 850000
		/// on Y, plus a random spin of up to ±200000.
		/// </summary>
		public void AddGib(Entity Ent, string TextureName)
		{
			bool colored = false;
			if (Ent.Classname == "Player") { colored = true; }

			Gib Gib = new Gib(engine, TextureName, new Vector2(Ent.Body.Position.X + Engine.RandomBetween(-Ent.width / 2, Ent.width / 2), Ent.Body.Position.Y + Engine.RandomBetween(-Ent.height / 2, Ent.height / 2)), 2.5f, 0.1f, 45, false, colored);
			engine.AddEntity(Gib);
			
			Gib.Body.ApplyForce(new Vector2(Engine.RandomBetween(-200 * 2000, 200 * 2000), Engine.RandomBetween(-750 * 2000, 425 * 2000)));
			Gib.Body.ApplyAngularImpulse(Engine.RandomBetween(-20 * 10000, 20 * 10000));
		}
		/// <summary>
		/// The gib texture name joins the entity's class name and the suffix, so a Tribal with
		/// "_gib1" loads "Tribal_gib1". The gib also takes the entity's sprite effects and blood
		/// colour.
		/// </summary>
		public void AddEnemyGib(Entity Ent, string TextureName, Vector2 Position, Vector2 Force, float FadeSpeed, float BloodSpeed, float mass, bool FromTexture)
		{
			Gib Gib = new Gib(engine, Ent.Classname + TextureName, Position, FadeSpeed, BloodSpeed, mass, FromTexture, Ent.RedBlood);
			engine.AddEntity(Gib);

			Gib.effects = Ent.effects;
			
			Gib.Body.ApplyForce(Force);
			Gib.Body.ApplyAngularImpulse(Engine.RandomBetween(-20 * 10000, 20 * 10000));
		}

		/// <summary>
		/// Red-blooded entities get only the burst effect. Green-blooded ones also throw six
		/// generic gibs, two of each suffix. Every entity then sheds three class-specific gibs, and
		/// a Tribal of type "2" uses the "_gib2_2" texture for the middle one.
		/// </summary>
		public void BunchOGibs(Entity Ent)
		{
			if (Ent.RedBlood) {
                RedBlood_explode.Trigger(Ent.Body.Position);
            }else{
                GreenBlood_explode.Trigger(Ent.Body.Position);
                AddGib(Ent, "_gib1");
                AddGib(Ent, "_gib1");
                AddGib(Ent, "_gib2");
                AddGib(Ent, "_gib2");
                AddGib(Ent, "_gib3");
                AddGib(Ent, "_gib3");
            }
			
			Random r = new Random();
			double random = r.NextDouble();

			// The three class-specific gibs share a random sideways force of ±300000 but have
			// fixed vertical forces of -700000, -1900000 and -1100000.
			AddEnemyGib(Ent, "_gib1", new Vector2(Ent.Body.Position.X + Engine.RandomBetween(-Ent.width / 2, Ent.width / 2), Ent.Body.Position.Y + Engine.RandomBetween(-Ent.height / 2, Ent.height / 2)), new Vector2(Engine.RandomBetween(-150 * 2000, 150 * 2000), 
				-350 * 2000), 0.5f, 0.1f, 75, true);
			if (Ent.Classname == "Tribal" && Ent.type == "2")
			{
				AddEnemyGib(Ent, "_gib2_2", new Vector2(Ent.Body.Position.X + Engine.RandomBetween(-Ent.width / 2, Ent.width / 2), Ent.Body.Position.Y + Engine.RandomBetween(-Ent.height / 2, Ent.height / 2)), new Vector2(Engine.RandomBetween(-150 * 2000, 150 * 2000),
					-950 * 2000), 0.5f, 0.1f, 75, true);
			}
			else
			{
				AddEnemyGib(Ent, "_gib2", new Vector2(Ent.Body.Position.X + Engine.RandomBetween(-Ent.width / 2, Ent.width / 2), Ent.Body.Position.Y + Engine.RandomBetween(-Ent.height / 2, Ent.height / 2)), new Vector2(Engine.RandomBetween(-150 * 2000, 150 * 2000),
					-950 * 2000), 0.5f, 0.1f, 75, true);
			}
			AddEnemyGib(Ent, "_gib3", new Vector2(Ent.Body.Position.X + Engine.RandomBetween(-Ent.width / 2, Ent.width / 2), Ent.Body.Position.Y + Engine.RandomBetween(-Ent.height / 2, Ent.height / 2)), new Vector2(Engine.RandomBetween(-150 * 2000, 150 * 2000), 
				-550 * 2000), 0.5f, 0.1f, 75, true);
		}

		/// <summary>
		/// Builds a square box reaching size units from the blast point on each axis. Every
		/// non-static body that does not ignore explosions is pushed. The body that was struck is
		/// pushed along the projectile's travel direction, or along its force when the projectile
		/// is not moving, at the blast point. Other bodies whose centre lies inside the box are
		/// pushed straight away from the blast point with the full force, whatever their distance.
		/// </summary>
		public void AddExplosion(Body projectile, float size, float force, Geom contact)
		{
			Vector2 Position = projectile.Position;

			Vector2 vector = Vector2.Subtract(Position, new Vector2(size, size));
			Vector2 vector2 = Vector2.Add(Position, new Vector2(size, size));
			AABB aabb = new AABB(ref vector, ref vector2);

			for (int i = 0; i < engine.Physics.BodyList.Count; i++)
			{
				Body body = engine.Physics.BodyList[i];

				// A non-null Tag is cast to Entity, so body tags must be entities for this check.
				if (!body.IsStatic && (body.Tag == null || !((Entity)body.Tag).IgnoreExplosions))
				{
					if (contact != null && contact.Body == body) {
						Vector2 normal;
						if (projectile.LinearVelocity != Vector2.Zero)
							normal = Vector2.Normalize(projectile.LinearVelocity);
						else
							normal = Vector2.Normalize(projectile.Force);

						normal = Vector2.Multiply(normal, force);

						body.ApplyForceAtWorldPoint(normal, Position);
					}
					else if (aabb.Contains(body.Position) && body != projectile) {
						// With the blast at (0, 0) and size 100, a body at (60, -80) lies inside
						// the box and is pushed along (0.6, -0.8) times the force.
						Vector2 bodypos = body.Position;
						bodypos = Vector2.Subtract(bodypos, Position);
						bodypos.Normalize();
						bodypos = Vector2.Multiply(bodypos, force);

						body.ApplyForce(bodypos);

					}
				}
			}
		}

		/// <summary>
		/// Stamps a decal onto every frame of a sprite sheet laid out in a row, each frame
		/// Original.Width / Frames pixels wide, and returns a new texture. The caller has to store
		/// the returned texture in place of the old one.
		/// </summary>
		public Texture2D AddAnimatedBulletHole(Texture2D Original, int Frames, Body Body, Vector2 Mark, Color[,] pixels_2d, Texture2D texture_mark)
		{
			NextBulletHole = engine.TotalSeconds + 1;

			int width = Original.Width / Frames;
			Matrix translationPresplat = Matrix.CreateTranslation(new Vector3(Mark, 0.0f));
			// Maps the frame's pixel space to the world: shift by half a frame so the origin is
			// the centre, rotate by the body's angle, then move to the body's position. Its
			// inverse takes the world-space hit point Mark back to the texture pixel the decal
			// centres on.
			Matrix translationPostsplat = Matrix.CreateTranslation(new Vector3(-new Vector2(width/2, Original.Height/2), 0.0f)) * Matrix.CreateRotationZ(Body.Rotation) * Matrix.CreateTranslation(new Vector3(Body.Position, 0.0f));
			Matrix translationDelta = translationPresplat * Matrix.Invert(translationPostsplat);

			Vector2 vector2 = Vector2.TransformNormal(Vector2.UnitX, translationDelta);
			Vector2 vector3 = Vector2.TransformNormal(Vector2.UnitY, translationDelta);
			Vector2 vector4 = Vector2.Transform(Vector2.Zero, translationDelta);

			Vector2 pos = vector4;
			int i, r, g, b;

			Color[] OriginalData = new Color[Original.Width * Original.Height];
			Original.GetData(OriginalData);

			for(int j = 1; j <= Frames; j++)
			{
				// Start corners below zero are clamped to 0, so a decal near the top-left edge is
				// partly cut off.
				int Startx = (int)(pos.X - bullethole.Width / 2);
				if (Startx < 0) { Startx = 0; }

				int Starty = (int)(pos.Y - bullethole.Height / 2);
				if (Starty < 0) { Starty = 0; }

				for (int tx = Startx; tx < pos.X + (texture_mark.Width / 2) - 1; tx++)
				{
					for (int ty = Starty; ty < pos.Y + texture_mark.Height / 2 - 1; ty++)
					{
						// Writes stop 10 rows above the bottom of the texture and stay within the
						// first frame width before the per-frame offset is added.
						if (ty < Original.Height - 10 && tx < width)
						{
							Color tm_pixel = pixels_2d[tx - Startx, ty - Starty];

							// Each frame j is offset by width * j columns in the row-major data.
							Color bm_pixel = OriginalData[tx + (width * j) + (ty * Original.Width)];
							// Transparent texels stay transparent, while opaque ones take the
							// decal's alpha. The colour channels are darkened by subtracting the
							// decal's colour, clamped at 0: base (200, 150, 100, 255) under decal
							// (50, 60, 120, 180) becomes (150, 90, 0, 180).
							if (bm_pixel.A != 0)
								i = (int)tm_pixel.A;
							else
								i = (int)bm_pixel.A;
							r = (int)bm_pixel.R - (int)tm_pixel.R;
							g = (int)bm_pixel.G - (int)tm_pixel.G;
							b = (int)bm_pixel.B - (int)tm_pixel.B;

							if (r < 0) { r = 0; }
							if (g < 0) { g = 0; }
							if (b < 0) { b = 0; }

							OriginalData[tx + (width * j) + (ty * Original.Width)].A = (byte)i;
							OriginalData[tx + (width * j) + (ty * Original.Width)].R = (byte)r;
							OriginalData[tx + (width * j) + (ty * Original.Width)].G = (byte)g;
							OriginalData[tx + (width * j) + (ty * Original.Width)].B = (byte)b;
						}
					}
				}
			}

			// A fresh texture is built from the edited pixels. The Texture2D that was passed in is
			// left as it was.
			Original = new Texture2D(engine.ScreenManager.GraphicsDevice, Original.Width, Original.Height, 1, TextureUsage.None, SurfaceFormat.Color);
			Original.SetData(OriginalData);

			return Original;
		}

		/// <summary>
		/// The single-frame version of the stamp. The hit point is mapped into texture space around
		/// the texture's centre, the decal is stamped there, and a new texture is returned for the
		/// caller to store.
		/// </summary>
		public Texture2D AddBulletHole(Texture2D Original, Body Body, Vector2 Mark, Color[,] pixels_2d, Texture2D texture_mark)
		{
			NextBulletHole = engine.TotalSeconds + 1;
			Matrix translationPresplat = Matrix.CreateTranslation(new Vector3(Mark, 0.0f));
			Matrix translationPostsplat = Matrix.CreateTranslation(new Vector3(-new Vector2(Original.Width/2, Original.Height/2), 0.0f)) * Matrix.CreateRotationZ(Body.Rotation) * Matrix.CreateTranslation(new Vector3(Body.Position, 0.0f));
			Matrix translationDelta = translationPresplat * Matrix.Invert(translationPostsplat);

			Vector2 vector2 = Vector2.TransformNormal(Vector2.UnitX, translationDelta);
			Vector2 vector3 = Vector2.TransformNormal(Vector2.UnitY, translationDelta);
			Vector2 vector4 = Vector2.Transform(Vector2.Zero, translationDelta);

			Vector2 pos = vector4;
			int i, r, g, b;

			Color[] OriginalData = new Color[Original.Width * Original.Height];
			Original.GetData(OriginalData);

			int Startx = (int)(pos.X - bullethole.Width/2);
			if (Startx < 0) { Startx = 0; }

			int Starty = (int)(pos.Y - bullethole.Height / 2);
			if (Starty < 0) { Starty = 0; }
			
			// Covers the decal square around pos, starting at the clamped corner. The bounds test
			// below keeps writes inside the texture, so a hole near the right or bottom edge is
			// cut off.
			for (int tx = Startx; tx < pos.X + (texture_mark.Width / 2) - 1; tx++)
			{
				for (int ty = Starty; ty < pos.Y + texture_mark.Height / 2 - 1; ty++)
				{
					if (ty < Original.Height && tx < Original.Width)
					{
						Color tm_pixel = pixels_2d[tx - Startx, ty - Starty];

						Color bm_pixel = OriginalData[tx + (ty * Original.Width)];
						if (bm_pixel.A != 0)
							i = (int)tm_pixel.A;
						else
							i = (int)bm_pixel.A;
						r = (int)bm_pixel.R - (int)tm_pixel.R;
                        g = (int)bm_pixel.G - (int)tm_pixel.G;
                        b = (int)bm_pixel.B - (int)tm_pixel.B;

						if (r < 0) { r = 0; }
                        if (g < 0) { g = 0; }
                        if (b < 0) { b = 0; }

						OriginalData[tx + (ty * Original.Width)].A = (byte)i;
						OriginalData[tx + (ty * Original.Width)].R = (byte)r;
						OriginalData[tx + (ty * Original.Width)].G = (byte)g;
						OriginalData[tx + (ty * Original.Width)].B = (byte)b;
					}
				}
			}

			// The edited pixels go into a new texture, which ProjectileExplode stores back on the
			// brush.
			Original = new Texture2D(engine.ScreenManager.GraphicsDevice, Original.Width, Original.Height, 1, TextureUsage.None, SurfaceFormat.Color);
			Original.SetData(OriginalData);

			return Original;
		}

		public void ProjectileExplode(Entity ProjEntity, Entity Attacker, Body projectile, Geom contact, FireType firetype)
		{
			if (firetype.ExplodeSound != null)
				engine.PlayCue(firetype.ExplodeSound, engine.listener, ProjEntity.emitter);
			
			//Leave Stuff
			if (contact != null)
			{
				// Static geometry only gets the ground-hit effect, with no decal.
				if (contact.Body.IsStatic) {
                    GroundHit.Trigger(projectile.Position);
                }
				else {
					// Tagged non-static geoms are cast to Brush. A movable brush with fewer than
					// 25 holes gets a decal once the one-second decal cooldown has passed.
					if (contact.Tag != null)
					{
						Brush Brush = (Brush)contact.Tag;
						if (Brush.movable == 1 && Brush.hitcount < 25 && NextBulletHole < engine.TotalSeconds)
						{
							Brush.Texture = AddBulletHole(Brush.Texture, Brush.Body, projectile.Position, bullethole_pixels_2d, bullethole);
							Brush.hitcount++;
						}
					}
					
                }
            }

			// Picks the impact effect by explosiontype, from 1 to 15. Any other value shows no
			// effect.
			if (firetype.explosiontype == 1)
			{
				MortarExplosion.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 2)
			{
				MachinegunHit.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 3)
			{
				BlasterImpact.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 4)
			{
				BlasterChargedImpact.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 5)
			{
				GasBagExplosion.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 6)
			{
				GasBagExplosion_small.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 7)
			{
				HagarImpact.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 8)
			{
				RailgunSecondary.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 9)
			{
				PoisonExplosion.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 10)
			{
				AcidImpact.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 11)
			{
				ReactorExplosion.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 12)
			{
				FlamerImpact.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 13)
			{
				ArrowHit.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 14)
			{
				EvilPlantAttack.Trigger(projectile.Position);
			}
			else if (firetype.explosiontype == 15)
			{
				Airburst.Trigger(projectile.Position);
			}
			
			//Attack what we hit
			 if (firetype.expdamage > 0 && contact != null && contact.Body.Tag != null) {
				// Direct damage goes to the entity whose body was struck, if it is still alive. It
				// may also take splash damage further down.
				Entity HurtEnt = ((Entity)contact.Body.Tag);
				if (HurtEnt.health > 0) {
					// Flamer hits always record the hit point relative to the body, but only
					// entities whose width plus height exceeds 100 catch fire, and the fire lasts
					// 3 s.
					if (firetype.FlamerBlue) {
						if (HurtEnt.width + HurtEnt.height > 100) {
							HurtEnt.onFireBlueTime = engine.TotalSeconds + 3;
						}
						HurtEnt.LastFlameLocation = projectile.Position - HurtEnt.Body.Position;
					}
					else if (firetype.FlamerGreen) {
						if (HurtEnt.width + HurtEnt.height > 100) {
							HurtEnt.onFireGreenTime = engine.TotalSeconds + 3;
						}
						HurtEnt.LastFlameLocation = projectile.Position - HurtEnt.Body.Position;
					}

					// Damage from a player is scaled by difficulty: GameDifficulty in Main,
					// ArcadeDifficulty in Armless, and 2 in other modes. Difficulty 1 multiplies
					// by 1.6 and difficulty 3 by 0.85, so 50 damage becomes 80 on difficulty 1.
					if (Attacker.Classname == "Player")
					{
						int Diff = 2;
						if (engine.gametype == GameType.MAIN) { Diff = engine.Config.GameDifficulty; }
						else if (engine.gametype == GameType.ARMLESS) { Diff = engine.Config.ArcadeDifficulty; }

						float dmg = firetype.expdamage;
						if (Diff == 1) { dmg *= 1.6f; }
						else if (Diff == 2) { dmg *= 1; }
						else if (Diff == 3) { dmg *= 0.85f; }
						HurtEnt.Pain(projectile.Position, dmg);
						HurtEnt.LastPainDirection = projectile.Rotation;
					}
					else
					{
						HurtEnt.Pain(projectile.Position, firetype.expdamage);
					}
					
					HurtEnt.LastAttacker = Attacker;

					// Crates get no body-impact sound.
					if (HurtEnt.Classname != "Crate")
						engine.PlayCue("bodyimpact1", engine.listener, ProjEntity.emitter);
				}
			}
			
			//Find nearby physics abjects using body position and stuff
			if (firetype.expsize > 0)
			{
				// Pushes nearby bodies first, then applies splash damage if the fire type has any.
				AddExplosion(projectile, firetype.expsize, firetype.expforce, contact);

				if (firetype.expdamage > 0)
				{
					foreach (Entity Entity in engine.Entities)
					{
						// Skips the projectile's own body and entities that ignore explosions.
						// Projectiles with mass 1 are also skipped. Players are only hit when the
						// mode is deathmatch or the fire type allows it.
						if (Entity.Body != projectile && !Entity.IgnoreExplosions) {
							if (Entity.Classname != "Projectile" || Entity.mass != 1) {
								if (Entity.Classname != "Player" || engine.gametype == GameType.DEATHMATCH || !firetype.noplayerhurt)
								{
									// The distance is measured to the nearest point of the
									// entity's box, not to its centre, so large entities are hit
									// at their edge.
									Vector2 FindHit = FindNearestHit(Entity.Body.Position, projectile.Position, Entity.width, Entity.height);
									float distance = Vector2.Distance(FindHit, projectile.Position);
									if (distance < firetype.expsize && Entity.health > 0) {
										Vector2 HurtLoc = FindNearestHit(Entity.Body.Position, projectile.Position, Entity.width, Entity.height);
										// Damage falls off linearly to zero at expsize. With
										// expsize 200 and expdamage 100, a box edge 50 units away
										// takes 100 * (1 - 0.25) = 75.
										float damage = firetype.expdamage * (1 - (distance / firetype.expsize));

										// An attacker caught in its own blast takes 10% when
										// selfdamage is set, and nothing otherwise.
										if (Attacker == Entity)
										{
											if (firetype.selfdamage)
											{
												damage *= 0.1f;
											}
											else
											{
												damage = 0;
											}
										}

										// Zero damage skips the hit, the sound and the attacker
										// update. Player damage gets the same difficulty scaling
										// as a direct hit.
										if (damage != 0)
										{
											if (Attacker.Classname == "Player")
											{
												int Diff = 2;
												if (engine.gametype == GameType.MAIN) { Diff = engine.Config.GameDifficulty; }
												else if (engine.gametype == GameType.ARMLESS) { Diff = engine.Config.ArcadeDifficulty; }

												float dmg = damage;
												if (Diff == 1) { dmg *= 1.6f; }
												else if (Diff == 2) { dmg *= 1; }
												else if (Diff == 3) { dmg *= 0.85f; }
												Entity.Pain(HurtLoc, dmg);
											}
											else
											{
												Entity.Pain(HurtLoc, damage);
											}
											engine.PlayCue("bodyimpact2", engine.listener, ProjEntity.emitter);

											Entity.LastAttacker = Attacker;
										}
									}
								}
							}
						}
					}
				}
			}
        }

		/// <summary>
		/// Clamps position2 into the box of the given width and height centred on position1, giving
		/// the box point closest to position2. With centre (100, 100), width 40, height 60 and
		/// point (150, 90), the result is (120, 90).
		/// </summary>
		public Vector2 FindNearestHit(Vector2 position1, Vector2 position2, float width, float height)
		{
			Vector2 pos = position1;
			if (position2.X < position1.X + (width / 2) && position2.X > position1.X - (width / 2)) {
				pos.X = position2.X;
            }
            else if (position2.X > position1.X + (width / 2)) {
				pos.X = position1.X + (width / 2);
            }
            else if (position2.X < position1.X - (width / 2)) {
				pos.X = position1.X - (width / 2);
            }

			if (position2.Y < position1.Y + (height / 2) && position2.Y > position1.Y - (height / 2)) {
				pos.Y = position2.Y;
			}
			else if (position2.Y > position1.Y + (height / 2)) {
				pos.Y = position1.Y + (height / 2);
			}
			else if (position2.Y < position1.Y - (height / 2)) {
				pos.Y = position1.Y - (height / 2);
			}
			return pos;
		}

		public override void AddEntities(LevelData level)
		{
			// Fills the projectile pools before any level entity is created.
			for (int i = 0; i < 50; i++)
			{
				Projectile Proj = new Projectile(engine, false);
				FreeProjectiles.Add(Proj);
				engine.AddEntity(Proj);
			}

			for (int i = 0; i < 30; i++)
			{
				Projectile Proj = new Projectile(engine, true);
				FreeProjectilesGeom.Add(Proj);
				engine.AddEntity(Proj);
			}

			// are we shuffling start spots?
			if (engine.gametype == GameType.DEATHMATCH || engine.gametype == GameType.SURVIVAL) {
				// Deathmatch and Survival shuffle the entity list in place with a Fisher–Yates
				// pass. The order of Player entries then decides which start becomes player 1's
				// and which spots bots take.
				Random rand = new Random();
				int n = level.Entities.Length;
				while (n > 1) {
					int k = rand.Next(n);
					n--;
					EntData value = level.Entities[n];
					level.Entities[n] = level.Entities[k];
					level.Entities[k] = value;
				}
			}

			for (int i = 0; i < level.Entities.Length; i++)
			{
				// In Main, EasyOnly entities load only on difficulty 1 and HardOnly entities only
				// on difficulty 3. Other modes load both.
				if (level.Entities[i].type2 == "EasyOnly" && engine.Config.GameDifficulty != 1 && engine.gametype == GameType.MAIN) { continue; }
				if (level.Entities[i].type2 == "HardOnly" && engine.Config.GameDifficulty != 3 && engine.gametype == GameType.MAIN) { continue; }

				if (level.Entities[i].Classname == "Player")
				{
					// The first Player entry always becomes player 1, placed at that spot with
					// Camera1 moved there. It is also recorded as the first start spot.
					if (Player1Ent == null)
					{
						Player1Ent = new Player(engine, new Vector2(level.Entities[i].x, level.Entities[i].y));
                        if(engine.UseGamePad)
						    Player1Ent.SetupClient(Camera1, PlayerIndex.One, true);
                        else
                            Player1Ent.SetupClient(Camera1, PlayerIndex.One, false);

                        Player1Hud = new Hud(engine, this, 1);
						Player1Ent.Hud = Player1Hud;
						Player1Ent.PlayerNumber = 1;
						engine.AddEntity(Player1Ent);
						Players.Add(Player1Ent);

						Camera1.Position = Player1Ent.StartPosition;
						StartSpots.Add(new Vector2(level.Entities[i].x, level.Entities[i].y));
						StartSpotIndex++;
					}
					else if (engine.gametype == GameType.SURVIVAL)
					{
						// In Survival, every later Player entry only adds a start spot.
						StartSpots.Add(new Vector2(level.Entities[i].x, level.Entities[i].y));
						StartSpotIndex++;
					}
					else if (engine.gametype == GameType.MAIN && Player2Ent == null && engine.PlayerCount > 1)
					{
						// The co-op second player in Main gets no camera, so DrawCursor falls back
						// to player 1's. It is not recorded as a start spot.
						Player2Ent = new Player(engine, new Vector2(level.Entities[i].x, level.Entities[i].y));
						if (engine.UseGamePad)
							Player2Ent.SetupClient(null, PlayerIndex.Two, true);
                        else
							Player2Ent.SetupClient(null, PlayerIndex.One, true);
						
						Player2Hud = new Hud(engine, this, 2);
						Player2Ent.PlayerNumber = 2;
						Player2Ent.Hud = Player2Hud;
						engine.AddEntity(Player2Ent);
						Players.Add(Player2Ent);
						Player2Ent.MainTexture = Player2Ent.TorsoAlt1;
					}
					else if (engine.gametype == GameType.DEATHMATCH)
					{
						// In deathmatch, every later Player entry is a start spot. The first of
						// them hosts the second human in split screen; on a single screen, bots
						// fill them until the configured bot count is reached.
						StartSpots.Add(new Vector2(level.Entities[i].x, level.Entities[i].y));
						StartSpotIndex++;
						if (Player2Ent == null && engine.ScreenCount > 1) //2 player arcade
						{
							Player2Ent = new Player(engine, new Vector2(level.Entities[i].x, level.Entities[i].y));
							Player2Ent.SetupClient(Camera2, PlayerIndex.Two, true);
							Player2Hud = new Hud(engine, this, 2);
							Player2Ent.Hud = Player2Hud;
							engine.AddEntity(Player2Ent);
							Players.Add(Player2Ent);
							Player2Ent.MainTexture = Player2Ent.TorsoAlt1;

							Camera2.Position = Player2Ent.StartPosition;
						}
						else if (engine.ScreenCount == 1 && engine.gametype == GameType.DEATHMATCH && BotNumber < (engine.ScreenManager as ScreenManager).LoadSaveConfig.GameCfg.BotNumber) //Adding bots
						{
							Player Bot = new Player(engine, new Vector2(level.Entities[i].x, level.Entities[i].y));
							engine.AddEntity(Bot);
							Players.Add(Bot);
							
							BotNumber++;
							Bot.BotNumber = BotNumber;
							Bot.Name = "Bot" + BotNumber.ToString();
							
							// The first bot is called "Bot", and later ones "Bot2", "Bot3" and so
							// on. Bots also get an unlimited jetpack.
							if (Bot.Name == "Bot1") { Bot.Name = "Bot"; }

							Bot.BotThink = true;

							if (Bot.BotNumber == 1) {
								Bot.MainTexture = Bot.TorsoAlt1;
							}
							else if (Bot.BotNumber == 2) {
								Bot.MainTexture = Bot.TorsoAlt2;
							}
							else {
								Bot.MainTexture = Bot.TorsoAlt3;
							}
							Bot.JetpackUnlimited = true;
						}
					}
				}
				else if (level.Entities[i].Classname == "NPCPlayer") //Entities
				{
					NPCPlayer NPCPlayer = new NPCPlayer(engine, new Vector2(level.Entities[i].x, level.Entities[i].y));
					engine.AddEntity(NPCPlayer);
				}
				else if (level.Entities[i].Classname == "Tribal")
				{
					engine.AddEntity(new Tribal(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Predator")
				{
					engine.AddEntity(new Predator(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Hunter")
				{
					engine.AddEntity(new Hunter(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Urchin")
				{
					engine.AddEntity(new Urchin(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Stilty")
				{
					engine.AddEntity(new Stilty(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Beetle")
				{
					engine.AddEntity(new Beetle(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "EvilPlant")
				{
					engine.AddEntity(new EvilPlant(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Guard")
				{
					engine.AddEntity(new Guard(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "ShieldGuard")
				{
					engine.AddEntity(new ShieldGuard(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "HeavyGuard")
				{
					engine.AddEntity(new HeavyGuard(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
					// The Needed counters go up once for each entity of these kinds placed in the
					// level.
					heavyguardsNeeded++;
				}
				else if (level.Entities[i].Classname == "BigFloater")
				{
					engine.AddEntity(new BigFloater(engine, Player1Ent, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Floater")
				{
					engine.AddEntity(new Floater(engine, Player1Ent, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "SpitFloater")
				{
					engine.AddEntity(new SpitFloater(engine, Player1Ent, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Wasp")
				{
					engine.AddEntity(new Wasp(engine, Player1Ent, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "BackgroundFlyer")
				{
					engine.AddEntity(new BackgroundFlyer(engine, Player1Ent, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation, level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "Leech")
				{
					engine.AddEntity(new Leech(engine, Player1Ent, new Vector2(level.Entities[i].x, level.Entities[i].y)));
				}
				else if (level.Entities[i].Classname == "Fly")
				{
					// The level class name "Fly" creates a Hand entity.
					engine.AddEntity(new Hand(engine, Player1Ent, new Vector2(level.Entities[i].x, level.Entities[i].y)));
				}
				else if (level.Entities[i].Classname == "Hopper")
				{
					engine.AddEntity(new Hopper(engine, Player1Ent, new Vector2(level.Entities[i].x, level.Entities[i].y)));
				}
				else if (level.Entities[i].Classname == "Priest")
				{
					engine.AddEntity(new Priest(engine, Player1Ent, new Vector2(level.Entities[i].x, level.Entities[i].y)));
					priestsNeeded++;
				}
				else if (level.Entities[i].Classname == "EndBoss")
				{
					engine.AddEntity(new EndBoss(engine, Player1Ent, new Vector2(level.Entities[i].x, level.Entities[i].y)));
				}
				else if (level.Entities[i].Classname == "Jetpack")
				{
					// Jetpack fuel pickups are left out when the jetpack recharges by itself or in
					// deathmatch.
					if (!jetpackrecharge && engine.gametype != GameType.DEATHMATCH)
						engine.AddEntity(new JetpackFuel(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "Ammo" || level.Entities[i].Classname == "WeaponItem")
				{
					// Ammo and weapon pickups are left out of Armless levels.
					if(engine.gametype != GameType.ARMLESS)
						engine.AddEntity(new Ammo(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "Health")
				{
					engine.AddEntity(new Health(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type));
				}
				else if(level.Entities[i].Classname == "Staypoint")
				{
					engine.AddEntity(new Staypoint(engine, new Vector2(level.Entities[i].x, level.Entities[i].y)));
				}
				else if (level.Entities[i].Classname == "Waypoint")
				{
					engine.AddEntity(new Waypoint(engine, new Vector2(level.Entities[i].x, level.Entities[i].y)));
				}
				else if (level.Entities[i].Classname == "Telepoint")
				{
					engine.AddEntity(new Telepoint(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Gravpoint")
				{
					engine.AddEntity(new Gravpoint(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "InfoEnt")
				{
					engine.AddEntity(new InfoEnt(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].type2));
				}
				else if (level.Entities[i].Classname == "Checkpoint")
				{
					engine.AddEntity(new Spawnpoint(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "Latch")
				{
					engine.AddEntity(new Latch(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "WeightLatch")
				{
					engine.AddEntity(new WeightLatch(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "ShipPart")
				{
					engine.AddEntity(new ShipPart(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
					shippartsNeeded++;
				}
				else if (level.Entities[i].Classname == "ShipMate")
				{
					engine.AddEntity(new ShipMate(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation));
					shipmatesNeeded++;
				}
				else if (level.Entities[i].Classname == "AlienBrain")
				{
					engine.AddEntity(new AlienBrain(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type));
					brainsNeeded++;
				}
				else if (level.Entities[i].Classname == "SupplyCrate")
				{
					engine.AddEntity(new SupplyCrate(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation, level.Entities[i].type));
					supplycratesNeeded++;
				}
				else if (level.Entities[i].Classname == "GasBag")
				{
					engine.AddEntity(new GasBag(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Vase")
				{
					engine.AddEntity(new Vase(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Crate")
				{
					engine.AddEntity(new Crate(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Vines")
				{
					engine.AddEntity(new Vines(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "Wood")
				{
					engine.AddEntity(new Wood(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation, level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "WoodBarrier")
				{
					engine.AddEntity(new WoodBarrier(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation, level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "Portal")
				{
					engine.AddEntity(new Portal(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "ParticleEmitter")
				{
					engine.AddEntity(new ParticleEmitter(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "SoundEmitter")
				{
					engine.AddEntity(new SoundEmitter(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "AnimatedBrush")
				{
					engine.AddEntity(new AnimatedBrush(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "HopperEgg")
				{
					engine.AddEntity(new HopperEgg(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Reactor")
				{
					engine.AddEntity(new Reactor(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Torch")
				{
					engine.AddEntity(new Torch(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Sniper")
				{
					engine.AddEntity(new Sniper(engine, Player1Ent, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type, level.Entities[i].rotation));
				}
				else if (level.Entities[i].Classname == "Powerup")
				{
					engine.AddEntity(new Powerup(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "Secret")
				{
					// Secrets are numbered from 1 in load order, and the number is passed to the
					// Secret as a string.
					SecretCount++;
					engine.AddEntity(new Secret(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), SecretCount.ToString()));
				}
				else if (level.Entities[i].Classname == "SteamEmitter")
				{
					engine.AddEntity(new SteamEmitter(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation, level.Entities[i].type));
				}
				else if (level.Entities[i].Classname == "DartEmitter")
				{
					engine.AddEntity(new DartEmitter(engine, new Vector2(level.Entities[i].x, level.Entities[i].y), level.Entities[i].rotation, level.Entities[i].type));
				}
			}

			// Counts the enemies the level placed, on top of any survival spawns already counted.
			enemycount += engine.Enemies.Count;
		}
		
		/// <summary>
		/// Runs in Survival or on level 12. On a roll, it drops an item within ±20 units of
		/// Position in these bands: 7%, 8%, 8%, 7%, 6%, 9% and 5%. A roll of 0.5 or more drops
		/// nothing.
		/// </summary>
		public void SurvivalItem(Vector2 Position)
		{
			if (engine.gametype != GameType.SURVIVAL && levelnumber != 12) { return; }
			Random r = new Random();
			double random = r.NextDouble();
			if (random < 0.07) //shotgun
			{
				engine.AddEntity(new Ammo(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "2", true));
			}
			else if (random < 0.15) //machinegun
			{
				engine.AddEntity(new Ammo(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "3", true));
			}
			else if (random < 0.23) //grenade
			{
				engine.AddEntity(new Ammo(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "4", true));
			}
			else if (random < 0.30) //mortar
			{
				engine.AddEntity(new Ammo(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "5", true));
			}
			else if (random < 0.36) //LazWeak
			{
				engine.AddEntity(new Ammo(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "6", true));
			}
			else if (random < 0.45) //Lazer
			{
				engine.AddEntity(new Ammo(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "7", true));
			}
			else if (random < 0.5) //Jetpack Fuel
			{
				// Level 12 swaps the jetpack fuel band for type "6" ammo.
				if (levelnumber != 12) {
					engine.AddEntity(new JetpackFuel(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "", false));
				}
				else {
					engine.AddEntity(new Ammo(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "6", true));
				}
				
				
			}
		}
		/// <summary>
		/// Same mode check as SurvivalItem. Powerup types "1", "2" and "3" each have a 25% chance,
		/// and the remaining quarter drops type "8" ammo.
		/// </summary>
		public void SurvivalItemLarge(Vector2 Position)
		{
			if (engine.gametype != GameType.SURVIVAL && levelnumber != 12) { return; }
			Random r = new Random();
			double random = r.NextDouble();
			if (random < 0.25)
			{
				engine.AddEntity(new Powerup(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "1"));
			}
			else if (random < 0.5)
			{
				engine.AddEntity(new Powerup(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "2"));
			}
			else if (random < 0.75)
			{
				engine.AddEntity(new Powerup(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "3"));
			}
			else
			{
				engine.AddEntity(new Ammo(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "8", true));
			}
		}
		/// <summary>
		/// Same mode check. 30% drops type "2" health, 30% drops health with an empty type, and 40%
		/// drops nothing.
		/// </summary>
		public void SurvivalItemSmall(Vector2 Position)
		{
			if (engine.gametype != GameType.SURVIVAL && levelnumber != 12) { return; }
			Random r = new Random();
			double random = r.NextDouble();
			if (random < 0.3)
			{
				engine.AddEntity(new Health(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "2", true));
			}
			else if (random < 0.6)
			{
				engine.AddEntity(new Health(engine, Position + new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, 20)), "", true));
			}
		}
	}
}
