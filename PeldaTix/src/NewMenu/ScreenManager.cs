/*
 * Acts as the game's screen stack and shared resource holder: it loads fonts, menu textures and
 * audio banks, starts a background load of entity textures, and then updates and draws a list of
 * GameScreen objects every frame. The last element of the screen list is the front screen. Update
 * walks a copy of the list from front to back, so only the first active screen gets input, and
 * screens behind an active non-popup are told they are covered. Draw walks the list from back to
 * front. Screens join through AddScreen and leave through RemoveScreen, which load or unload their
 * content themselves once the manager is initialized. An optional observer gets PreUpdate and
 * PostUpdate calls around each frame's screen updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using PeldaTix.XNA;
using Microsoft.Xna.Framework.Media;
using System.IO;
using System.Xml.Serialization;
using PeldaTix.NewMenu;
using System.Threading;
using BloomPostprocess;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// As a DrawableGameComponent, its Initialize, LoadContent, Update and Draw run when the game
    /// drives its component list, and screens reach the shared fonts, textures and sounds through
    /// its public members.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// Stored from the constructor argument; nothing in this class reads it back.
        /// </summary>
        public GraphicsDeviceManager graphics;
        public Texture2D dalrara_logo;
        public Texture2D credits;
        public Texture2D music_logo;

        /// <summary>
        /// Null until LoadContent creates it.
        /// </summary>
        public VideoPlayer videoplayer;

        //the in-game menu images
        public Texture2D ingame_pip, ingame_selected, ingame_selectedsmall, ingame_selectedmedium, ingame_selectedshort,ingame_arcadebox,ingame_levelstats,ingame_gamestats;
        public Texture2D controller0, controller1, controller2, controller3, controller4, controllerkeyboard;

        public Vector2 StarsOffset, midOffset, backOffset;

        /// <summary>
        /// The name list and the texture list run in parallel: the texture at index i was loaded
        /// from the name at index i. The texture list can end up shorter than the name list if
        /// loading stopped on an error or after gameexiting was set.
        /// </summary>
        public List<string> EntityTextureNames;
        public List<Texture2D> EntityTextures;
        /// <summary>
        /// entitytextureloadThread runs LoadEntityTextures and is started near the end of
        /// LoadContent.
        /// </summary>
        public Thread brushtextureloadThread, entitytextureloadThread;

        /// <summary>
        /// Created in LoadContent once GraphicsDevice exists; it is shared through the SpriteBatch
        /// property and used by FadeBackBufferToBlack.
        /// </summary>
        SpriteBatch spriteBatch;
        SpriteFont font;

        //smaller font
        public SpriteFont fontsmall;

        //medium font
        public SpriteFont fontmedium;

        //larger font for current level display
        public SpriteFont fontlarge;

        //the big font for headlines
        public SpriteFont menufont_large;

        //normal font for menu
        public SpriteFont menufont;

        //large striked through font for controls
        public SpriteFont menufont_large_strike;

        /// <summary>
        /// Drawn only by FadeBackBufferToBlack, which stretches it over the whole viewport and
        /// tints it translucent black.
        /// </summary>
        Texture2D blankTexture;
        public Texture2D darkener;

        //static ui textures
        public Texture2D loading,loadingbar;

        //gamedifficulty texture
        public Texture2D gamedifficulty;

        public Texture2D introvideo;
        public Soundtrack Soundtrack;

        public Texture2D gametitle;

        //splash stuff
        public Texture2D transparentbackground;
        public Texture2D splash_back, splash_fore, splash_mid;

        //single player stuff
        public Texture2D SPbackground, SPstarbackground;
        public Texture2D playerselect,player;

        //texture2ds for intro
        public Texture2D intro1, intro2, intro3, intro4, intro5, intro6, intro7, intro8, intro9, intro10, intro11, intro12;
        /// <summary>
        /// LoadContent leaves this null, which means no intro slide is set.
        /// </summary>
        public Texture2D currentIntro;
        public Texture2D currentIntro_blank;
        public Texture2D box;
        /// <summary>
        /// Three 24 by 24 source rectangles side by side at x 0, 24 and 48, each selecting the next
        /// cell of a horizontal strip of 24 pixel frames.
        /// </summary>
        public Rectangle intro_slide1 = new Rectangle(0, 0, 24, 24), intro_slide2 = new Rectangle(24, 0, 24, 24), intro_slide3 = new Rectangle(48, 0, 24, 24);

        //this is the objective that popsup at the start of each level
        public string levelobjective;

        //this is the position of where the level objective is drawn
        public Vector2 levelobjective_spot;

        //texture2ds for outro
        public Texture2D levelComplete;
        public Texture2D outro1, outro2, outro3, outro4, outro5, outro6, outro7, outro8, outro9, outro10, outro11, outro12;
        /// <summary>
        /// LoadContent starts this at outro3.
        /// </summary>
        public Texture2D currentOutro;

        //texture2ds for level score ratings
        public Texture2D star, star_half,star_empty,star_empty_half,star_minus,star_minus_half,star_plus,star_plus_half;

        //current intro
        public Texture2D intro_loading;
        public Texture2D intro_start;
        public Texture2D intro_spinner;

        //last checkpoint
        public LevelData LastCheckpoint;

        //controller buttons
        public Texture2D button_a, button_b;

        /// <summary>
        /// Refreshed every Update from the mouse state while input.UsingMouse is true; otherwise it
        /// is reset to Vector2.Zero, so (0,0) also stands for no mouse in use.
        /// </summary>
        public Vector2 MousePosition;

        public Texture2D mousecursor;

        //for loading and saving files
        public Config LoadSaveConfig;
        
        //for music and sound
        public AudioEngine AudEngine;
        public SoundBank SoundBank;
        public AudioCategory soundfxCategory;
        /// <summary>
        /// Set to 1.0 in LoadContent; this class does not apply it to soundfxCategory itself.
        /// </summary>
        public float soundfxvolume;
        WaveBank WaveBank;

        //the awesome FPS. Shows you how much shit is chugging down.
        public FrameRateCounter frameRateCounter;

        public BloomComponent Bloom;

        /// <summary>
        /// Stays false until Initialize has run base.Initialize. AddScreen and RemoveScreen check
        /// it to decide whether they must load or unload a screen's content.
        /// </summary>
        bool isInitialized;

        /// <summary>
        /// LoadEntityTextures checks this before each texture load; once it is true, the remaining
        /// names are passed over without loading.
        /// </summary>
        public bool gameexiting;

        /// <summary>
        /// When true, Update prints the screen list through TraceScreens once per frame.
        /// </summary>
        bool traceEnabled;

        /// <summary>
        /// A helper for finding screen size in 2D.
        /// </summary>
        public Vector2 ScreenCenter
        {
            get
            {
                // The halves use integer division before conversion to float, so a 1280 by 720
                // viewport gives (640, 360) and a 1365 pixel wide one gives 682, not 682.5.
                Viewport vp = this.GraphicsDevice.Viewport;
                return new Vector2(vp.Width / 2, this.GraphicsDevice.Viewport.Height / 2);
            }
        }

        public int ScreenWidth
        {
            get
            {
                return this.GraphicsDevice.Viewport.Width;
            }
        }
        public int ScreenHeight
        {
            get
            {
                return this.GraphicsDevice.Viewport.Height;
            }
        }

        /// <summary>
        /// A shared SpriteBatch for writing and whatnot.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get
            {
                return this.spriteBatch;
            }
        }

        public SpriteFont Font
        {
            get
            {
                return font;
            }
        }

        /// <summary>
        /// Turns the debug trace of the screen list on or off.
        /// </summary>
        public bool TraceEnabled
        {
            get
            {
                return traceEnabled;
            }
            set
            {
                traceEnabled = value;
            }
        }

        /// <summary>
        /// List of screens
        /// </summary>
        public List<GameScreen> screens = new List<GameScreen>();

        /// <summary>
        /// So that I'm not constantly allocating this list inside an update function
        /// do this once and just clear it out every frame instead
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        /// <summary>
        /// One shared InputState; Update refreshes it once per frame before any screen sees it, and
        /// the constructor copies the gamepad setting into it.
        /// </summary>
        public InputState input = new InputState();

        /// <summary>
        /// The observer receiving this frame's PreUpdate and PostUpdate calls. nextObserver holds a
        /// pending replacement that Update swaps in at the start of the next frame, so one frame's
        /// pre and post calls never go to two different observers.
        /// </summary>
        ScreenManagerObserver observer;
        ScreenManagerObserver nextObserver;

        /// <summary>
        /// Null until LoadContent sets it to Game.Content; the background entity texture load
        /// depends on it being set first.
        /// </summary>
        public ContentManager ContentManager;

        /// <summary>
        /// Create the screenManager.
        /// </summary>
        /// <param name="game"></param>
        public ScreenManager(Game game,GraphicsDeviceManager graphics) : base(game)
        {
            // The constructor only prepares non-graphics state; textures, fonts and audio wait for
            // LoadContent, when the graphics device exists.
            this.graphics = graphics;
            
            Soundtrack = new Soundtrack(this);

            // MediaPlayer volume runs from 0 to 1, so song playback starts at 70 percent.
            MediaPlayer.Volume = 0.7f;

            LoadSaveConfig = new Config(this);
            // Configuration is loaded before SetupDevice runs and before GameCfg.GamePad is read
            // below; the input gamepad flag comes from whatever configuration is in place at that
            // point.
            LoadSaveConfig.LoadDefault();
            LoadSaveConfig.SetupDevice();

            input.UsingGamepads = LoadSaveConfig.GameCfg.GamePad;
        }

        /// <summary>
        /// Initialize ScreenManager
        /// </summary>
        public override void Initialize()
        {
            // Only screens already in the list at this point are initialized here; screens added
            // later get Initialize from AddScreen.
            foreach (GameScreen screen in screens)
            {
                screen.Initialize();
            }
            
            // The framework's DrawableGameComponent.Initialize calls LoadContent, so each listed
            // screen has its content loaded, through the loop at the end of LoadContent, before
            // isInitialized turns true.
            base.Initialize();
            isInitialized = true;
        }

        /// <summary>
        /// Runs on entitytextureloadThread. It rebuilds both lists, fills the names in a fixed
        /// order, then loads one texture per name in that order. On any exception, loading stops at
        /// the failing name and the exception text is written to a log file instead of being
        /// thrown.
        /// </summary>
        public void LoadEntityTextures()
        {
            EntityTextureNames = new List<string>();
            EntityTextures = new List<Texture2D>();

            // The order of these names is the order of EntityTextures, so index positions shift
            // for every entry after any name that is inserted or removed.
            EntityTextureNames.Add("Misc\\alienbrain_main");

            EntityTextureNames.Add("Gibs\\AlienBrain_gib1");

            EntityTextureNames.Add("Gibs\\AlienBrain_gib2");

            EntityTextureNames.Add("Gibs\\AlienBrain_gib3");


            EntityTextureNames.Add("Misc\\alienbrain_anim");

            EntityTextureNames.Add("Items\\Bullets");

            EntityTextureNames.Add("Items\\Explosives");

            EntityTextureNames.Add("Items\\Slugs");

            EntityTextureNames.Add("Items\\Hagar");

            EntityTextureNames.Add("Items\\Immolator");

            EntityTextureNames.Add("Characters\\Player\\Pulse");

            EntityTextureNames.Add("Projectiles\\pulsear");

            EntityTextureNames.Add("Characters\\Player\\Mortar");

            EntityTextureNames.Add("Projectiles\\mortar");

            EntityTextureNames.Add("Characters\\Player\\Railgun");

            EntityTextureNames.Add("Projectiles\\railgun");

            EntityTextureNames.Add("Characters\\Player\\Hagar");

            EntityTextureNames.Add("Projectiles\\Hagar");

            EntityTextureNames.Add("Characters\\Player\\Hook");

            EntityTextureNames.Add("Projectiles\\hook");

            EntityTextureNames.Add("Characters\\Player\\Immolator");
             
            EntityTextureNames.Add("Enemies\\bigfloater\\main");

            EntityTextureNames.Add("Gibs\\bigfloater_gib1");

            EntityTextureNames.Add("Gibs\\bigfloater_gib2");

            EntityTextureNames.Add("Gibs\\bigfloater_gib3");

            EntityTextureNames.Add("Enemies\\bigfloater\\main_anim");
             
            EntityTextureNames.Add("Enemies\\evilplant\\main");

            EntityTextureNames.Add("Enemies\\evilplant\\fire_idle");

            EntityTextureNames.Add("Enemies\\evilplant\\idle");

            EntityTextureNames.Add("Enemies\\evilplant\\fire");
             
            EntityTextureNames.Add("Enemies\\floater\\main");

            EntityTextureNames.Add("Gibs\\floater_gib1");

            EntityTextureNames.Add("Gibs\\floater_gib2");

            EntityTextureNames.Add("Gibs\\floater_gib3");

            EntityTextureNames.Add("Enemies\\floater\\main_anim");
             
            EntityTextureNames.Add("Misc\\gasbag1");

            EntityTextureNames.Add("Misc\\gasbag2");

            EntityTextureNames.Add("Misc\\gasbag3");
             
            EntityTextureNames.Add("Enemies\\hand\\hand_base");

            EntityTextureNames.Add("Enemies\\hand\\hand_fly");

            EntityTextureNames.Add("Items\\Health");
             
            EntityTextureNames.Add("Enemies\\hopper\\main");

            EntityTextureNames.Add("Enemies\\hopper\\inair");

            EntityTextureNames.Add("Enemies\\hopper\\jump");

            EntityTextureNames.Add("Gibs\\hopper_gib1");

            EntityTextureNames.Add("Gibs\\hopper_gib2");

            EntityTextureNames.Add("Gibs\\hopper_gib3");
             
            EntityTextureNames.Add("Enemies\\hunter\\idle");

            EntityTextureNames.Add("Enemies\\hunter\\run");

            EntityTextureNames.Add( "Enemies\\hunter\\inair");

            EntityTextureNames.Add("Gibs\\hunter_gib1");

            EntityTextureNames.Add("Gibs\\hunter_gib2");

            EntityTextureNames.Add("Gibs\\hunter_gib3");
             
            EntityTextureNames.Add("misc\\storypoint");

            EntityTextureNames.Add("Items\\unlimitedjetpack");

            EntityTextureNames.Add("Items\\jetpack");
             
            EntityTextureNames.Add("light");

            EntityTextureNames.Add("Misc\\particleemitter");

            EntityTextureNames.Add("Misc\\portal");
             
            EntityTextureNames.Add("Enemies\\priest\\main");

            EntityTextureNames.Add("Enemies\\priest\\priest-idle");

            EntityTextureNames.Add("Enemies\\priest\\priest-warp");

            EntityTextureNames.Add("Gibs\\priest_gib1");

            EntityTextureNames.Add("Gibs\\priest_gib2");

            EntityTextureNames.Add("Gibs\\priest_gib3");
             
            EntityTextureNames.Add("Misc\\shipmate");

            EntityTextureNames.Add("Misc\\shippart1");

            EntityTextureNames.Add("Misc\\supplykit");
             
            EntityTextureNames.Add("Enemies\\urchin\\main");

            EntityTextureNames.Add("Enemies\\urchin\\walk");

            EntityTextureNames.Add("Enemies\\urchin\\idle");

            EntityTextureNames.Add("Enemies\\urchin\\legs-idle");
             
            EntityTextureNames.Add("Enemies\\wasp\\main");

            EntityTextureNames.Add("Enemies\\wasp\\main_anim");
            
            EntityTextureNames.Add("Misc\\Staypoint");
                      
            //pc chars
            EntityTextureNames.Add("Characters\\Guard\\arm");

            EntityTextureNames.Add("Characters\\Guard\\arm2");

            EntityTextureNames.Add("Characters\\Guard\\head");

            EntityTextureNames.Add("Characters\\Guard\\idle");

            EntityTextureNames.Add("Characters\\Guard\\inair");

            EntityTextureNames.Add("Characters\\Guard\\run");

            EntityTextureNames.Add("Characters\\Guard\\torso");

            //player skin
            EntityTextureNames.Add("Characters\\Player\\blaster");
            EntityTextureNames.Add("Characters\\Player\\hagar");
            EntityTextureNames.Add("Characters\\Player\\hook");
            EntityTextureNames.Add("Characters\\Player\\immolator");
            EntityTextureNames.Add("Characters\\Player\\mortar");
            EntityTextureNames.Add("Characters\\Player\\pulse");
            EntityTextureNames.Add("Characters\\Player\\railgun");
            EntityTextureNames.Add("Characters\\Player\\arm2");
            EntityTextureNames.Add("Characters\\Player\\head");
            EntityTextureNames.Add("Characters\\Player\\idle");
            EntityTextureNames.Add("Characters\\Player\\inair");
            EntityTextureNames.Add("Characters\\Player\\run");
            EntityTextureNames.Add("Characters\\Player\\torso");

            EntityTextureNames.Add("Characters\\Predator\\musket");
            
            EntityTextureNames.Add("Characters\\Predator\\arm2");

            EntityTextureNames.Add("Characters\\Predator\\head");

            EntityTextureNames.Add("Characters\\Predator\\idle");

            EntityTextureNames.Add("Characters\\Predator\\inair");

            EntityTextureNames.Add("Characters\\Predator\\run");

            EntityTextureNames.Add("Characters\\Predator\\torso");

            EntityTextureNames.Add("Characters\\Tribal\\musket");

            EntityTextureNames.Add("Characters\\Tribal\\arm2");

            EntityTextureNames.Add("Characters\\Tribal\\head");

            EntityTextureNames.Add("Characters\\Tribal\\head_2");

            EntityTextureNames.Add("Characters\\Tribal\\idle");

            EntityTextureNames.Add("Characters\\Tribal\\inair");

            EntityTextureNames.Add("Characters\\Tribal\\run");

            EntityTextureNames.Add("Characters\\Tribal\\torso");

            //shieldguards
            EntityTextureNames.Add("Characters\\ShieldGuard\\arm");

            EntityTextureNames.Add("Characters\\ShieldGuard\\arm2");

            EntityTextureNames.Add("Characters\\ShieldGuard\\head");

            EntityTextureNames.Add("Characters\\ShieldGuard\\idle");

            EntityTextureNames.Add("Characters\\ShieldGuard\\inair");

            EntityTextureNames.Add("Characters\\ShieldGuard\\run");

            EntityTextureNames.Add("Characters\\ShieldGuard\\torso");

            EntityTextureNames.Add("Characters\\ShieldGuard\\shield_back");

            EntityTextureNames.Add("Characters\\ShieldGuard\\shield_front");


            //hud elements
            EntityTextureNames.Add("Hud\\overlay");

            EntityTextureNames.Add("Hud\\bars");

            EntityTextureNames.Add("Hud\\blaster");

            EntityTextureNames.Add("Hud\\hook");

            EntityTextureNames.Add("Hud\\mortar");

            EntityTextureNames.Add("Hud\\pulse");

            EntityTextureNames.Add("Hud\\railgun");

            EntityTextureNames.Add("Hud\\hagar");

            EntityTextureNames.Add("Hud\\fuelbar");

            EntityTextureNames.Add("Hud\\healthbar");
            
            EntityTextureNames.Add("Hud\\compass_blank");

            EntityTextureNames.Add("Hud\\compass_blank_large");

            EntityTextureNames.Add("Hud\\compass_portal");

            EntityTextureNames.Add("Hud\\compass_alienbrain");

            EntityTextureNames.Add("Hud\\compass_shippart");

            EntityTextureNames.Add("Hud\\compass_destroy");

            EntityTextureNames.Add("Hud\\compass_rescue");

            EntityTextureNames.Add("Hud\\compassneedle");

            EntityTextureNames.Add("Hud\\dot");

            EntityTextureNames.Add("Gibs\\_gib1");

            EntityTextureNames.Add("Gibs\\_gib2");

            EntityTextureNames.Add("Gibs\\_gib3");

            EntityTextureNames.Add("Hud\\crosshair");

            //try and load them and create a log if it didn't
            try
            {
                // Each texture is appended right after it loads, so other code can see a partly
                // filled list while this loop is still running.
                foreach (string textureName in EntityTextureNames)
                {
                    // Once gameexiting is set, the rest of the names are only walked, not loaded,
                    // so the thread finishes quickly without touching content.
                    if (!gameexiting)
                        EntityTextures.Add(ContentManager.Load<Texture2D>(textureName));
                    else
                        continue;
                }
            }
            catch (Exception e)
            {
                // Create a log file for this exception.
                string logFile = "Content\\Logs\\LoadingEntitiesError_" + DateTime.Now.Millisecond.ToString() + ".log";
                // The name uses only the millisecond part of the current time, 0 to 999; a failure
                // at 347 ms writes LoadingEntitiesError_347.log, and a later failure on the same
                // millisecond value reuses that name.
                FileInfo file = new FileInfo(logFile);
                // Deleting first makes OpenOrCreate start from an empty file; otherwise a shorter
                // message would overwrite only the start of an older, longer log.
                file.Delete();
                FileStream stream = File.Open(logFile, FileMode.OpenOrCreate);
                // The exception text is stored as a single serialized XML string element.
                XmlSerializer serializer = new XmlSerializer(typeof(string));
                serializer.Serialize(stream, e.ToString());
                stream.Close();
            }
                

        }

        /// <summary>
        /// Load Graphics Content
        /// </summary>
        protected override void LoadContent()
        {
            // Assigned before any load below and before the background thread starts, since both
            // load through this ContentManager.
            ContentManager = Game.Content;
            videoplayer = new VideoPlayer();
            
            //load the credits
            credits = ContentManager.Load<Texture2D>("Menu\\credits");
            //logos
            dalrara_logo = ContentManager.Load<Texture2D>("dalrara");
            music_logo = ContentManager.Load<Texture2D>("solarfields");

            //ingame textures
            ingame_pip = ContentManager.Load<Texture2D>("Menu\\ingame_pip");
            ingame_selected = ContentManager.Load<Texture2D>("Menu\\selected");
            ingame_selectedsmall = ContentManager.Load<Texture2D>("Menu\\selected_small");
            ingame_selectedmedium = ContentManager.Load<Texture2D>("Menu\\selected_medium");
            ingame_selectedshort = ContentManager.Load<Texture2D>("Menu\\selected_short");
            ingame_arcadebox = ContentManager.Load<Texture2D>("Menu\\arcade_box");
            ingame_gamestats = ContentManager.Load<Texture2D>("Menu\\campaignstats");
            ingame_levelstats = ContentManager.Load<Texture2D>("Menu\\missionstats");
            controller0 = ContentManager.Load<Texture2D>("Menu\\controller0");
            controller1 = ContentManager.Load<Texture2D>("Menu\\controller1");
            controller2 = ContentManager.Load<Texture2D>("Menu\\controller2");
            controller3 = ContentManager.Load<Texture2D>("Menu\\controller3");
            controller4 = ContentManager.Load<Texture2D>("Menu\\controller4");
            controllerkeyboard = ContentManager.Load<Texture2D>("Menu\\controllerkeyboard");

            // Created here rather than in the constructor because it needs the graphics device.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            //for the awesome F18 (main game)
            menufont = ContentManager.Load<SpriteFont>("Fonts\\F18");
            menufont_large = ContentManager.Load<SpriteFont>("Fonts\\F24");
            menufont_large_strike = ContentManager.Load<SpriteFont>("Fonts\\F24Strike");
            // This is the font returned by the Font property.
            font = ContentManager.Load<SpriteFont>("Fonts\\Franklin36");
            fontmedium = ContentManager.Load<SpriteFont>("Fonts\\Franklin18");
            fontlarge = ContentManager.Load<SpriteFont>("Fonts\\Franklin36");
            fontsmall = ContentManager.Load<SpriteFont>("Fonts\\F16");
            //loads a blank white texture
            blankTexture = ContentManager.Load<Texture2D>("blank");
            //ui textures
            loadingbar = ContentManager.Load<Texture2D>("Brushes\\_fullwhite");
            darkener = ContentManager.Load<Texture2D>("Menu\\darkback");
            gamedifficulty = ContentManager.Load<Texture2D>("Menu\\difficulty");
            loading = ContentManager.Load<Texture2D>("Menu\\loading");

            box = ContentManager.Load<Texture2D>("Menu\\box-ws");

            //load all the intro elements, and set it to blank (no intro)
            intro1 = ContentManager.Load<Texture2D>("Menu\\intro1");
            intro2 = ContentManager.Load<Texture2D>("Menu\\intro2");
            intro3 = ContentManager.Load<Texture2D>("Menu\\intro3");
            intro4 = ContentManager.Load<Texture2D>("Menu\\intro4");
            intro5 = ContentManager.Load<Texture2D>("Menu\\intro5");
            intro6 = ContentManager.Load<Texture2D>("Menu\\intro6");
            intro7 = ContentManager.Load<Texture2D>("Menu\\intro7");
            intro8 = ContentManager.Load<Texture2D>("Menu\\intro8");
            intro9 = ContentManager.Load<Texture2D>("Menu\\intro9");
            intro10 = ContentManager.Load<Texture2D>("Menu\\intro10");
            intro11 = ContentManager.Load<Texture2D>("Menu\\intro11");
            intro12 = ContentManager.Load<Texture2D>("Menu\\intro12");
            // Starts with no intro slide; currentIntro_blank is loaded separately as the blank
            // alternative.
            currentIntro = null;
            currentIntro_blank = ContentManager.Load<Texture2D>("Menu\\intro_blank");

            //load all the outro elements
            outro1 = ContentManager.Load<Texture2D>("Menu\\outro1");
            outro2 = ContentManager.Load<Texture2D>("Menu\\outro1");
            outro3 = ContentManager.Load<Texture2D>("Menu\\outro3");
            outro4 = ContentManager.Load<Texture2D>("Menu\\outro4");
            outro5 = ContentManager.Load<Texture2D>("Menu\\outro5");
            outro6 = ContentManager.Load<Texture2D>("Menu\\outro6");
            outro7 = ContentManager.Load<Texture2D>("Menu\\outro7");
            outro8 = ContentManager.Load<Texture2D>("Menu\\outro8");
            outro9 = ContentManager.Load<Texture2D>("Menu\\outro1");
            outro10 = ContentManager.Load<Texture2D>("Menu\\outro10");
            outro11 = ContentManager.Load<Texture2D>("Menu\\outro11");
            outro12 = ContentManager.Load<Texture2D>("Menu\\outro12");
            // The outro shown by default is outro3 until other code changes currentOutro.
            currentOutro = outro3;

            //level rankings
            star = ContentManager.Load<Texture2D>("Menu\\starfull");
            star_half = ContentManager.Load<Texture2D>("Menu\\starhalf");
            star_empty = ContentManager.Load<Texture2D>("Menu\\starempty");
            star_empty_half = ContentManager.Load<Texture2D>("Menu\\starempty");
            star_plus = ContentManager.Load<Texture2D>("Menu\\starplus");
            star_plus_half = ContentManager.Load<Texture2D>("Menu\\starhalfplus");
            star_minus = ContentManager.Load<Texture2D>("Menu\\starminus");
            star_minus_half = ContentManager.Load<Texture2D>("Menu\\starhalfminus");

            //intro elements
            intro_start = ContentManager.Load<Texture2D>("Menu\\intro_start_pc");
            intro_loading = ContentManager.Load<Texture2D>("Menu\\intro_loading");
            intro_spinner = ContentManager.Load<Texture2D>("Menu\\intro_loadspinner");

            //the mouse cursor
            mousecursor = ContentManager.Load<Texture2D>("Hud\\crosshair");

            //audio stuff
            AudEngine = new AudioEngine("Content\\Audio\\Sound.xgs");
            // Both banks bind to the engine created just before them, so the engine must exist
            // first. Cues played from SoundBank, as MenuTick does, draw their wave data from
            // WaveBank.
            SoundBank = new SoundBank(AudEngine, @"Content\Audio\Sound Bank.xsb");
            WaveBank = new WaveBank(AudEngine, @"Content\Audio\Wave Bank.xwb");

            // The category named Default is kept for adjusting the volume of sound effect cues.
            soundfxCategory = AudEngine.GetCategory("Default");
            soundfxvolume = 1.0f;

            gametitle = ContentManager.Load<Texture2D>("Menu/splash-title");

            // Taller displays get the high variants: a 1080 pixel tall viewport loads the high
            // background and midground, while 720 or less loads the regular ones.
            if(ScreenHeight>720)
            {
                splash_back = ContentManager.Load<Texture2D>("Menu/spash-background-high");
                splash_mid = ContentManager.Load<Texture2D>("Menu/spash-midground-high");
            }
            else
            {
                splash_back = ContentManager.Load<Texture2D>("Menu/spash-background");
                splash_mid = ContentManager.Load<Texture2D>("Menu/spash-midground");
            }

            splash_fore = ContentManager.Load<Texture2D>("Menu/spash-foreground");

            SPbackground = ContentManager.Load<Texture2D>("Menu/Singleplayer");

            SPstarbackground = ContentManager.Load<Texture2D>("Menu/starbackground");


            //controller buttons
            button_a = ContentManager.Load<Texture2D>("Xbox/ButtonA");
            button_b = ContentManager.Load<Texture2D>("Xbox/ButtonB");
            // Started after all foreground loads, so the thread and this method do not load at the
            // same time. EntityTextures fills in over time, so it may not be complete when
            // LoadContent returns.
            ThreadStart textuebrushload = delegate { LoadEntityTextures(); };
            entitytextureloadThread = new Thread(textuebrushload);
            entitytextureloadThread.Priority = ThreadPriority.Normal;
            entitytextureloadThread.Start();

            frameRateCounter = new FrameRateCounter(Game);
            // The counter draws after game components with a lower DrawOrder, which places it over
            // the screens drawn by this manager.
            frameRateCounter.DrawOrder = 101;
            Game.Components.Add(frameRateCounter);
            // Developer mode in the configuration turns the counter on.
            if (LoadSaveConfig.GameCfg.DeveloperMode)
                frameRateCounter.Enabled = true;

            // Bloom is only created and registered here; its drawing is driven by the game's
            // component list.
            Bloom = new BloomComponent(Game);
            Game.Components.Add(Bloom);
            
            //tell each screen to load their content.
            foreach (GameScreen screen in screens)
            {
                // This loop loads content for screens added before initialization; later screens
                // load their own content in AddScreen.
                screen.LoadContent();
            }
        }

        /// <summary>
        /// This will tick at 3 different times. For when ON menu gets something selected. Basically just a randomized tick sound between 2 1/2 ticky sounds
        /// </summary>
        public void MenuTick()
        {
            // Each call picks one of three tick cues at random.
            Random randSound = new Random();

            double getsound = randSound.NextDouble();

            // NextDouble returns a value in [0, 1), split into roughly equal thirds: 0.2 plays the
            // first tick, 0.5 the second and 0.9 the third.
            if (getsound < (.33))
                SoundBank.PlayCue("menu ticks_01");
            else if (getsound < (.66))
                SoundBank.PlayCue("menu ticks_02");
            else
                SoundBank.PlayCue("menu ticks_03");


        }

        /// <summary>
        /// Unload all content
        /// </summary>
        protected override void UnloadContent()
        {
            //Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                // Only screens still in the list are unloaded here; screens removed earlier were
                // already unloaded by RemoveScreen.
                screen.UnloadContent();
            }
        }

        /// <summary>
        /// Updates the screen states, because it's important. Also handles input. 
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // When the mouse is not in use, MousePosition is zeroed instead of keeping a stale
            // position.
            if (input.UsingMouse)
                MousePosition = new Vector2(input.CurrentMouseState.X, input.CurrentMouseState.Y);
            else
                MousePosition = Vector2.Zero;

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            // The copy lets a screen add or remove screens during its own Update without changing
            // the list being walked; the list is reused every frame to avoid reallocating it.
            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // The audio engine is advanced every frame so XACT cues keep playing and their state
            // stays current.
            AudEngine.Update();

            Soundtrack.Update(gameTime);

            // If the game window is not active, the loop treats focus as already taken, so no
            // screen receives input this frame, though all screens still update.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Update the screens from the back to the front, but in a copy of the list
            if (nextObserver != null)
            {
                // A pending observer is swapped in only here, between frames.
                observer = nextObserver;
                nextObserver = null;
            }

            if (observer != null)
                observer.PreUpdate(gameTime);

            // The loop pops from the end, so it visits the front screen first. For example, with
            // [background, menu, popup] all active: the popup gets input; the menu gets no input
            // but is not covered, because popups do not cover; the background is then covered by
            // the active non-popup menu.
            while (screensToUpdate.Count > 0)
            {
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Each screen receives the flags as they stood before it, so it learns whether a
                // screen in front of it took focus or covers it, never its own effect.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                    // Only screens transitioning on or already active can take input or cover
                    // others; screens transitioning off or hidden do neither.
                    if (screen.ScreenState == ScreenState.TransitionOn ||
                        screen.ScreenState == ScreenState.Active)
                    {
                        // If this is the first active screen we came across,
                        // give it a chance to handle input.
                        if (!otherScreenHasFocus)
                        {
                            screen.HandleInput(input);
                            // Setting the flag here means no screen further back gets HandleInput
                            // this frame.
                            otherScreenHasFocus = true;
                        }

                        // If this is an active non-popup, inform any
                        // subsequent screens that they are covered
                        if (!screen.IsPopup)
                            coveredByOtherScreen = true;
                    }                
            }

            // If RemoveObserver ran during this frame's screen updates, observer is now null and
            // no PostUpdate call is made.
            if (observer != null)
                observer.PostUpdate(gameTime);

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();

            // Config's per-frame update runs last, after every screen has updated.
            LoadSaveConfig.Update();
        }
     
        /// <summary>
        /// Prints a list of all the screens, for debugging
        /// </summary>
        private void TraceScreens()
        {
            // Only the type names are collected, back screen first; for example, a background then
            // a menu prints their two type names separated by a comma.
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            System.Diagnostics.Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }

        /// <summary>
        /// Draw the screen order, back to front. Skipping over any hidden
        /// screens.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Index 0 is the back, so each later screen is drawn over the ones before it.
            for (int i = 0; i < screens.Count; i++)
            {
                // Only Hidden is skipped; screens that are transitioning are still drawn.
                if (screens[i].ScreenState == ScreenState.Hidden)
                    continue;

                screens[i].Draw(gameTime);
            }
        }

        /// <summary>
        /// Adds a new screen to the screen manager
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // ControllingPlayer may be null. The manager reference and the reset IsExiting flag
            // are set before Initialize so the screen can use them there.
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // Initialize always runs here, before the screen joins the list and before any content
            // load.
            screen.Initialize();

            // Before the manager is initialized, the screen's content is loaded later by the loop
            // at the end of LoadContent instead.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            // Appending makes the new screen the front screen for both input and drawing.
            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen from the ScreenManager.  You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // Content is unloaded only after initialization, which matches the point at which
            // screens have content loaded.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also removing the screen from the update copy means that if a screen is removed
            // during Update, it is not updated later in the same frame. List.Remove returns false
            // without an error if the screen is absent.
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            // Changes to the returned array do not affect the manager's list.
            return screens.ToArray();
        }

        /// <summary>
        /// Darkens the back buffer
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            // Covers the whole viewport with one translucent black quad in its own SpriteBatch
            // Begin and End, so it must not be called while spriteBatch is already between Begin
            // and End.
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();
            // alpha sets the overlay's opacity: 0 leaves the frame unchanged, 128 darkens it by
            // about half, and 255 covers it fully. The byte cast keeps only the low eight bits in
            // an unchecked context, so 300 becomes 44.
            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(0, 0, 0, (byte)alpha));
            spriteBatch.End();
        }

        /// <summary>
        /// Sets an observer for the screenmanager. Only one allowed at a time. 
        /// Used for debugging only.
        /// </summary>
        public void AddObserver(ScreenManagerObserver obs)
        {
            // Takes effect at the start of the next Update, replacing any current observer; only
            // one observer is held at a time.
            nextObserver = obs;
        }

        public void RemoveObserver(ScreenManagerObserver obs)
        {
            // Clears both the current and the pending observer at once, whichever observer is
            // passed in.
            observer = null;
            nextObserver = null;
        }
    }
}
