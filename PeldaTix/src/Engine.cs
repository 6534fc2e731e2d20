/*
 * Runs one level as a game screen: it builds a Farseer physics world, loads the level's entities
 * and brushes into it, advances the game logic each frame and renders each camera's view through a
 * chain of render targets. LoadContent picks the game logic object from the game type, sizes the
 * render targets for one or two screens, loads the level, walls it in and wires up water drag and
 * an optional texture-streaming thread. Update lets the game logic think, then applies the queued
 * respawns, additions and removals, so the object lists change only at that point in the frame.
 * Draw renders each camera by composing a tinted level pass with a light map, full-bright objects
 * and an additive layer, then stacks the screens on the back buffer. Collision handlers attached
 * in AddBrush play sounds, hurt or push entities, and mark entities as being in water.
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
using Microsoft.Xna.Framework.Net;
using PeldaTix.NewMenu;
using Microsoft.Xna.Framework.Media;
using System.Threading;
using PeldaTix.Capsized;
using Microsoft.Xna.Framework.Storage;
using ProjectMercury;
using ProjectMercury.Renderers;
using PeldaTix.LevelEditor;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using PeldaTix.Demo;
using PeldaTix.Debug;
using Microsoft.Xna.Framework.Media;
using PeldaTix.Physics;

namespace PeldaTix
{             
	/// <summary>
	/// Screen that owns the physics simulator and every level object for one play session.
	/// ExitScreen calls Dispose, which stops the texture thread and releases all entities and
	/// brushes.
	/// </summary>
	public class Engine : PeldaTix.NewMenu.GameScreen, IDisposable
	{
        #region Framework

			/// <summary>
			/// One shared generator, so every call to RandomBetween draws from the same sequence.
			/// </summary>
			public static Random Random = new Random();

            /// <summary>
            /// Scales NextDouble's [0, 1) onto the range: with min 2, max 6 and a draw of 0.25 the
            /// result is 2 + 0.25 * 4 = 3. If max is below min, the range is simply walked in
            /// reverse.
            /// </summary>
            public static float RandomBetween(float min, float max)
            {
                return min + (float)Random.NextDouble() * (max - min);
            }
		
			/// <summary>
			/// Shared content manager taken from ScreenManager in LoadContent; the light textures
			/// and effects loaded through it are not per-level.
			/// </summary>
			public ContentManager Content;

            /// <summary>
            /// Per-level content that holds the brush textures. The streaming thread unloads and
            /// reloads single textures through it, and at the end either that thread or Dispose
            /// empties it.
            /// </summary>
            public ExclusiveContent LevelContent;
			
			/// <summary>
			/// Number of viewports, 1 or 2. LoadContent sizes the render targets to the full or
			/// half back-buffer height from it, and Draw renders Screen2 only when it is above 1.
			/// </summary>
			public int ScreenCount = 1;
			
			/// <summary>
			/// With one screen and more than one player, DrawScene draws the overlays for players 1
			/// and 2 onto the same target.
			/// </summary>
			public int PlayerCount = 1;

            public bool updatedOnce;
			
			/// <summary>
			/// Farseer simulator, created with zero world gravity; each body gets its own gravity
			/// vector in AddEntity and AddBrush.
			/// </summary>
			public PhysicsSimulator Physics;

		    /// <summary>
		    /// Debug view of the simulator, drawn by DrawScene while DebugMode is on.
		    /// </summary>
		    public PhysicsSimulatorView physicsSimulatorView;

            /// <summary>
            /// Game-mode logic created in LoadContent. It supplies the cameras, level size, world
            /// gravity, ambient settings and particle effects read throughout this class.
            /// </summary>
            public Gamecode Gamecode;
			
			public GameTime gameTime;
			
			/// <summary>
			/// Game clock in seconds, copied from Gamecode's clock on each active Update. Respawn
			/// times, PauseTime and every Next* cool-down field are compared with it.
			/// </summary>
			public double TotalSeconds;
			
			/// <summary>
			/// Time after which Update resumes paused sound effects; StopGame puts it two seconds
			/// ahead.
			/// </summary>
			public double PauseTime;
			
			public GameType gametype;
			
			public bool DebugMode;  // Toggle between the Debug Mode used by Farseer and our own message console

            /// <summary>
            /// Gates base.Update in Update, so the base screen's transition and pause handling only
            /// run once Begin has set it.
            /// </summary>
            public bool allowPause;
			
			/// <summary>
			/// Set at the end of Begin; Update resumes paused sound only when it is true.
			/// </summary>
			public bool gameStarted;
			
			public bool pausedsound;  // If 'gameStarted' is true and this is too, then it resumes soundfx category
			
			public bool particlesDisabled;
			
			/// <summary>
			/// Running count of brushes passed through AddBrush.
			/// </summary>
			public int brushesadded;
			
			/// <summary>
			/// Each body added contributes 100 / bodiesToLoad to LoadingPercent. For example, with
			/// 40 bodies each adds 2.5, so the shown percentage reaches 100 after all 40. A value
			/// of 0 makes the increment infinite.
			/// </summary>
			public float bodiesToLoad;
			
			/// <summary>
			/// Sound bank from ScreenManager, used for cues played directly, such as the jump pad
			/// and the slime death sound.
			/// </summary>
			public SoundBank Sound;

			/// <summary>
			/// When non-null, IsActive ignores the base screen's focus state.
			/// </summary>
			private NetworkSession networkSession;			
			
			/// <summary>
			/// Four static walls around the level, built in SetupLevel: index 0 is the top, 1 the
			/// bottom, 2 the left and 3 the right.
			/// </summary>
			public Body[] BordersBody;
			
			public Geom[] BordersGeom;
			
			/// <summary>
			/// Every live entity. The background and far-background lists hold subsets of it.
			/// Update applies additions and removals through the queue lists, so the list is not
			/// changed while other code walks it.
			/// </summary>
			public List<Entity> Entities;
			
			/// <summary>
			/// Subset of Entities; Update and Dispose also take entries out of it.
			/// </summary>
			public List<Entity> Enemies;
			
            public List<Entity> EntitiesBackground;

            public List<Entity> EntitiesFarBackground;

			/// <summary>
			/// All brushes of the level. SetupLevel gives each one a body through AddBrush, and the
			/// draw passes select from this list by their flags.
			/// </summary>
			public List<Brush> Brushes;

            /// <summary>
            /// Brushes with MemoryManage set. The background thread unloads and reloads their
            /// textures according to their distance from CurrentCamera.
            /// </summary>
            public List<Brush> BrushesTextureManage;
			
			/// <summary>
			/// Brushes left dynamic by AddBrush (movable and not in the editor). They are drawn in
			/// their own pass and carry the rock collision handler.
			/// </summary>
			public List<Brush> MovingBrushes;
			
			/// <summary>
			/// Brushes with a move target, tiling, a world spring or a joint position, collected by
			/// AddBrush.
			/// </summary>
			public List<Brush> ThinkingBrushes;
			
			/// <summary>
			/// Entities that AddEntity has given bodies but that are not yet in Entities. Update
			/// moves them into Entities and the matching background list, then clears this list.
			/// </summary>
			public List<Entity> EntitiesToAdd;
   
		    /// <summary>
		    /// Entities waiting for their RespawnTime to pass; Update hands each of them back to
		    /// AddEntity.
		    /// </summary>
		    public List<Entity> EntitiesToRespawn;
			
	    	/// <summary>
	    	/// Entities that the next Update disposes and takes out of every entity list.
	    	/// </summary>
	    	public List<Entity> EntitiesToRemove;
			
			/// <summary>
			/// Brushes that the next Update disposes and takes out of Brushes.
			/// </summary>
			public List<Brush> BrushesToRemove;
			
			/// <summary>
			/// Cues started by the engine, such as the level's ambient loop.
			/// </summary>
			public List<Cue> SoundCues;
			
			/// <summary>
			/// Per-viewport results of DrawScene, which Draw places on the back buffer one above
			/// the other.
			/// </summary>
			private RenderTarget2D Screen1;

            private RenderTarget2D Screen2;

			/// <summary>
			/// Light map, cleared to the ambient colour with light brushes and light entities drawn
			/// on top, then multiplied over the level image.
			/// </summary>
			private RenderTarget2D lightTarget;
            
            /// <summary>
            /// Level image holding the brushes, ordinary entities and back and fore particles.
            /// </summary>
            private RenderTarget2D levelTarget;

            /// <summary>
            /// Entities flagged additive, drawn over black and added onto the final image last.
            /// </summary>
            private RenderTarget2D additiveTarget;

            private RenderTarget2D hudTarget;

            /// <summary>
            /// Intermediate image where the tinted level, the light, the full-bright objects and
            /// the additive layer are combined before being copied to Screen1 or Screen2.
            /// </summary>
            private RenderTarget2D finalScene;
			
			/// <summary>
			/// Created in Initialize and loaded in LoadContent; it draws Gamecode's particle lists
			/// with the current camera transform.
			/// </summary>
			private Renderer ParticleRenderer;
			
            /// <summary>
            /// Shader applied while copying the level pass, with the tint colour of the camera
            /// being drawn.
            /// </summary>
            private Effect Tinting;
			
			/// <summary>
			/// Scratch colour for the brush currently being drawn.
			/// </summary>
			private Color brushcolor;
			
			private Effect distortEffect;
			
			/// <summary>
			/// Texture stretched over the viewport by ClearAlphaToOne, which writes only the alpha
			/// channel.
			/// </summary>
			private Texture2D alphaClearTexture;
			
			public Texture2D LightTexture;
			
			public Texture2D FlashLightTexture;
			
			/// <summary>
			/// Game configuration from the save system; it is read for the soundtrack, developer
			/// mode, logging and texture management settings.
			/// </summary>
			public GameConfig Config;

            public Levels Levels;
			
			/// <summary>
			/// Level name handed to Levels.LoadLevel.
			/// </summary>
			public string Level;
			
			/// <summary>
			/// Mouse position in world coordinates, found through the inverse of camera 1's
			/// transform. It keeps its last value while UseGamePad is set.
			/// </summary>
			public Vector2 MousePosition;
			
			public int particlecount;												
			
			public bool UseGamePad;							

			/// <summary>
			/// Ambient loop for the level, started in Begin when Gamecode names an ambient sound.
			/// </summary>
			public Cue levelambientcue;
			

			/// <summary>
			/// Listener passed with temp_emitter to the positional rock cues.
			/// </summary>
			public AudioListener listener = new AudioListener();
            public AudioListener listener2 = new AudioListener();
            /// <summary>
            /// One shared emitter whose position is overwritten just before each positional cue, so
            /// only its position at play time matters.
            /// </summary>
            public AudioEmitter temp_emitter = new AudioEmitter();


            /// <summary>
            /// Earliest TotalSeconds for the next heavy rock impact sound; onRockCollide moves it
            /// 0.5 s ahead after each play.
            /// </summary>
            public double NextRockNoise;
			
			/// <summary>
			/// Earliest TotalSeconds for the next rock scraping sound, also throttled to one every
			/// 0.5 s.
			/// </summary>
			public double NextSmallRockNoise;
			
			/// <summary>
			/// Earliest TotalSeconds for the next rock hit particle burst, spaced 0.1 s apart.
			/// </summary>
			public double NextRockParticle;
			
			/// <summary>
			/// Earliest TotalSeconds for the next slime death sound, spaced 1 s apart.
			/// </summary>
			public double NextSlimeNoise;

            public double NextLog;

            /// <summary>
            /// Strategy that steps the physics. CreatePhysicsUpdateStrategy swaps it between the
            /// single-threaded and multithreaded forms.
            /// </summary>
            public UpdateStrategy physicsUpdateStrategy;

            /// <summary>
            /// Toggled with F2 in developer mode; while it is true, F1 does not flip DebugMode.
            /// </summary>
            public bool isMultiThreaded = false;

			/// <summary>
			/// Distance from the camera, in world units, below which an unloaded brush texture is
			/// loaded again.
			/// </summary>
			public float TextureLoad = 3000;

			/// <summary>
			/// Distance from the camera beyond which a loaded brush texture is unloaded. The gap to
			/// TextureLoad keeps brushes near one boundary from switching back and forth.
			/// </summary>
			public float TextureUnload = 4000;
			
			/// <summary>
			/// Created by AddBrush for a water brush; each water brush replaces it, so the last one
			/// built is kept. LoadContent then registers drag for gravity-affected entities and
			/// movable brushes.
			/// </summary>
			public WaterModel water;
            /// <summary>
            /// Drawn cursor component added when Gamecode asks for it, and taken off the game's
            /// components in Dispose.
            /// </summary>
            public PeldaTix.XNA.Cursor cursor;

			/// <summary>
			/// Background thread running TextureMemoryManage. It is started in LoadContent only
			/// when texture management is on and the mode is not deathmatch.
			/// </summary>
			private Thread TextureMemoryManageThread;
			
			/// <summary>
			/// Manual-reset event set by Dispose. The thread polls it every 100 ms and stops
			/// looping once it is signalled.
			/// </summary>
			private EventWaitHandle TextureMemoryManageThreadExit;

			/// <summary>
			/// Held while the thread unloads a texture and while DrawScene draws the light map and
			/// level pass, so a texture is not unloaded in the middle of those batches.
			/// </summary>
			private readonly object TextureManageLock = new object();

			/// <summary>
			/// Camera whose view is being drawn. The texture thread also reads it, so in
			/// split-screen the streaming distances alternate between the two cameras.
			/// </summary>
			public Camera CurrentCamera;

			/// <summary>
			/// Transform of CurrentCamera, used by the sprite batches and particle renderer; the
			/// NoScale variant below is used for parallax brushes and far-background entities.
			/// </summary>
			public Matrix DrawTransform;

			public Matrix DrawTransformNoScale;
		
			/// <summary>
			/// Only records the arguments and creates empty lists and a zero-gravity simulator;
			/// content, bodies and render targets come later in LoadContent. Entering is instant,
			/// while leaving uses a 3.5 s transition.
			/// </summary>
			public Engine (GameType gametype, string Level, int ScreenCount, int PlayerCount, NetworkSession networkSession)
			{
				this.TransitionOnTime = TimeSpan.FromSeconds(0.0);
				this.TransitionOffTime = TimeSpan.FromSeconds(3.5);
				this.networkSession = networkSession;
				this.ScreenCount = ScreenCount;
				this.PlayerCount = PlayerCount;
				this.Physics = new PhysicsSimulator(new Vector2(0.0f, 0.0f));
                this.physicsSimulatorView = new PhysicsSimulatorView(Physics);
		        this.Level = Level;
                this.Levels = new Levels();
				this.Entities = new List <Entity>();
                this.EntitiesBackground = new List<Entity>();
                this.EntitiesFarBackground = new List<Entity>();
				this.Enemies = new List <Entity>();
				this.Brushes = new List<Brush>();
				this.BrushesTextureManage = new List<Brush>();
				this.EntitiesToRemove = new List<Entity>();
			    this.EntitiesToAdd = new List<Entity>();
                this.EntitiesToRespawn = new List<Entity>();
				this.BrushesToRemove = new List<Brush>();
				this.ThinkingBrushes = new List<Brush>();
				this.MovingBrushes = new List<Brush>();
				this.SoundCues = new List<Cue>();
				this.BordersBody = new Body[4];
				this.BordersGeom = new Geom[4];
                this.gametype = gametype;
			}
            /// <summary>
            /// In a network session, activity depends only on whether the screen is exiting, so
            /// play continues when another screen has focus; offline it follows the base screen's
            /// state.
            /// </summary>
            private bool IsActive
            {
                get
                {
                    if (this.networkSession == null)
                        return base.IsActive;

                    return !this.IsExiting;
                }
            }        

            /// <summary>
            /// Returns the current strategy when it already matches the requested mode. Otherwise
            /// it disposes the old one and builds the other kind over the same simulator. For
            /// example, turning on multithreading with F2 disposes the single-threaded strategy and
            /// returns a new MultiThreadedStrategy.
            /// </summary>
            private UpdateStrategy CreatePhysicsUpdateStrategy(bool multiThreaded)
            {
                if (multiThreaded && this.physicsUpdateStrategy is MultiThreadedStrategy)
                    return this.physicsUpdateStrategy;
                if (!multiThreaded && this.physicsUpdateStrategy is SingleThreadedStrategy)
                    return this.physicsUpdateStrategy;

                if (this.physicsUpdateStrategy != null)
                    this.physicsUpdateStrategy.Dispose();

	            return multiThreaded ? (UpdateStrategy) new MultiThreadedStrategy(Physics, this) : new SingleThreadedStrategy(Physics, this);
            }

			
			public override void Begin(PlayerIndex Selector)
			{
				// If the menu song is still loaded, a random track replaces it. Level 12 then
				// loads track6, which overrides the random pick because it runs afterwards.
				if (Config.Soundtrack == true)
				{
					if (ScreenManager.Soundtrack.Name == "menu")
					{
						ScreenManager.Soundtrack.LoadRandomSong();
					}
					if (Gamecode.levelnumber == 12)
					{
						ScreenManager.Soundtrack.LoadSong("track6");
					}
				}
				// Runs after LoadContent, once a player chooses to start. It spawns that player's
				// character, enables pausing and starts the ambient loop, and only then marks the
				// game as started.
				Gamecode.SpawnPlayer(Selector);
				allowPause = true;
				
				if (Gamecode.ambientsound != null)
				{
					levelambientcue = Sound.GetCue(Gamecode.ambientsound);
					SoundCues.Add(levelambientcue);
					levelambientcue.Play();
				}
				gameStarted = true;
			}
		
		    public override void Initialize()
			{
				// The physics strategy is created only when none exists yet, so an existing
				// strategy is kept. The particle renderer gets its content later, in LoadContent.
				base.Initialize();

                if (this.physicsUpdateStrategy == null)
                    this.physicsUpdateStrategy = CreatePhysicsUpdateStrategy(isMultiThreaded);

                ParticleRenderer = new SpriteBatchRenderer
                {
                    GraphicsDeviceService = ScreenManager.graphics,
                };

            }
		
			/// <summary>
			/// The order of steps matters: Gamecode must exist before the level loads and walls are
			/// sized from it, the water model exists only after SetupLevel, and the elapsed time is
			/// reset last so the loading time is not counted as one long frame.
			/// </summary>
			public override void LoadContent()
			{
				Content = ScreenManager.ContentManager;

                // An existing LevelContent is reused; otherwise a new one is built on the game's
                // services with the "Content" root.
                if(LevelContent == null)
                    LevelContent = new ExclusiveContent(ScreenManager.Game.Services, "Content"); 

                physicsSimulatorView.LoadContent(ScreenManager.GraphicsDevice, Content);

				// Config is assigned here; Begin and HandleInput read it, so neither may run
				// before LoadContent.
				Config = ScreenManager.LoadSaveConfig.GameCfg;
				
				alphaClearTexture = Content.Load<Texture2D>("AlphaOne");
				
				LightTexture = Content.Load<Texture2D>("light");
				
				FlashLightTexture = Content.Load<Texture2D>("flashlight");
				
				Tinting = Content.Load<Effect>("Fx\\Tinting");
				
				distortEffect = Content.Load<Effect>("Effects\\Distort");
				
				Sound = ScreenManager.SoundBank;

                // Set the soundfx volume
                ScreenManager.soundfxCategory.SetVolume(ScreenManager.soundfxvolume);

				// Main, survival, deathmatch, time-trial and armless modes all share the same game
				// class and window title; only the editor and the demo differ. Any other value
				// leaves Gamecode unset.
				switch(gametype)
				{
					case GameType.EDITOR:
						Gamecode = new PeldaTix.LevelEditor.Editor(this);
						ScreenManager.Game.Window.Title = "Level Editor";
						break;
					case GameType.MAIN:
						Gamecode = new CapsizedGame(this);
						ScreenManager.Game.Window.Title = "Capsized";
						break;
					case GameType.SURVIVAL:
						Gamecode = new CapsizedGame(this);
						ScreenManager.Game.Window.Title = "Capsized";
						break;
					case GameType.DEATHMATCH:
						Gamecode = new CapsizedGame(this);
						ScreenManager.Game.Window.Title = "Capsized";
						break;
					case GameType.TIMETRIAL:
						Gamecode = new CapsizedGame(this);
						ScreenManager.Game.Window.Title = "Capsized";
						break;
					case GameType.ARMLESS:
						Gamecode = new CapsizedGame(this);
						ScreenManager.Game.Window.Title = "Capsized";
						break;
					case GameType.DEMO:
						Gamecode = new DemoGame(this);
						ScreenManager.Game.Window.Title = "Capsized Demo";
						break;
				}
				
				// All seven targets share the back buffer's width, format and multisampling.
				// Split-screen halves the height, so a 1280x720 back buffer gives 1280x360
				// targets. A ScreenCount other than 1 or 2 creates no targets.
				PresentationParameters pp = ScreenManager.GraphicsDevice.PresentationParameters;
				
				if (ScreenCount == 1)
				{
					lightTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight,1,SurfaceFormat.Color,pp.MultiSampleType,pp.MultiSampleQuality);
					
                    additiveTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

                    levelTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

                    finalScene = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

                    hudTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

                    Screen1 = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

				    Screen2 = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);
				}
				else if (ScreenCount == 2)
				{
					 lightTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight / 2, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);
					
                     additiveTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight / 2, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

                     levelTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight / 2, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

                     finalScene = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight / 2, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

                     hudTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight / 2, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

                     Screen1 = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight / 2, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

                     Screen2 = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight / 2, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);
                }
                
                
				// Load the level's entities and Brushes

                LoadingStatus = "Loading level";
                // Levels fills the entity and brush lists, then SetupLevel builds the walls and
                // gives each brush its body; the water model exists only after this.
                Levels.LoadLevel(this, Level);

                LoadingStatus = "Setting up level";
				SetupLevel();

                LoadingStatus = "Done";

				// Add Water to the Water Mesh
				if(water != null)
				{
					// At this point EntitiesToAdd still holds everything the loader added, because
					// no Update has merged it yet. Only entities affected by gravity that have a
					// geometry get fluid drag.
					foreach (Entity Ent in EntitiesToAdd)
					{
						if (Ent.Body.IgnoreGravity == false)
						{
							if (Ent.Geom != null)
							{
								water.FluidDragController.AddGeom(Ent.Geom);
							}
						}
					}
					// Only movable brushes with a geometry get fluid drag; static and non-solid
					// brushes are skipped.
					foreach (Brush Bru in Brushes)
					{
						if (Bru.movable == 1.0f)
						{
							if (Bru.Geom != null)
							{
								water.FluidDragController.AddGeom(Bru.Geom);
							}
						}
					}
				}

                // The goo cursor is a separate game component, so it updates and draws outside
                // this screen until Dispose removes it.
                if (Gamecode.GooCursor)
                {
                    cursor = new PeldaTix.XNA.Cursor(ScreenManager.Game, 50);
                    cursor.BorderColor = Color.White;
                    cursor.FillColor = Color.Black;
                    ScreenManager.Game.Components.Add(cursor);
                }
				

				ParticleRenderer.LoadContent(Content);

                // The streaming thread is started only after all brushes are set up, so
                // BrushesTextureManage is already filled when it first runs.
                if (ScreenManager.LoadSaveConfig.GameCfg.TextureManage && gametype != GameType.DEATHMATCH)
                {
                    TextureMemoryManageThreadExit = new ManualResetEvent(false);
                    TextureMemoryManageThread = new Thread(() => TextureMemoryManage()) { Name = "TextureManageThread", Priority = ThreadPriority.Normal };
                    TextureMemoryManageThread.Start();
                }

                ScreenManager.Game.ResetElapsedTime();
			}
		
			/// <summary>
			/// Saves the log under the level number when logging is on, stops every sound effect at
			/// once and clears all bodies from the simulator.
			/// </summary>
			public override void UnloadContent()
			{
				if (ScreenManager.LoadSaveConfig.GameCfg.GameLogging)
				{
					ScreenManager.LoadSaveConfig.SaveLog(Gamecode.levelnumber.ToString()); 
				}
                ScreenManager.soundfxCategory.Stop(AudioStopOptions.Immediate);

                this.Physics.Clear();
			}
					
	        /// <summary>
	        /// Every frame the cameras are updated, then particles and game logic run, then
	        /// respawns, additions and removals are applied in that order, so entities queued by
	        /// Think become visible within the same frame. Nothing here runs while IsActive is
	        /// false.
	        /// </summary>
	        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
			{
                // If the engine is active
                if(IsActive)
                {
                    this.gameTime = gameTime;

                    // The game clock comes from Gamecode, not from XNA's GameTime, so pausing that
                    // clock also holds back respawns and cool-downs.
                    this.TotalSeconds = Gamecode.gametime.TotalSeconds;

                    Gamecode.Camera1.Update();

                    if (Gamecode.Camera2 != null)
                        Gamecode.Camera2.Update();

                    // Screen to world conversion: if camera 1's transform only translates by
                    // (-100, -50), the screen point (0, 0) maps to the world point (100, 50).
                    if (!UseGamePad)
                        this.MousePosition = Vector2.Transform(new Vector2(Mouse.GetState().X,
                            Mouse.GetState().Y), Matrix.Invert(Gamecode.Camera1.Transform));

                    Gamecode.ParticleUpdate();

                    Gamecode.Think();

                    // Sound effects paused by StopGame resume once the clock passes PauseTime,
                    // which is 2 s after the stop.
                    if (gameStarted && pausedsound && PauseTime < TotalSeconds)
                    {
                        ScreenManager.soundfxCategory.Resume();
                        pausedsound = false;
                    }

                    // An entity whose RespawnTime has passed goes back through AddEntity, which
                    // builds a new body and queues it in EntitiesToAdd for the merge below.
                    for (int i = 0; i < EntitiesToRespawn.Count; i++)
                    {
                        if (EntitiesToRespawn[i].RespawnTime < TotalSeconds)
                        {
                            AddEntity(EntitiesToRespawn[i]);
                            EntitiesToRespawn.Remove(EntitiesToRespawn[i]);
                        }
                    }

                    // An entity flagged for both background and far background goes only into the
                    // background list; all queued entities go into Entities.
                    foreach (Entity Ent in this.EntitiesToAdd)
                    {
                        this.Entities.Add(Ent);
                        if (Ent.InBackground)
                        {
                            this.EntitiesBackground.Add(Ent);
                        }
                        else if (Ent.InFarBackground)
                        {
                            this.EntitiesFarBackground.Add(Ent);
                        }
                    }
                    this.EntitiesToAdd.Clear();

                    // Each removed entity is disposed and taken out of every list that holds it;
                    // one not found in a list is simply skipped.
                    foreach (Entity Ent in this.EntitiesToRemove)
                    {
                        Ent.Dispose();
                        this.Entities.Remove(Ent);
                        if (Enemies.Contains(Ent))
                        {
                            Enemies.Remove(Ent);
                        }
                        if (EntitiesBackground.Contains(Ent))
                        {
                            EntitiesBackground.Remove(Ent);
                        }
                        if (EntitiesFarBackground.Contains(Ent))
                        {
                            EntitiesFarBackground.Remove(Ent);
                        }
                    }
                    this.EntitiesToRemove.Clear();


                    // Removed brushes are disposed and taken out of Brushes; the moving, thinking
                    // and texture-managed brush lists are left unchanged here.
                    foreach (Brush Bru in this.BrushesToRemove)
                    {
                        Bru.Dispose();
                        this.Brushes.Remove(Bru);
                    }
                    this.BrushesToRemove.Clear();

                    updatedOnce = true;
                }
				
				// Before Begin, the base screen's update (pause and transition handling) does not
				// run at all, even when the engine is active.
				if (allowPause)
				{
					base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
				}
			}
			
			/// <summary>
			/// Walls are 200 units thick and sit just outside the level. For a 2000x1000 level, the
			/// top wall is centred at (1000, -100) and covers y from -200 to 0, the bottom one at
			/// (1000, 1100), the left one at (-100, 500) and the right one at (2100, 500).
			/// </summary>
			private void SetupLevel()
			{

				BordersBody[0] = BodyFactory.Instance.CreateRectangleBody(Physics, Gamecode.levelwidth, 200.0f, 1.0f);

				BordersBody[0].Position = new Vector2(Gamecode.levelwidth / 2, -100.0f);

				BordersBody[0].IsStatic = true;
				
				BordersBody[1] = BodyFactory.Instance.CreateRectangleBody(Physics, Gamecode.levelwidth, 200.0f, 1.0f);

				BordersBody[1].Position = new Vector2(Gamecode.levelwidth / 2, Gamecode.levelheight + 100.0f);

				BordersBody[1].IsStatic = true;
				
				BordersBody[2] = BodyFactory.Instance.CreateRectangleBody(Physics, 200.0f, Gamecode.levelheight, 1.0f);

				BordersBody[2].Position = new Vector2(-100.0f, Gamecode.levelheight / 2);

				BordersBody[2].IsStatic = true;
				
				BordersBody[3] = BodyFactory.Instance.CreateRectangleBody(Physics, 200.0f, Gamecode.levelheight, 1.0f);

				BordersBody[3].Position = new Vector2(Gamecode.levelwidth + 100.0f, Gamecode.levelheight / 2);

				BordersBody[3].IsStatic = true;

				// Each geometry matches its body's size. onBorderCollide returns true, so contacts
				// with the walls are resolved normally.
				BordersGeom[0] = GeomFactory.Instance.CreateRectangleGeom(Physics, BordersBody[0],Gamecode.levelwidth,200.0f);
				
				BordersGeom[0].OnCollision += new CollisionEventHandler(onBorderCollide);
				

				BordersGeom[1] = GeomFactory.Instance.CreateRectangleGeom(Physics, BordersBody[1],Gamecode.levelwidth,200.0f);
				
				BordersGeom[1].OnCollision += new CollisionEventHandler(onBorderCollide);
				
				BordersGeom[2] = GeomFactory.Instance.CreateRectangleGeom(Physics, BordersBody[2],200.0f,Gamecode.levelheight);
				
				BordersGeom[2].OnCollision += new CollisionEventHandler(onBorderCollide);
				
				BordersGeom[3] = GeomFactory.Instance.CreateRectangleGeom(Physics, BordersBody[3],200.0f,Gamecode.levelheight);
				
				BordersGeom[3].OnCollision += new CollisionEventHandler(onBorderCollide);
				
				// Brush bodies, joints, springs and collision handlers are created only here,
				// after the walls.
				foreach (Brush Bru in Brushes)
				{
					AddBrush(Bru);
				}
			}

            /// <summary>
            /// Runs on the streaming thread. WaitOne returns true once the exit event is signalled,
            /// so the loop wakes every 100 ms until Dispose sets it. On exit, this thread unloads
            /// every remaining brush texture and the whole LevelContent, so Dispose does not unload
            /// LevelContent itself while the thread exists.
            /// </summary>
            public void TextureMemoryManage()
			{
				while(TextureMemoryManageThreadExit.WaitOne(100,false) == false)
				{
					// CurrentCamera is set by the first Draw; until then the thread only waits.
					if(CurrentCamera != null)
					{
						foreach(Brush Bru in BrushesTextureManage)
						{
							if(Bru.OffScreen == false)
							{
								// A brush more than TextureUnload (4000) from the camera is
								// unloaded; it is reloaded only once it is closer than
								// TextureLoad (3000), so brushes between 3000 and 4000 keep
								// whatever state they last had instead of flickering.
								if(Vector2.Distance(Bru.Body.Position,CurrentCamera.Position) > TextureUnload)
								{
									// OffScreen is set under the same lock as the unload, so the
									// next DrawScene skips the brush before it can touch the freed
									// texture.
									lock (TextureManageLock)
									{
										Bru.OffScreen = true;
										LevelContent.Unload(Bru.Texture);
									}
								}
							}
							else if(Bru.OffScreen == true)
							{
								if(Vector2.Distance(Bru.Body.Position,CurrentCamera.Position) < TextureLoad)
								{
									// The texture is assigned before OffScreen is cleared, so the
									// draw code does not pick up the brush until it has a texture
									// again.
									Bru.Texture = LevelContent.LoadContentExclusive<Texture2D>(@"Brushes\" + Bru.TextureName);
									Bru.OffScreen = false;
									

								}
							}
						}
					}
				}
				
				// Final cleanup on exit: brushes whose texture is still set are unloaded one by
				// one, then LevelContent is emptied.
				foreach(Brush Bru in BrushesTextureManage)
				{
					if(Bru.Texture != null)
					{
						LevelContent.Unload(Bru.Texture);
					}

				}
                LevelContent.Unload();
				
			}
			

			/// <summary>
			/// Queues the entity for the next Update merge and builds its physics. It starts from a
			/// rectangle body sized width x height with the entity's mass, which the texture-traced
			/// branch replaces. Collision handlers, geometry and idling are set only for entities
			/// that take part in collisions, while gravity, position, inertia, static state and
			/// rotation are applied to all of them.
			/// </summary>
			public void AddEntity(Entity Ent)
			{
				LoadingPercent += 100.0f/bodiesToLoad;

				LoadingStatus = (int)LoadingPercent + "%";

				this.EntitiesToAdd.Add(Ent);
				
				Ent.Body = BodyFactory.Instance.CreateRectangleBody(Physics, Ent.width, Ent.height, Ent.mass);

				if (Ent.IgnoreCollisions == false)
				{
                    
					// Traces the outline of the main texture's opaque pixels (alpha tolerance 20,
					// hull tolerance 6, no holes or multiple parts) and uses only the first
					// polygon found. The entity's width and height are then reset to the texture's
					// size.
					if(Ent.texturegeom == true)
					{
						uint[] data = new uint[Ent.MainTexture.Width * Ent.MainTexture.Height];
		
						Ent.MainTexture.GetData<uint>(data);
		
						PolygonCreationAssistance polyassistance = new PolygonCreationAssistance(data, Ent.MainTexture.Width, Ent.MainTexture.Height);
		
						polyassistance.HullTolerance = 6;
				
						polyassistance.HoleDetection = false;
				
						polyassistance.MultipartDetection = false;
						
						polyassistance.AlphaTolerance = 20;
						
						Vertices verts = Vertices.CreatePolygon(ref polyassistance)[0];
						
						Ent.width = Ent.MainTexture.Width;
						
						Ent.height = Ent.MainTexture.Height;
					
						Ent.Body = BodyFactory.Instance.CreatePolygonBody(Physics, verts, Ent.mass);
				
						Ent.Geom = GeomFactory.Instance.CreatePolygonGeom(Physics, Ent.Body, verts, 0);
						
					}else if(Ent.RectangleGeom == true)
					{
						Ent.Geom = GeomFactory.Instance.CreateRectangleGeom(Physics, Ent.Body, Ent.width, Ent.height);
					}
                    else
                    {
						// Entities without texture or rectangle geometry get an ellipse with radii
						// of half the width and height, approximated with 10 edges.
						Ent.Geom = GeomFactory.Instance.CreateEllipseGeom(Physics, Ent.Body, Ent.width / 2.0f, Ent.height / 2.0f, 10);

                    }
	
					// The entity's own handlers receive collision and separation events; every
					// entity geometry gets friction 0.6.
					Ent.Geom.OnCollision += Ent.OnCollide;
					Ent.Geom.OnSeparation += Ent.OnSeperate;
					Ent.Geom.RestitutionCoefficient = Ent.RestitutionCoefficient;
					Ent.Geom.FrictionCoefficient = 0.6f;

                    #region Lights

					// Light entities keep a geometry but take no part in collisions.
					if (Ent.Classname == "Light")
					{
						Ent.Geom.CollisionEnabled = false;
					}
                    #endregion
					

					// Category 30 is also given to water brush geometry outside the editor.
					if(Ent.IgnoreWorldCollisions == true)
					{
						Ent.Geom.CollisionCategories = CollisionCategory.Cat30;
					}
					// Entities fall idle when their speed drops below 1 unless stopInActivating is
					// set; onWaterCollide lowers this threshold to 0 for bodies touching water.
					if(Ent.stopInActivating == false)
					{
						Ent.Body.IsAutoIdle= true;
					}
					Ent.Body.MinimumVelocity = 1.0f;
				}

				// Personal gravity has magnitude 1200, turned by the entity's start rotation. A
				// rotation of 0 gives (0, 1200), straight down, and a rotation of π/2 gives
				// (-1200, 0).
				if (Ent.PersonalGravity == true)
				{
                    Ent.Body.gravity = new Vector2(1200.0f * (float)Math.Sin((double)-Ent.startRotation), 1200.0f * (float)Math.Cos((double)-Ent.startRotation));
				}
				else
				{
					Ent.Body.gravity = Gamecode.WorldGravity;
				}
				
				// OldMomentOfInertia keeps the body's natural value before the overrides below
				// change it.
				Ent.Body.Position = Ent.StartPosition;
				Ent.OldMomentOfInertia = Ent.Body.MomentOfInertia;
				
				// An infinite moment of inertia stops all rotation. Otherwise a positive MOI_Ratio
				// scales the natural value, so 0.5 halves it.
				if (Ent.allowrotation == false)
				{
					Ent.Body.MomentOfInertia = float.PositiveInfinity;
				}
				else if (Ent.MOI_Ratio > 0)
				{
					Ent.Body.MomentOfInertia = Ent.Body.MomentOfInertia * Ent.MOI_Ratio;
				}
               
				Ent.Body.IgnoreGravity = Ent.IgnoreGravity;
				
				Ent.Body.IsStatic = Ent.IsStatic;
				
				Ent.Body.Rotation = Ent.startRotation;
				
				// Collision handlers use a non-null Body.Tag to recognise entities; brush bodies
				// leave it unset and tag their geometry instead.
				Ent.Body.Tag = Ent;
				
			}
			
			/// <summary>
			/// Builds the brush's body, and its geometry when it is solid, then adds the brush to
			/// the moving, thinking and texture-managed lists as its flags require. Solid brushes
			/// also get collision categories, a joint or spring, and hurt, push or water handlers.
			/// Each call advances the loading percentage the same way as AddEntity.
			/// </summary>
			public void AddBrush(Brush Bru)
			{
                    brushesadded += 1;

					LoadingPercent += 100.0f/bodiesToLoad;
	
					LoadingStatus = (int)LoadingPercent + "%";
					
					// Outside the editor, texture-traced brushes use the same outline settings as
					// entities; in the editor every brush gets a plain rectangle, which keeps its
					// stored width and height.
					if (Bru.texturegeom == true && gametype != GameType.EDITOR)
					{
						uint[] data = new uint[Bru.Texture.Width * Bru.Texture.Height];
		
						Bru.Texture.GetData<uint>(data);
		
						PolygonCreationAssistance polyassistance = new PolygonCreationAssistance(data, Bru.Texture.Width, Bru.Texture.Height);
		
						polyassistance.HullTolerance = 6;
				
						polyassistance.HoleDetection = false;
				
						polyassistance.MultipartDetection = false;
						
						polyassistance.AlphaTolerance = 20;
						
						Vertices verts = Vertices.CreatePolygon(ref polyassistance)[0];
						
						Bru.width = Bru.Texture.Width;
						
						Bru.height = Bru.Texture.Height;
					
						Bru.Body = BodyFactory.Instance.CreatePolygonBody(Physics, verts, (float)Bru.mass);
						
						Bru.Body.width = Bru.width;
						Bru.Body.height = Bru.height;
						

						// Only solid brushes (solid == 1) get a geometry; other brushes have a
						// body but nothing to collide with.
						if (Bru.solid == 1.0f)
						{
							Bru.Geom = GeomFactory.Instance.CreatePolygonGeom(Physics, Bru.Body, verts, 0);
						}
						
					}
					else
					{
						float h = (float)Bru.height;
						
						float w = (float)Bru.width;
						Bru.Body = BodyFactory.Instance.CreateRectangleBody(Physics, w, h, (float)Bru.mass);

						if (Bru.solid == 1.0f)
						{
							Bru.Geom = GeomFactory.Instance.CreateRectangleGeom(Physics, Bru.Body,w,h);
						}
						
						
					}

					// Brushes stay static unless movable equals 1 and the mode is not the editor.
					if (Bru.movable != 1.0f || gametype == GameType.EDITOR)
					{
						Bru.Body.IsStatic = true;
					}
					else
					{
						MovingBrushes.Add(Bru);
						Bru.Geom.OnCollision += onRockCollide;
					}
					
						
					// x and y give the brush's top-left corner, while the body is centred: a brush
					// at (100, 40) sized 64x32 gets the body position (132, 56).
					Bru.Body.Position = new Vector2(Bru.x + Bru.width / 2, Bru.y + Bru.height / 2);
					
					Bru.Body.Rotation = Bru.rotation;
					
					Bru.Body.gravity = Gamecode.WorldGravity;
					
					if (Bru.norotate == true)
					{
						Bru.Body.MomentOfInertia = float.PositiveInfinity;
						
					}
					
					// A move target, tiling, a world spring or a joint position puts the brush in
					// ThinkingBrushes.
					if (Bru.MoveTo != Vector2.Zero || Bru.tiled == true || Bru.attachedtoworld > 0 || Bru.JointPosition != Vector2.Zero)
					{
						ThinkingBrushes.Add(Bru);
					}
					
					if (Bru.MemoryManage)
					{
						BrushesTextureManage.Add(Bru);
					}
					
					if (Bru.solid == 1.0f)
					{
						Bru.Geom.RestitutionCoefficient = Bru.RestitutionCoefficient;
						
						Bru.Geom.FrictionCoefficient = 0.6f;
						
						Bru.Body.IgnoreGravity = Bru.ignoregravity;
						
						Bru.Geom.Tag = Bru;
						
						// A collisiontype of "1" to "9" selects Cat1 to Cat9; any other value
						// keeps the geometry's default category.
						if (Bru.collisiontype == "1")
						{
							Bru.Geom.CollisionCategories = CollisionCategory.Cat1;
						}
						if (Bru.collisiontype == "2")
						{
							Bru.Geom.CollisionCategories = CollisionCategory.Cat2;
						}
						if (Bru.collisiontype == "3")
						{
							Bru.Geom.CollisionCategories = CollisionCategory.Cat3;
						}
						if (Bru.collisiontype == "4")
						{
							Bru.Geom.CollisionCategories = CollisionCategory.Cat4;
						}
						if (Bru.collisiontype == "5")
						{
							Bru.Geom.CollisionCategories = CollisionCategory.Cat5;
						}
						if (Bru.collisiontype == "6")
						{
							Bru.Geom.CollisionCategories = CollisionCategory.Cat6;
						}
						if (Bru.collisiontype == "7")
						{
							Bru.Geom.CollisionCategories = CollisionCategory.Cat7;
						}
						if (Bru.collisiontype == "8")
						{
							Bru.Geom.CollisionCategories = CollisionCategory.Cat8;
						}
						if (Bru.collisiontype == "9")
						{
							Bru.Geom.CollisionCategories = CollisionCategory.Cat9;
						}
						
						// A joint position pins the brush to the world at that point so it can
						// only rotate. When the brush also has a type, the joint starts disabled
						// and the body is held static.
						if (Bru.JointPosition != Vector2.Zero && gametype != GameType.EDITOR)
						{
							Bru.Joint = JointFactory.Instance.CreateFixedRevoluteJoint(Physics, Bru.Body , Bru.JointPosition);
						    if(Bru.type != null)
						    {
								Bru.Joint.Enabled = false;
								Bru.Body.IsStatic = true;
						    }
						}
						
						else if (Bru.attachedtoworld > 0 && gametype != GameType.EDITOR)
						{
							Bru.Spring = SpringFactory.Instance.CreateFixedLinearSpring(Physics, Bru.Body, Vector2.Zero,new Vector2(Bru.x + Bru.width / 2, Bru.y + Bru.height / 2),Bru.attachedtoworld,Bru.attachedtoworld * 0.7f);
							Bru.Spring.RestLength = 0;
							Bru.Body.LinearDragCoefficient = 100.0f;
							Bru.foreground = true;
						}else
						{
						    Bru.Body.IsAutoIdle = true;
						    Bru.Body.MinimumVelocity = 1.0f;							
						}

						// Hurting brushes move to Cat31, replacing any category chosen from
						// collisiontype; push only applies to brushes that do not hurt.
						if(Bru.hurt != 0)
						{
							Bru.Geom.OnCollision += onHurtCollide;
							Bru.Geom.CollisionCategories = CollisionCategory.Cat31;
						}else if (Bru.push != 0)
						{
							Bru.Geom.OnCollision += onPushCollide;
						}

						// A water brush builds a new water model over its rectangle. Outside the
						// editor its geometry goes to Cat30, shared with entities that ignore
						// world collisions.
						if (Bru.water == true)
						{
							water = new WaterModel();
							water.Initialize(Physics,new Vector2(Bru.x, Bru.y), Bru.width, Bru.height);
							Bru.Geom.OnCollision += onWaterCollide;
							if (gametype != GameType.EDITOR)
							{
								Bru.Geom.CollisionCategories = CollisionCategory.Cat30;
							}
						
						}
							
					}
						
			}
			
			/// <summary>
			/// Every key and button check compares the last and current states, so holding a key
			/// toggles once on the press. The developer keys are handled first, and the input is
			/// then passed on to Gamecode.
			/// </summary>
			public override void HandleInput(InputState input)
			{
                if (Config.DeveloperMode)
                {
                    if (input.LastKeyboardState.IsKeyDown(Keys.F1) == false && input.CurrentKeyboardState.IsKeyDown(Keys.F1) == true)
                    {
                        // F1 flips DebugMode only when the physics is single-threaded, but it
                        // still copies DebugMode into the simulator's diagnostics; the gamepad X
                        // button flips DebugMode in either mode.
                        if (!isMultiThreaded)
                        {
                            DebugMode = !DebugMode;
                        }
                        Physics.EnableDiagnostics = DebugMode;
                    }
                    if (input.LastGamePadState.IsButtonDown(Buttons.X) == false && input.CurrentGamePadState.IsButtonDown(Buttons.X) == true)
                    {
                        DebugMode = !DebugMode;
                        Physics.EnableDiagnostics = DebugMode;
                    }
                    if (input.LastKeyboardState.IsKeyDown(Keys.F2) == false && input.CurrentKeyboardState.IsKeyDown(Keys.F2) == true)
                    {
                        // Turning multithreading on also turns off debug drawing, and the physics
                        // strategy is rebuilt for the new mode.
                        isMultiThreaded = !isMultiThreaded;
                        if (isMultiThreaded == true)
                        {
                            ScreenManager.Game.Window.Title = "Capsized - MultiThreaded";
                            DebugMode = false;
                            Physics.EnableDiagnostics = DebugMode;
                        }
                        else
                        {
                            ScreenManager.Game.Window.Title = "Capsized";
                        }
                        physicsUpdateStrategy = CreatePhysicsUpdateStrategy(isMultiThreaded);
                    }
					// F4 sets the soundtrack flag when the music is stopped, and clears it and
					// stops the music otherwise; nothing here starts playback.
					if (input.LastKeyboardState.IsKeyDown(Keys.F4) == false && input.CurrentKeyboardState.IsKeyDown(Keys.F4) == true)
                    {
						if (MediaPlayer.State == MediaState.Stopped)
						{
							Config.Soundtrack = true;
							

						}
						else
						{
							Config.Soundtrack = false;
							MediaPlayer.Stop();
						}
                    }
                }
				
				
				Gamecode.HandleInput(input);
			}
		
			/// <summary>
			/// Stops the vibration on the first two gamepads and pauses sound effects. Update
			/// resumes them 2 s later, once gameStarted is set.
			/// </summary>
			public void StopGame()
			{
				pausedsound = true;
				PauseTime = TotalSeconds + 2.0f;
				GamePad.SetVibration(PlayerIndex.One, 0, 0);
				GamePad.SetVibration(PlayerIndex.Two, 0, 0);
                ScreenManager.soundfxCategory.Pause();
                
			}
			
			/// <summary>
			/// Brushes that are off screen or have no texture are skipped, and the position is
			/// truncated to whole pixels. Tiled brushes cut a brush-sized source rectangle at
			/// Offset from a texture sampled with wrapping, so it repeats, and are drawn in white.
			/// Other brushes stretch the whole texture over the brush rectangle, tinted with the
			/// brush colour and rotated about the texture's centre.
			/// </summary>
			public void DrawBrush(Brush Bru)
			{
				if(!Bru.OffScreen)
				{					
					if(Bru.Texture != null)
					{
						brushcolor = new Color(Bru.color);

						
						Vector2 drawpos = new Vector2((float)(int)Bru.Body.DrawPosition.X,(float)(int)Bru.Body.DrawPosition.Y);
						
						Rectangle BrushRect = new Rectangle((int)drawpos.X,(int)drawpos.Y, (int)Bru.width, (int)Bru.height);
						
						Rectangle offsetRect = new Rectangle((int)(Bru.Offset.X),(int)(Bru.Offset.Y),(int)Bru.width,(int)Bru.height);
						
						if	(Bru.tiled==true)
					    {
					        ScreenManager.SpriteBatch.Draw(Bru.Texture,drawpos, offsetRect, Color.White,Bru.Body.DrawRotation,new Vector2(Bru.width/2,Bru.height/2) ,1.0f,SpriteEffects.None, 0f);
					    }
						else
						{
					        ScreenManager.SpriteBatch.Draw(Bru.Texture,BrushRect,null,brushcolor,Bru.Body.DrawRotation,new Vector2(Bru.Texture.Width / 2,Bru.Texture.Height / 2),SpriteEffects.None, 0f);
						}
					}
				}
			}
			
			/// <summary>
			/// Parallax brushes are placed from their stored x and y plus a share of the camera
			/// position, ignoring the body's position. With staticview_x 0.5, a camera x of 1000
			/// and an x of 200, a background brush lands at 700 and a foreground brush at -300.
			/// Unlike DrawBrush, this does not check for a missing texture.
			/// </summary>
			public void DrawStaticBrush(Brush Bru)
			{
				if (!Bru.OffScreen)
				{
					brushcolor = new Color(Bru.color);
					
					float posx;
					
					float posy;
					
					
					if (Bru.foreground)
					{
						posx = Bru.x - Bru.staticview_x * CurrentCamera.Position.X;
						
						posy = Bru.y - Bru.staticview_y * CurrentCamera.Position.Y;
					}
					else
					{
						posx = Bru.staticview_x * CurrentCamera.Position.X + Bru.x;
						
						posy = Bru.staticview_y * CurrentCamera.Position.Y + Bru.y;
					}
					Vector2 drawpos = new Vector2(posx,posy);
						
					Rectangle BrushRect = new Rectangle((int)drawpos.X,(int)drawpos.Y, (int)Bru.width, (int)Bru.height);
						
					Rectangle offsetRect = new Rectangle((int)(Bru.Offset.X),(int)(Bru.Offset.Y),(int)Bru.width,(int)Bru.height);

					
					if	(Bru.tiled==true)
					{
						ScreenManager.SpriteBatch.Draw(Bru.Texture,drawpos, offsetRect, Color.White,Bru.Body.DrawRotation,new Vector2(Bru.width/2,Bru.height/2) ,1.0f,SpriteEffects.None, 0f);
					}
					else
					{
						ScreenManager.SpriteBatch.Draw(Bru.Texture,BrushRect,null,brushcolor,Bru.Body.DrawRotation,new Vector2(Bru.Texture.Width / 2,Bru.Texture.Height / 2),SpriteEffects.None, 0f);
					}
					
					
				}
			}
			
			/// <summary>
			/// Draws into levelTarget from back to front: parallax brushes and far-background
			/// entities without camera scaling, then world brushes, background entities, moving
			/// brushes and ordinary entities, then back particles, foreground brushes and entities,
			/// foreground parallax brushes, and finally fore particles.
			/// </summary>
			public void DrawLevelPass()
            {
                ScreenManager.GraphicsDevice.SetRenderTarget(0, levelTarget);

                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, DrawTransformNoScale);

                //force texture to not be clamped (we want it to repeat)
                ScreenManager.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
                ScreenManager.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

                //Draw the staticbrushes
                foreach (Brush Bru in Brushes)
                {
                    // Any non-zero parallax factor on either axis puts a brush in this first pass,
                    // including foreground brushes.
                    if (Bru.staticview_y != 0.0f || Bru.staticview_x != 0.0f)
                    {
                        DrawStaticBrush(Bru);
                    }
                }

                //Draw the staticentities
                foreach (Entity Ent in EntitiesFarBackground)
                {
                    if (!Ent.nodraw && !Ent.Offscreen)
                    {
                        if (!Ent.onlyDebug || (Ent.onlyDebug && DebugMode))
                        {
                            Ent.Draw(ScreenManager.SpriteBatch);
                        }
                    }
                }

                ScreenManager.SpriteBatch.End();

                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, DrawTransform);

                //Draw the background tiles
                foreach (Brush Bru in Brushes)
                {
                    if (Bru.Texture != null)
                    {
                        // In the editor, foreground brushes are drawn with the background ones
                        // here, since the foreground passes below skip the editor.
                        if (!Bru.foreground || gametype == GameType.EDITOR)
                        {
                            if (!Bru.light)
                            {
                                if (Bru.staticview_y == 0.0f && Bru.staticview_x == 0.0f)
                                {
                                    DrawBrush(Bru);
                                }
                            }
                        }
                    }
                }

                //force texture to not be clamped (we want it to repeat)
                ScreenManager.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
                ScreenManager.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

                //Draw the backgroundentities
                foreach (Entity Ent in EntitiesBackground)
                {
                    if (!Ent.nodraw && !Ent.Offscreen)
                    {
                        if (!Ent.onlyDebug || (Ent.onlyDebug && DebugMode))
                        {
                            Ent.Draw(ScreenManager.SpriteBatch);
                        }
                    }
                }

                //Draw the brushes that move
                foreach (Brush Bru in MovingBrushes)
                {
                    if (Bru.Texture != null)
                    {
                        DrawBrush(Bru);
                    }
                }

                //Draw Entities
                foreach (Entity Ent in Entities)
                {
                    // This pass leaves out background, far-background, hidden, off-screen and
                    // additive entities.
                    if (!Ent.nodraw && !Ent.InBackground && !Ent.InFarBackground && !Ent.Offscreen && !Ent.additive)
                    {
                        if (!Ent.onlyDebug || (Ent.onlyDebug && DebugMode))
                        {
                            Ent.Draw(ScreenManager.SpriteBatch);
                        }
                    }
                }
                ScreenManager.SpriteBatch.End();

                //Draw backparticles
                foreach (ParticleEffect Pe in this.Gamecode.ParticleEffectsBack)
                {
                    ParticleRenderer.RenderEffect(Pe, ref DrawTransform);
                }

                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, DrawTransform);

                //Draw the foreground tiles
                foreach (Brush Bru in Brushes)
                {
                    if (Bru.foreground && !Bru.light && gametype != GameType.EDITOR)
                    {
                        DrawBrush(Bru);
                    }
                }

                //Draw the foreground entities
                foreach (Entity Ent in Entities)
                {
                    if (!Ent.nodraw && Ent.InForeground && !Ent.Offscreen)
                    {
                        if (!Ent.onlyDebug || (Ent.onlyDebug && DebugMode))
                        {
                            Ent.Draw(ScreenManager.SpriteBatch);
                        }
                    }
                }

                ScreenManager.SpriteBatch.End();

                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, DrawTransformNoScale);
                //force texture to not be clamped (we want it to repeat)
                ScreenManager.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
                ScreenManager.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
                //Draw the staticbrushes
                foreach (Brush Bru in Brushes)
                {
                    if (Bru.foreground && !Bru.light && gametype != GameType.EDITOR)
                    {
                        // The foreground parallax pass takes only brushes with both factors
                        // non-zero.
                        if (Bru.staticview_y != 0.0f && Bru.staticview_x != 0.0f)
                        {
                            DrawStaticBrush(Bru);
                        }
                    }
                }

                ScreenManager.SpriteBatch.End();

                //Draw the foreparticles
                foreach (ParticleEffect Pe in this.Gamecode.ParticleEffectsFore)
                {
                    ParticleRenderer.RenderEffect(Pe, ref DrawTransform);
                }

                // Switching back to the back buffer lets levelTarget's texture be read in
                // DrawScene.
                ScreenManager.GraphicsDevice.SetRenderTarget(0, null);

            }
			
			/// <summary>
			/// Clears the light map to the ambient colour, with each component of the ambient
			/// vector cast to a byte, so (40, 40, 60) gives a dark blue base. Light brushes and
			/// light entities are then drawn with source weighted by destination alpha and
			/// destination weight one, and ClearAlphaToOne resets the target's alpha afterwards.
			/// </summary>
			private void DrawLightmap()
            {
                ScreenManager.GraphicsDevice.SetRenderTarget(0, lightTarget);

                ScreenManager.GraphicsDevice.Clear(new Color((byte)Gamecode.ambientlight.X, (byte)Gamecode.ambientlight.Y, (byte)Gamecode.ambientlight.Z));
                ScreenManager.GraphicsDevice.RenderState.ColorWriteChannels = Microsoft.Xna.Framework.Graphics.ColorWriteChannels.All;

                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState, DrawTransform);

                ScreenManager.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                ScreenManager.GraphicsDevice.RenderState.SourceBlend = Blend.DestinationAlpha;
                ScreenManager.GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;
                ScreenManager.GraphicsDevice.RenderState.SeparateAlphaBlendEnabled = true;

                foreach (Brush Bru in Brushes)
                {
                    if (Bru.light)
                    {
                        DrawBrush(Bru);
                    }
                }
                foreach (Entity Ent in Entities)
                {
                    if (Ent.Classname == "Light")
                    {
                        Ent.Draw(ScreenManager.SpriteBatch);
                    }
                }
                ScreenManager.SpriteBatch.End();
                ClearAlphaToOne();
                ScreenManager.GraphicsDevice.SetRenderTarget(0, null);
            }

            /// <summary>
            /// Clearing to black means the additive composite in DrawScene adds nothing where no
            /// additive entity was drawn.
            /// </summary>
            public void DrawAdditive(int Player)
            {
                ScreenManager.GraphicsDevice.SetRenderTarget(0, additiveTarget);

                ScreenManager.GraphicsDevice.Clear(Color.Black);

                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.SaveState, DrawTransform);

                foreach (Entity Ent in Entities)
                {
                    if (!Ent.nodraw)
                    {
                        if (Ent.additive)
                        {
                            if (!Ent.onlyDebug || (Ent.onlyDebug && DebugMode))
                            {
                                Ent.Draw(ScreenManager.SpriteBatch);
                            }
                        }
                    }
                }


                ScreenManager.SpriteBatch.End();

                ScreenManager.GraphicsDevice.SetRenderTarget(0, null);
            }

            /// <summary>
            /// Draws onto whatever target is bound, which in DrawScene is finalScene after the
            /// light multiply, so these entities and the full-bright particles are not darkened by
            /// the light map.
            /// </summary>
            public void DrawFullBright()
            {
                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState, DrawTransform);

                foreach (Entity Ent in Entities)
                {
                    if (!Ent.nodraw)
                    {
                        if (Ent.fullbright)
                        {
                            if (!Ent.onlyDebug || (Ent.onlyDebug && DebugMode))
                            {
                                Ent.Draw(ScreenManager.SpriteBatch);
                            }
                        }
                    }
                }
                ScreenManager.SpriteBatch.End();

                foreach (ParticleEffect Pe in this.Gamecode.ParticleEffectsFullbright)
                {
                    ParticleRenderer.RenderEffect(Pe, ref DrawTransform);
                }
            }

            /// <summary>
            /// Only the alpha channel is writable while the texture is stretched over the viewport
            /// without blending, so the light map's colours are kept; the write mask is reset to
            /// all channels afterwards.
            /// </summary>
            private void ClearAlphaToOne()
            {
                ScreenManager.GraphicsDevice.RenderState.ColorWriteChannels = Microsoft.Xna.Framework.Graphics.ColorWriteChannels.Alpha;

                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.SaveState, DrawTransform);
                ScreenManager.SpriteBatch.Draw(alphaClearTexture, new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height), Color.White);
                ScreenManager.SpriteBatch.End();

                ScreenManager.GraphicsDevice.RenderState.ColorWriteChannels = Microsoft.Xna.Framework.Graphics.ColorWriteChannels.All;
            }

            /// <summary>
            /// Builds one viewport: the light map, level and additive layers are drawn first, then
            /// finalScene is composed from the tinted level, the light multiply, the full-bright
            /// objects and the additive layer, and finally copied to the given screen target with
            /// the overlays and debug views drawn on top.
            /// </summary>
            public void DrawScene(RenderTarget2D Screen,int Player)
            {

                // The sprite batches use the brush textures up to their End, so the texture thread
                // unloads none until both passes are drawn.
                lock (TextureManageLock)
                {
                    //Draw the LightMap
                    DrawLightmap();

                    //Draw the level
                    DrawLevelPass();
                }

                //Draw the additive pass
                DrawAdditive(Player);


                ScreenManager.GraphicsDevice.SetRenderTarget(0, finalScene);

                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);

                // Player 2 uses camera 2's tint; every other player value uses camera 1's.
                Tinting.Parameters["TintColor"].SetValue(Gamecode.Camera1.Tint);
                if (Player == 2)
                {
                    Tinting.Parameters["TintColor"].SetValue(Gamecode.Camera2.Tint);
                }
                Tinting.Begin();
                foreach (EffectPass pass in Tinting.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    ScreenManager.SpriteBatch.Draw(levelTarget.GetTexture(), Vector2.Zero, Color.White);
                    pass.End();
                }
                ScreenManager.SpriteBatch.End();
                Tinting.End();


                //Add the light
                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                // Source times destination colour plus destination times source colour gives twice
                // their product, so a light value of 0.5 over a level value of 0.6 stays 0.6,
                // while full light doubles the level's brightness.
                ScreenManager.GraphicsDevice.RenderState.SourceBlend = Blend.DestinationColor;
                ScreenManager.GraphicsDevice.RenderState.DestinationBlend = Blend.SourceColor;
                ScreenManager.GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;
                ScreenManager.SpriteBatch.Draw(lightTarget.GetTexture(), Vector2.Zero, Color.White);
                
                
                ScreenManager.SpriteBatch.End();

                //Draw the fullbright objects
                DrawFullBright();

                //Draw the additive pass                
                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                ScreenManager.SpriteBatch.Draw(additiveTarget.GetTexture(), Vector2.Zero, Color.White);
                ScreenManager.SpriteBatch.End();

                
                // The overlays below are drawn straight onto the screen target, after the
                // lighting, so the light map does not affect them.
                ScreenManager.GraphicsDevice.SetRenderTarget(0, Screen);

                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
                ScreenManager.SpriteBatch.Draw(finalScene.GetTexture(), Vector2.Zero, Color.White);
                ScreenManager.SpriteBatch.End();

                // With several players on one screen, draw the overlay for each of them.
                if (ScreenCount == 1 && PlayerCount > 1)
                {
                    Gamecode.Draw(ScreenManager.SpriteBatch, 1);
                    Gamecode.DrawConsole(ScreenManager.SpriteBatch, 1);
                    Gamecode.DrawCursor(ScreenManager.SpriteBatch, 1);
                    Gamecode.Draw(ScreenManager.SpriteBatch, 2);
                    Gamecode.DrawConsole(ScreenManager.SpriteBatch, 2);
                    Gamecode.DrawCursor(ScreenManager.SpriteBatch, 2);
                }
                else
                {
                    Gamecode.Draw(ScreenManager.SpriteBatch, Player);
                    Gamecode.DrawConsole(ScreenManager.SpriteBatch, Player);
                    Gamecode.DrawCursor(ScreenManager.SpriteBatch, Player);
                }   
                // The physics debug view is drawn in world space with the camera transform, while
                // the performance panel is drawn in screen space.
                if(DebugMode)
                {
                    ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState, DrawTransform);
                    physicsSimulatorView.Draw(ScreenManager.SpriteBatch);
                    ScreenManager.SpriteBatch.End();

                    ScreenManager.SpriteBatch.Begin();
                    physicsSimulatorView.DrawPerformancePanel(ScreenManager.SpriteBatch, !isMultiThreaded);
                    ScreenManager.SpriteBatch.End();
                }

                ScreenManager.GraphicsDevice.SetRenderTarget(0, null);
                             
               
            }
				
			/// <summary>
			/// Each camera sets CurrentCamera and both transforms before its DrawScene, because
			/// every draw pass and the texture thread read them. The screens are then stacked: with
			/// a 720-pixel back buffer each target is 360 high, Screen1 is drawn at y -5 and
			/// Screen2 at y 365.
			/// </summary>
			public override void Draw(GameTime gameTime)
            {
                CurrentCamera = Gamecode.Camera1;
                DrawTransform = Gamecode.Camera1.Transform;
                DrawTransformNoScale = Gamecode.Camera1.TransformNoScale;
                DrawScene(Screen1,1);

                if (ScreenCount > 1)
                {
                    CurrentCamera = Gamecode.Camera2;
                    DrawTransform = Gamecode.Camera2.Transform;
                    DrawTransformNoScale = Gamecode.Camera2.TransformNoScale;
                    DrawScene(Screen2,2);                    
                }
                
                
                ScreenManager.GraphicsDevice.Clear(Color.TransparentBlack);
                ScreenManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
                ScreenManager.SpriteBatch.Draw(Screen1.GetTexture(), new Vector2(0f, -5f), Color.White);
				if (ScreenCount > 1)
				{
                	ScreenManager.SpriteBatch.Draw(Screen2.GetTexture(), new Vector2(0f, Screen1.Height + 5), Color.White);				
				}
                ScreenManager.SpriteBatch.End();
            }

            public void PlayCue(string name, AudioListener Listener, AudioEmitter emitter)
            {
                // Positional cues are played through Gamecode, not straight from the sound bank.
                Gamecode.PlayCue(name, Listener, emitter);
            }

            /// <summary>
            /// Returning true lets every contact with a wall be resolved.
            /// </summary>
            public bool onBorderCollide(Geom geom1, Geom geom2, ContactList contactList)
            {
                return true;
            }

            /// <summary>
            /// Handler on movable brushes. The other geometry counts only when its body has no Tag,
            /// meaning it is a brush or a wall, not an entity. Heavy hits need a speed above 200 or
            /// spin above 100 and a penetration deeper than 2, and play one of four impact sounds.
            /// Speeds above 120 play one of six scrape sounds. Each sound kind is throttled to once
            /// every 0.5 s.
            /// </summary>
            public bool onRockCollide(Geom geom1, Geom geom2, ContactList contactList)
            {

                foreach (Contact c in contactList)
                {
                    if (NextRockNoise < TotalSeconds && geom2.Body.Tag == null)
                    {
                        if (geom1.Body.LinearVelocity.Length() > 200.0f || geom1.Body.AngularVelocity > 100.0f)
                        {
                            if (c.Separation < -2.0f)
                            {
                                if (geom2.Tag != null)
                                {
                                    Brush b = (Brush)geom2.Tag;
                                    if (b.hurt > 0f)
                                    {
                                        // Returning false cancels this contact, so rocks pass
                                        // through hurting brushes instead of being blocked by
                                        // them.
                                        return false;
                                    }

                                }

                                temp_emitter.Position = new Vector3(geom2.Body.Position, 0.0f);
                                Random r = new Random();
                                double choice = r.NextDouble();
                                // A single draw picks the sound: below 0.25 gives cue 1 (25%),
                                // below 0.55 cue 2 (30%), below 0.75 cue 3 (20%) and the rest cue
                                // 4 (25%).
                                if (choice < 0.25)
                                {
                                    PlayCue("Rocks 1", listener, temp_emitter);
                                }
                                else if (choice < 0.55)
                                {
                                    PlayCue("Rocks 2", listener, temp_emitter);
                                }
                                else if (choice < 0.75)
                                {
                                    PlayCue("Rocks 3", listener, temp_emitter);
                                }
                                else if (choice < 1)
                                {
                                    PlayCue("Rocks 4", listener, temp_emitter);
                                }
                                NextRockNoise = TotalSeconds + 0.5;
                                Gamecode.ObjectHit.Trigger(contactList[0].Position);
                                break;
                            }
                        }
                    }
                    
                    if (NextSmallRockNoise < TotalSeconds && geom2.Body.Tag == null)
                    {
                        if (geom1.Body.LinearVelocity.Length() > 120.0f)
                        {
                            if(geom2.Tag != null)
                            {
                                Brush b = (Brush)geom2.Tag;
                                if(b.hurt > 0f)
                                {
                                    return false;
                                }

                            }
                            temp_emitter.Position = new Vector3(geom2.Body.Position, 0.0f);
                            Random r = new Random();
                            double choice = r.NextDouble();
                            // The scrape draw gives cues 1 to 4 20% each and cues 5 and 6 10%
                            // each.
                            if (choice < 0.2)
                            {
                                PlayCue("Rock Scrape 1", listener, temp_emitter);
                            }
                            else if (choice < 0.4)
                            {
                                PlayCue("Rock Scrape 2", listener, temp_emitter);
                            }
                            else if (choice < 0.6)
                            {
                                PlayCue("Rock Scrape 3", listener, temp_emitter);
                            }
                            else if (choice < 0.8)
                            {
                                PlayCue("Rock Scrape 4", listener, temp_emitter);
                            }
                            else if (choice < 0.9)
                            {
                                PlayCue("Rock Scrape 5", listener, temp_emitter);
                            }
                            else
                            {
                                PlayCue("Rock Scrape 6", listener, temp_emitter);
                            }
                            NextSmallRockNoise = TotalSeconds + 0.5;
                            break;
                        }
                    }
                }


                // Particles use their own 0.1 s cool-down: a contact deeper than 2 triggers the
                // large hit effect, and any other contact the small one, both at the first
                // contact's position.
                if (NextRockParticle < TotalSeconds)
                {

                    foreach (Contact c in contactList)
                    {

                        if (geom2.Body.Tag == null && geom1.Body.LinearVelocity.Length() > 120.0f)
                        {
                            if(c.Separation < -2.0f)
                            {
                                Gamecode.ObjectHit.Trigger(contactList[0].Position);

                                NextRockParticle = TotalSeconds + 0.100;
                                break;
                            }
                            else
                            {
                                Gamecode.ObjectHitSmall.Trigger(contactList[0].Position);

                                NextRockParticle = TotalSeconds + 0.100;
                                break;
                            }
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// Handler on hurting brushes. It returns false in every case, so the brush never
            /// blocks what touches it. Body.Tag is cast to Entity, so only entity bodies are
            /// expected to carry a Tag. A crystal dies at once; any other living entity takes 10
            /// pain at most every 0.2 s.
            /// </summary>
            public bool onHurtCollide(Geom geom1, Geom geom2, ContactList contactList)
            {
                if (geom2.Body.Tag != null)
                {
                    if (((Entity)geom2.Body.Tag).dead == false)
                    {
                        temp_emitter.Position = new Vector3(geom2.Body.Position, 0.0f);
                        Entity hurtEnt = (Entity)geom2.Body.Tag;
                        if (hurtEnt.NextHurtPain < TotalSeconds)
                        {
                            if (hurtEnt.Classname == "crystal")
                            {
                                hurtEnt.Die();
                                return false;
                            }
                            hurtEnt.Pain(hurtEnt.Body.Position, 10.0f);
                            if (hurtEnt.Classname.Contains("Player") || hurtEnt.Classname.Contains("Tribal") || hurtEnt.Classname.Contains("Guard"))
                            {
                                // The slime death sound plays only when the pain left a player,
                                // tribal or guard at zero health or below, and at most once per
                                // second.
                                if (NextSlimeNoise < TotalSeconds && hurtEnt.health <= 0)
                                {
                                    Sound.PlayCue("Slime Death", listener, temp_emitter);

                                    NextSlimeNoise = TotalSeconds + 1.0;
                                }

                            }
                            hurtEnt.NextHurtPain = TotalSeconds + 0.200;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Handler on push brushes: a player touching it loses its velocity but keeps its
            /// position, then is pushed along the brush's rotation by -push * 15000. With rotation
            /// 0 and push 2 the force is (-30000, 0); with rotation π/2 it is (0, -30000).
            /// </summary>
            public bool onPushCollide(Geom geom1, Geom geom2, ContactList contactList)
            {
                if (geom2.Body.Tag != null)
                {
                    if (((Entity)geom2.Body.Tag).Classname == "Player")
                    {
                        Sound.PlayCue("jumppad");
                        Gamecode.Jumppad.Trigger(contactList[0].Position);
                        Vector2 oldpos = geom2.Body.Position;
                        geom2.Body.ResetDynamics();
                        geom2.Body.Position = oldpos;


                        Vector2 JumpForce = new Vector2(((float)Math.Cos((double)geom1.Body.Rotation) * (-((Brush)geom1.Tag).push * 15000.0f))
                            , ((float)Math.Sin((double)geom1.Body.Rotation) * (-((Brush)geom1.Tag).push * 15000.0f)));
                        geom2.Body.ApplyForce(JumpForce);
                    }
                }
                return true;
            }

            /// <summary>
            /// Handler on water brushes. Dropping the minimum velocity to 0 lifts the speed
            /// threshold AddEntity set for the touching body, and entities are marked as in water
            /// and not on the ground. Returning false lets bodies pass into the water; drag comes
            /// from the water model's controller.
            /// </summary>
            public bool onWaterCollide(Geom geom1, Geom geom2, ContactList contactList)
            {
                geom2.Body.MinimumVelocity = 0.0f;

                if (geom2.Body.Tag != null)
                {
                    ((Entity)geom2.Body.Tag).onground = false;
                    ((Entity)geom2.Body.Tag).inWater = true;
                }

                return false;
            }

            /// <summary>
            /// Releases everything through Dispose before the screen manager drops this screen.
            /// </summary>
            public override void ExitScreen()
            {
                Dispose();
                ScreenManager.RemoveScreen(this);
            }

			
			/// <summary>
			/// Stops the texture thread, which then empties LevelContent itself, or empties
			/// LevelContent directly when no thread was started. It then disposes every queued and
			/// live entity and brush, removes the cursor component and disposes the physics
			/// strategy.
			/// </summary>
			public void Dispose()
            {
                if (ScreenManager.LoadSaveConfig.GameCfg.TextureManage && TextureMemoryManageThread != null)
                {
                    TextureMemoryManageThreadExit.Set();
                    TextureMemoryManageThread.Join();
                    TextureMemoryManageThread = null;
                }
                else
                {
                    LevelContent.Unload();
                }
				

                foreach (Entity Ent in EntitiesToAdd)
                    Ent.Dispose();
                EntitiesToAdd.Clear();

                foreach (Entity Ent in EntitiesToRemove)
                    Ent.Dispose();
                EntitiesToRemove.Clear();

                foreach (Entity Ent in Entities)
                    Ent.Dispose();
                Entities.Clear();
				
				Enemies.Clear();

                EntitiesBackground.Clear();

                EntitiesFarBackground.Clear();

                foreach (Brush Bru in BrushesToRemove)
                    Bru.Dispose();
				BrushesToRemove.Clear();

				foreach (Brush Bru in Brushes)
                    Bru.Dispose();
				Brushes.Clear();

                if (cursor != null)
                {
                    ScreenManager.Game.Components.Remove(cursor);
                }

                physicsUpdateStrategy.Dispose();
                physicsUpdateStrategy = null;
				
			}
        #endregion
		}
}
