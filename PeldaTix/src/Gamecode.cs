/*
 * Holds one level's shared state and the game's particle effects. Subclasses override the empty
 * virtual hooks for spawning, setup, per-frame logic, drawing, input, entities and sound.
 * LoadParticleEffects builds three lists (fullbright, fore and back). For each named effect it
 * loads the asset from the engine's content manager, calls LoadContent and Initialise on it, and
 * adds it to one of the lists. ParticleUpdate then advances every effect in those lists each
 * frame, so it must not run before LoadParticleEffects has created the lists. CountPlayStats moves
 * the kills and play time not yet counted into the saved configuration's totals. Every non-virtual
 * method reads through engine, so engine must be set first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using PeldaTix.Capsized.Entities;
using ProjectMercury;

namespace PeldaTix
{
    /// <summary>
    /// Abstract, so it is used only through a subclass. The public fields hold level settings,
    /// objective counters and effect handles that other code reads and writes directly. The class
    /// keeps no lock or check around them.
    /// </summary>
    public abstract class Gamecode
    {
        /// <summary>
        /// Gives access to the content manager, the current GameTime and the screen manager's saved
        /// configuration. CountPlayStats, ParticleUpdate and LoadParticleEffects dereference it
        /// without a null check.
        /// </summary>
        protected Engine engine;
        /// <summary>
        /// In XNA screen space y grows downward, so a positive y component points down the screen;
        /// the x component is zero, so there is no sideways pull.
        /// </summary>
        public Vector2 WorldGravity = new Vector2(0f, 1200f);
        /// <summary>
        /// Filled by LoadParticleEffects with the effects kept in the fullbright group. Which list
        /// an effect joins is the only thing here that separates the three groups, and
        /// ParticleUpdate walks all of them the same way.
        /// </summary>
        public List<ParticleEffect> ParticleEffectsFullbright;
        /// <summary>
        /// Filled by LoadParticleEffects with the effects of the fore group, which includes most of
        /// the environment effects.
        /// </summary>
        public List<ParticleEffect> ParticleEffectsFore;
        /// <summary>
        /// Filled by LoadParticleEffects with the effects of the back group, which includes the
        /// blood, smoke and object-hit effects.
        /// </summary>
        public List<ParticleEffect> ParticleEffectsBack;
        public TimeSpan gametime;

        public Camera Camera1;
        public Camera Camera2;
        /// <summary>
        /// Running kill count for this level. CountPlayStats compares it with countedKills, so only
        /// the difference since the last call goes into the configuration total.
        /// </summary>
        public int currentKills;
        /// <summary>
        /// The kills of this level already added to the config's total by the options popup.
        /// </summary>
        public int countedKills;
        /// <summary>
        /// Game time in hours already added to the config's total, by the options popup or a
        /// finished level.
        /// </summary>
        public static double countedHours;
        /// <summary>
        /// The shown code neither reads nor writes this or the level fields after it; they are
        /// plain public storage for subclasses and other screens.
        /// </summary>
        public int enemycount;
        public double StartTime, StartTimeGame;
        public float levelheight;
        public float levelwidth;
        public string soundtrack;
        public int levelnumber;
        public int maxbots;
        public string levelname;
        public string ambientsound;
        public string levelobjective;
        public string levelobjective2;
        public Vector3 ambientlight;
        public bool FlashLight;
        public Vector2 playerstart;
        public string endtext1;
        public string endtext2;
        public string endtext3;
        public string CollisionFile;
        public bool GodMode, NoTargetMode, NoClipMode, NoLevelParticles, GooCursor;
        public bool levelcomplete;
        public bool gameexiting;
        public bool jetpackrecharge;
        /// <summary>
        /// Never created here, so it stays null until other code assigns it.
        /// </summary>
        public List<Waypoint> Waypoints;

        //Checkpoint
        public bool checkpoint;
        /// <summary>
        /// Grouped under the checkpoint heading together with the counters below. None of them is
        /// read or written in this class.
        /// </summary>
        public float fuel, ammo2, ammo3, ammo4, ammo5, ammo6;
        public int shippartsNeeded, shippartsGot;
        public int shipmatesNeeded, shipmatesGot;
        public int brainsNeeded, brainsGot;
        public int supplycratesGot, supplycratesNeeded;
        public int tribalsNeeded, tribalsGot;
        public int priestsNeeded, priestsGot;
        public int heavyguardsGot, heavyguardsNeeded;

        /// <summary>
        /// One flag per XNA PlayerIndex slot. Nothing here sets or reads them.
        /// </summary>
        public bool gamepad1, gamepad2, gamepad3, gamepad4;

        //Gravitation
        public float GravityAngle;
        /// <summary>
        /// Stored beside GravityAngle. The shown code changes neither value, and WorldGravity is a
        /// separate fixed vector.
        /// </summary>
        public float GravityChange;

        //Particle Effects
        public ParticleEffect MortarExplosion, PoisonExplosion, Jetpack, BlasterImpact, BlasterChargedTrail, BlasterChargedUp, BlasterCharged, BlasterChargedImpact, AcidImpact, AcidTrail, NanoTrail, FlamerFlame, FlamerShield, GasBagExplosion, GasBagExplosion_small, MortarTrail, PriestTrail, PriestPull, ForegroundLeaves, ForegroundLeaves_small, AcidBath, DeusAttackTrail, DeusAttackTrailSmall, DeusShield, HagarImpact, HagarTrail, HeavyGuardCharge, HeavyGuardRail, Railgun, ItemPickup, Jumppad, VinesBreak, WoodBreak, VaseBreak, WoodObjectBreak, VinesObjectBreak, MetalBreak, Airburst, Mist, EvilPlantAttack,
            MachinegunHit, SunDust, BlackSmoke, EnergyBeam, ReactorTrail, ReactorExplosion, Fly_trail, FlamerAcid, FlamerSteam, FlamerImpact, PowerupAntiGrav, PowerupAntiGrav_idle, PowerupEnergyShield,
            BlasterMuzzle, MortarMuzzle, HagarMuzzle, RailgunMuzzle, TribalMuzzle, BlackHole, BlackHole_center, BlackHole_charging, BlackHole_charged, RailgunSecondary, SpawnNew, BlasterTrail, Heavyguard_teleport, Heavyguard_teleport_out, Player_teleport,
            SniperFlame, TorchFlame, DuesShieldBlock, DuesBeam, DuesShotGrab, DuesTeleport, DuesGrabPlayer, LatchSparkle, DuesCrystals, DuesCrystalsExplode, AirgunImpact, AirgunProjectile, HopperEggSteam, EvilPlantSteam, Jetpack_smoke, Jetpack_smoke_green, RedBlood, RedBlood_bleed, RedBlood_explode, GreenBlood, GreenBlood_bleed, GreenBlood_explode, GreenBlood_spray, PlayerDust, 
            Podsmoke, Clouds, CloudsGreen, Drip, GasBags, GlowFlies, Rain, Spores, Steam, PriestShield, ForceFieldEffect, EnergyFieldEffect, JumppadEffect, MortarMuzzleBack, ObjectHit, ObjectHitSmall, GroundHit, ArrowHit, TribalTrail, GasBagsEmit, FloatingDebris;

        /// <summary>
        /// Adds the kills and the game time not yet counted to the config's totals.
        /// </summary>
        public void CountPlayStats()
        {
            // Adds only the kills gained since the last call. For example, with currentKills at 12
            // and countedKills at 5 it adds 7, and a second call right after adds 0. The
            // difference is signed, so a currentKills below countedKills lowers the total.
            engine.ScreenManager.LoadSaveConfig.GameCfg.TotalEnemiesKilled += currentKills - countedKills;
            // Recording the counted value straight after adding it is what stops the same kills
            // from being added twice when the method is called again.
            countedKills = currentKills;
            // TotalGameTime runs from the start of the whole game, not the level. Subtracting the
            // hours already counted leaves the new time only: at 1.5 total hours with countedHours
            // at 1.25, 0.25 hours are added.
            engine.ScreenManager.LoadSaveConfig.GameCfg.TotalHours += engine.gameTime.TotalGameTime.TotalHours - countedHours;
            // countedHours is static and is not reset here. Its mark therefore survives a new
            // Gamecode instance, and the next level does not count the same hours again.
            countedHours = engine.gameTime.TotalGameTime.TotalHours;
        }

        /// <summary>
        /// Empty default; a subclass overrides it for each PlayerIndex it is given.
        /// </summary>
        public virtual void SpawnPlayer(PlayerIndex playerIndex)
        {
        }

        /// <summary>
        /// Empty default; a subclass overrides it to fill in the level fields declared above.
        /// </summary>
        public virtual void SetupLevel()
        {
        }

        /// <summary>
        /// Empty default for per-frame logic. ParticleUpdate is a separate, non-virtual method and
        /// is not called from here.
        /// </summary>
        public virtual void Think()
        {
        }

        /// <summary>
        /// Empty default. The Player argument lets an override draw for one player at a time, which
        /// fits the two Camera fields.
        /// </summary>
        public virtual void Draw(SpriteBatch SpriteBatch, int Player)
        {
        }

        /// <summary>
        /// Empty default, taking the same SpriteBatch and player index as Draw.
        /// </summary>
        public virtual void DrawConsole(SpriteBatch SpriteBatch, int Player)
        {
        }

        /// <summary>
        /// Empty default, taking the same SpriteBatch and player index as Draw.
        /// </summary>
        public virtual void DrawCursor(SpriteBatch SpriteBatch, int Player)
        {
        }

        /// <summary>
        /// Empty default that receives the menu system's InputState for this frame.
        /// </summary>
        public virtual void HandleInput(NewMenu.InputState input)
        {
        }

        /// <summary>
        /// Empty default that receives the loaded LevelData for a subclass to turn into entities.
        /// </summary>
        public virtual void AddEntities(LevelData level)
        {
        }
        /// <summary>
        /// Empty default. The listener and emitter are XNA 3D audio positions that an override can
        /// use to place the named cue.
        /// </summary>
        public virtual void PlayCue(string name, AudioListener Listener, AudioEmitter emitter)
        {
        }
            

        /// <summary>
        /// Advances every loaded effect by one frame's time in a fixed order: fullbright first,
        /// then back, then fore. It does not draw anything.
        /// </summary>
        public void ParticleUpdate()
        {
            // ElapsedGameTime is the time since the previous update, converted to seconds for
            // ParticleEffect.Update. At 60 updates per second this is about 0.0167.
            float deltatime = (float)engine.gameTime.ElapsedGameTime.TotalSeconds;

            int count = 0;
            // foreach over a null list throws, so this needs LoadParticleEffects to have run
            // first. An empty list is simply skipped.
            foreach (var particle in ParticleEffectsFullbright)
            {
                    particle.Update(deltatime);
                    count += particle.ActiveParticlesCount;
            }
            // The back list is updated before the fore list even though it is declared after it;
            // each effect is updated once per call whatever the order.
            foreach (var particle in ParticleEffectsBack)
            {
                    particle.Update(deltatime);
                    count += particle.ActiveParticlesCount;
            }
            // Last group. Adding an effect to two lists would make it advance twice per frame, so
            // each effect below is added to just one.
            foreach (var particle in ParticleEffectsFore)
            {
                    particle.Update(deltatime);
                    count += particle.ActiveParticlesCount;
            }
        }

        /// <summary>
        /// For every effect, the steps are: load the asset by name from engine.Content, hand the
        /// same content manager to the effect's LoadContent, call Initialise, then add it to a
        /// group list. The field keeps the reference, and the list lets ParticleUpdate reach it.
        /// Every effect field declared above is filled here.
        /// </summary>
        public void LoadParticleEffects()
        {
            

            // New lists replace any earlier ones on each call. Effects added before are then no
            // longer reached by ParticleUpdate through these fields.
            ParticleEffectsFullbright = new List<ParticleEffect>();
            ParticleEffectsFore = new List<ParticleEffect>();
            ParticleEffectsBack = new List<ParticleEffect>();
            
           

            // Fullbright group starts here. XNA's ContentManager caches loaded assets by name, so
            // a second call with the same name returns the same ParticleEffect object, which is
            // then initialised again.
            MortarExplosion = engine.Content.Load<ParticleEffect>("mortar-explosion");
            MortarExplosion.LoadContent(engine.Content);
            MortarExplosion.Initialise();
            ParticleEffectsFullbright.Add(MortarExplosion);

            PoisonExplosion = engine.Content.Load<ParticleEffect>("poison-explosion");
            PoisonExplosion.LoadContent(engine.Content);
            PoisonExplosion.Initialise();
            ParticleEffectsFullbright.Add(PoisonExplosion);

            // Jetpack is in the fullbright list, while Jetpack_smoke and Jetpack_smoke_green
            // further down go into the back list.
            Jetpack = engine.Content.Load<ParticleEffect>("jetpack");
            Jetpack.LoadContent(engine.Content);
            Jetpack.Initialise();
            ParticleEffectsFullbright.Add(Jetpack);

            BlasterImpact = engine.Content.Load<ParticleEffect>("blaster-impact");
            BlasterImpact.LoadContent(engine.Content);
            BlasterImpact.Initialise();
            ParticleEffectsFullbright.Add(BlasterImpact);

            BlasterChargedTrail = engine.Content.Load<ParticleEffect>("blaster-chargetrail");
            BlasterChargedTrail.LoadContent(engine.Content);
            BlasterChargedTrail.Initialise();
            ParticleEffectsFullbright.Add(BlasterChargedTrail);

            // The charged effect is loaded between the charge trail and the charge impact. List
            // order only sets the update order within the group.
            BlasterCharged = engine.Content.Load<ParticleEffect>("blaster-charged");
            BlasterCharged.LoadContent(engine.Content);
            BlasterCharged.Initialise();
            ParticleEffectsFullbright.Add(BlasterCharged);

            BlasterChargedImpact = engine.Content.Load<ParticleEffect>("blaster-chargeimpact");
            BlasterChargedImpact.LoadContent(engine.Content);
            BlasterChargedImpact.Initialise();
            ParticleEffectsFullbright.Add(BlasterChargedImpact);

            BlasterChargedUp = engine.Content.Load<ParticleEffect>("blaster-chargeup");
            BlasterChargedUp.LoadContent(engine.Content);
            BlasterChargedUp.Initialise();
            ParticleEffectsFullbright.Add(BlasterChargedUp);

            AcidImpact = engine.Content.Load<ParticleEffect>("acid-impact");
            AcidImpact.LoadContent(engine.Content);
            AcidImpact.Initialise();
            ParticleEffectsFullbright.Add(AcidImpact);

            AcidTrail = engine.Content.Load<ParticleEffect>("acid-trail");
            AcidTrail.LoadContent(engine.Content);
            AcidTrail.Initialise();
            ParticleEffectsFullbright.Add(AcidTrail);

            NanoTrail = engine.Content.Load<ParticleEffect>("nano-trail");
            NanoTrail.LoadContent(engine.Content);
            NanoTrail.Initialise();
            ParticleEffectsFullbright.Add(NanoTrail);

            // Despite the "env-" asset prefix, this effect is in the fullbright list, not with the
            // fore or back environment effects.
            Podsmoke = engine.Content.Load<ParticleEffect>("env-podsmoke");
            Podsmoke.LoadContent(engine.Content);
            Podsmoke.Initialise();
            ParticleEffectsFullbright.Add(Podsmoke);

            FlamerFlame = engine.Content.Load<ParticleEffect>("flamer-flame");
            FlamerFlame.LoadContent(engine.Content);
            FlamerFlame.Initialise();
            ParticleEffectsFullbright.Add(FlamerFlame);

            FlamerShield = engine.Content.Load<ParticleEffect>("flamer-shield");
            FlamerShield.LoadContent(engine.Content);
            FlamerShield.Initialise();
            ParticleEffectsFullbright.Add(FlamerShield);

            GasBagExplosion_small = engine.Content.Load<ParticleEffect>("gasbag-explosion-small");
            GasBagExplosion_small.LoadContent(engine.Content);
            GasBagExplosion_small.Initialise();
            ParticleEffectsFullbright.Add(GasBagExplosion_small);

            GasBagExplosion = engine.Content.Load<ParticleEffect>("gasbag-explosion");
            GasBagExplosion.LoadContent(engine.Content);
            GasBagExplosion.Initialise();
            ParticleEffectsFullbright.Add(GasBagExplosion);

            MortarTrail = engine.Content.Load<ParticleEffect>("mortar-trail");
            MortarTrail.LoadContent(engine.Content);
            MortarTrail.Initialise();
            ParticleEffectsFullbright.Add(MortarTrail);

            // Also an "env-" asset kept in the fullbright list.
            GlowFlies = engine.Content.Load<ParticleEffect>("env-glowflies");
            GlowFlies.LoadContent(engine.Content);
            GlowFlies.Initialise();
            ParticleEffectsFullbright.Add(GlowFlies);

            // PriestTrail is fullbright, while PriestPull goes into the fore list and PriestShield
            // into the back list.
            PriestTrail = engine.Content.Load<ParticleEffect>("priest-attacktrail");
            PriestTrail.LoadContent(engine.Content);
            PriestTrail.Initialise();
            ParticleEffectsFullbright.Add(PriestTrail);

            DeusAttackTrail = engine.Content.Load<ParticleEffect>("deus-attacktrail");
            DeusAttackTrail.LoadContent(engine.Content);
            DeusAttackTrail.Initialise();
            ParticleEffectsFullbright.Add(DeusAttackTrail);

            DeusAttackTrailSmall = engine.Content.Load<ParticleEffect>("deus-attacktrail_small");
            DeusAttackTrailSmall.LoadContent(engine.Content);
            DeusAttackTrailSmall.Initialise();
            ParticleEffectsFullbright.Add(DeusAttackTrailSmall);

            DeusShield = engine.Content.Load<ParticleEffect>("deus-shield");
            DeusShield.LoadContent(engine.Content);
            DeusShield.Initialise();
            ParticleEffectsFullbright.Add(DeusShield);


            HagarImpact = engine.Content.Load<ParticleEffect>("hagar-impact");
            HagarImpact.LoadContent(engine.Content);
            HagarImpact.Initialise();
            ParticleEffectsFullbright.Add(HagarImpact);

            HagarTrail = engine.Content.Load<ParticleEffect>("hagar-trail");
            HagarTrail.LoadContent(engine.Content);
            HagarTrail.Initialise();
            ParticleEffectsFullbright.Add(HagarTrail);

            // The asset names use the "hevguard" spelling while the fields say HeavyGuard; the
            // string passed to Load is what must match the content.
            HeavyGuardCharge = engine.Content.Load<ParticleEffect>("hevguard-chargeup");
            HeavyGuardCharge.LoadContent(engine.Content);
            HeavyGuardCharge.Initialise();
            ParticleEffectsFullbright.Add(HeavyGuardCharge);

            HeavyGuardRail = engine.Content.Load<ParticleEffect>("hevguard-rail");
            HeavyGuardRail.LoadContent(engine.Content);
            HeavyGuardRail.Initialise();
            ParticleEffectsFullbright.Add(HeavyGuardRail);

            // The field name Railgun and the asset key "railguntrail" differ; code elsewhere
            // refers to this effect by the field name.
            Railgun = engine.Content.Load<ParticleEffect>("railguntrail");
            Railgun.LoadContent(engine.Content);
            Railgun.Initialise();
            ParticleEffectsFullbright.Add(Railgun);

            ItemPickup = engine.Content.Load<ParticleEffect>("item-pickup");
            ItemPickup.LoadContent(engine.Content);
            ItemPickup.Initialise();
            ParticleEffectsFullbright.Add(ItemPickup);

            Jumppad = engine.Content.Load<ParticleEffect>("jump-pad");
            Jumppad.LoadContent(engine.Content);
            Jumppad.Initialise();
            ParticleEffectsFullbright.Add(Jumppad);

            Airburst = engine.Content.Load<ParticleEffect>("airburst");
            Airburst.LoadContent(engine.Content);
            Airburst.Initialise();
            ParticleEffectsFullbright.Add(Airburst);

            EvilPlantAttack = engine.Content.Load<ParticleEffect>("evilplant_attack");
            EvilPlantAttack.LoadContent(engine.Content);
            EvilPlantAttack.Initialise();
            ParticleEffectsFullbright.Add(EvilPlantAttack);


            EnergyBeam = engine.Content.Load<ParticleEffect>("energybeam");
            EnergyBeam.LoadContent(engine.Content);
            EnergyBeam.Initialise();
            ParticleEffectsFullbright.Add(EnergyBeam);

            ReactorTrail = engine.Content.Load<ParticleEffect>("reactor-trail");
            ReactorTrail.LoadContent(engine.Content);
            ReactorTrail.Initialise();
            ParticleEffectsFullbright.Add(ReactorTrail);

            ReactorExplosion = engine.Content.Load<ParticleEffect>("reactor-explosion");
            ReactorExplosion.LoadContent(engine.Content);
            ReactorExplosion.Initialise();
            ParticleEffectsFullbright.Add(ReactorExplosion);


            FlamerAcid = engine.Content.Load<ParticleEffect>("flamer-acid");
            FlamerAcid.LoadContent(engine.Content);
            FlamerAcid.Initialise();
            ParticleEffectsFullbright.Add(FlamerAcid);

            FlamerImpact = engine.Content.Load<ParticleEffect>("flamer-impact");
            FlamerImpact.LoadContent(engine.Content);
            FlamerImpact.Initialise();
            ParticleEffectsFullbright.Add(FlamerImpact);


            // The three powerup effects are loaded back to back. Each still gets its own
            // LoadContent, Initialise and Add, in that order.
            PowerupAntiGrav = engine.Content.Load<ParticleEffect>("antigrav");
            PowerupAntiGrav.LoadContent(engine.Content);
            PowerupAntiGrav.Initialise();
            ParticleEffectsFullbright.Add(PowerupAntiGrav);
            PowerupAntiGrav_idle = engine.Content.Load<ParticleEffect>("antigrav_idle");
            PowerupAntiGrav_idle.LoadContent(engine.Content);
            PowerupAntiGrav_idle.Initialise();
            ParticleEffectsFullbright.Add(PowerupAntiGrav_idle);
            PowerupEnergyShield = engine.Content.Load<ParticleEffect>("energyshield");
            PowerupEnergyShield.LoadContent(engine.Content);
            PowerupEnergyShield.Initialise();
            ParticleEffectsFullbright.Add(PowerupEnergyShield);


            // The muzzle effects start here, all in the fullbright list except MortarMuzzleBack,
            // which is added to the back list further down.
            BlasterMuzzle = engine.Content.Load<ParticleEffect>("blaster-muzzle");
            BlasterMuzzle.LoadContent(engine.Content);
            BlasterMuzzle.Initialise();
            ParticleEffectsFullbright.Add(BlasterMuzzle);

            MortarMuzzle = engine.Content.Load<ParticleEffect>("mortar-muzzle");
            MortarMuzzle.LoadContent(engine.Content);
            MortarMuzzle.Initialise();
            ParticleEffectsFullbright.Add(MortarMuzzle);

            HagarMuzzle = engine.Content.Load<ParticleEffect>("hagar-muzzle");
            HagarMuzzle.LoadContent(engine.Content);
            HagarMuzzle.Initialise();
            ParticleEffectsFullbright.Add(HagarMuzzle);

            RailgunMuzzle = engine.Content.Load<ParticleEffect>("railgun-muzzle");
            RailgunMuzzle.LoadContent(engine.Content);
            RailgunMuzzle.Initialise();
            ParticleEffectsFullbright.Add(RailgunMuzzle);

            TribalMuzzle = engine.Content.Load<ParticleEffect>("tribal-muzzle");
            TribalMuzzle.LoadContent(engine.Content);
            TribalMuzzle.Initialise();
            ParticleEffectsFullbright.Add(TribalMuzzle);

            // BlackHole is fullbright, while its center, charging and charged variants are added
            // to the fore list.
            BlackHole = engine.Content.Load<ParticleEffect>("blackhole");
            BlackHole.LoadContent(engine.Content);
            BlackHole.Initialise();
            ParticleEffectsFullbright.Add(BlackHole);

            RailgunSecondary = engine.Content.Load<ParticleEffect>("railgun-secondary");
            RailgunSecondary.LoadContent(engine.Content);
            RailgunSecondary.Initialise();
            ParticleEffectsFullbright.Add(RailgunSecondary);


            // The field SpawnNew holds the asset loaded under the key "spawn".
            SpawnNew = engine.Content.Load<ParticleEffect>("spawn");
            SpawnNew.LoadContent(engine.Content);
            SpawnNew.Initialise();
            ParticleEffectsFullbright.Add(SpawnNew);

            BlasterTrail = engine.Content.Load<ParticleEffect>("blaster-trail");
            BlasterTrail.LoadContent(engine.Content);
            BlasterTrail.Initialise();
            ParticleEffectsFullbright.Add(BlasterTrail);

            // Heavyguard_teleport holds the "in" asset, and its partner Heavyguard_teleport_out
            // holds the "out" asset.
            Heavyguard_teleport = engine.Content.Load<ParticleEffect>("hevguard-teleport-in");
            Heavyguard_teleport.LoadContent(engine.Content);
            Heavyguard_teleport.Initialise();
            ParticleEffectsFullbright.Add(Heavyguard_teleport);

            Heavyguard_teleport_out = engine.Content.Load<ParticleEffect>("hevguard-teleport-out");
            Heavyguard_teleport_out.LoadContent(engine.Content);
            Heavyguard_teleport_out.Initialise();
            ParticleEffectsFullbright.Add(Heavyguard_teleport_out);

            Player_teleport = engine.Content.Load<ParticleEffect>("player-teleport-in");
            Player_teleport.LoadContent(engine.Content);
            Player_teleport.Initialise();
            ParticleEffectsFullbright.Add(Player_teleport);

            TorchFlame = engine.Content.Load<ParticleEffect>("torchflame");
            TorchFlame.LoadContent(engine.Content);
            TorchFlame.Initialise();
            ParticleEffectsFullbright.Add(TorchFlame);

            // The fields beginning with "Dues" load assets whose keys begin with "deus-"; renaming
            // a field does not change which asset is loaded.
            DuesShieldBlock = engine.Content.Load<ParticleEffect>("deus-shielddirectional");
            DuesShieldBlock.LoadContent(engine.Content);
            DuesShieldBlock.Initialise();
            ParticleEffectsFullbright.Add(DuesShieldBlock);

            DuesBeam = engine.Content.Load<ParticleEffect>("deus-spawnbeam");
            DuesBeam.LoadContent(engine.Content);
            DuesBeam.Initialise();
            ParticleEffectsFullbright.Add(DuesBeam);

            DuesShotGrab = engine.Content.Load<ParticleEffect>("deus-shotgrab");
            DuesShotGrab.LoadContent(engine.Content);
            DuesShotGrab.Initialise();
            ParticleEffectsFullbright.Add(DuesShotGrab);

            DuesTeleport = engine.Content.Load<ParticleEffect>("deus-teleportout");
            DuesTeleport.LoadContent(engine.Content);
            DuesTeleport.Initialise();
            ParticleEffectsFullbright.Add(DuesTeleport);

            DuesGrabPlayer = engine.Content.Load<ParticleEffect>("deus-grabplayer");
            DuesGrabPlayer.LoadContent(engine.Content);
            DuesGrabPlayer.Initialise();
            ParticleEffectsFullbright.Add(DuesGrabPlayer);

            // The two airgun effects end the fullbright group.
            AirgunImpact = engine.Content.Load<ParticleEffect>("airgun-impact");
            AirgunImpact.LoadContent(engine.Content);
            AirgunImpact.Initialise();
            ParticleEffectsFullbright.Add(AirgunImpact);

            AirgunProjectile = engine.Content.Load<ParticleEffect>("airgun-projectile");
            AirgunProjectile.LoadContent(engine.Content);
            AirgunProjectile.Initialise();
            ParticleEffectsFullbright.Add(AirgunProjectile);


            // Fore group starts here. From this point Add goes to ParticleEffectsFore, so
            // ParticleUpdate advances these effects last in each frame.
            Spores = engine.Content.Load<ParticleEffect>("env-spores");
            Spores.LoadContent(engine.Content);
            Spores.Initialise();
            ParticleEffectsFore.Add(Spores);

            Clouds = engine.Content.Load<ParticleEffect>("env-clouds");
            Clouds.LoadContent(engine.Content);
            Clouds.Initialise();
            ParticleEffectsFore.Add(Clouds);

            // PriestPull is in the fore list, apart from PriestTrail in fullbright and
            // PriestShield in back.
            PriestPull = engine.Content.Load<ParticleEffect>("priest-pull");
            PriestPull.LoadContent(engine.Content);
            PriestPull.Initialise();
            ParticleEffectsFore.Add(PriestPull);

            ForegroundLeaves = engine.Content.Load<ParticleEffect>("env-foregroundleaves");
            ForegroundLeaves.LoadContent(engine.Content);
            ForegroundLeaves.Initialise();
            ParticleEffectsFore.Add(ForegroundLeaves);

            ForegroundLeaves_small = engine.Content.Load<ParticleEffect>("env-foregroundleaves-small");
            ForegroundLeaves_small.LoadContent(engine.Content);
            ForegroundLeaves_small.Initialise();
            ParticleEffectsFore.Add(ForegroundLeaves_small);

            // VinesBreak and WoodBreak go into the fore list, while VinesObjectBreak and
            // WoodObjectBreak go into the back list.
            VinesBreak = engine.Content.Load<ParticleEffect>("vines-break");
            VinesBreak.LoadContent(engine.Content);
            VinesBreak.Initialise();
            ParticleEffectsFore.Add(VinesBreak);

            WoodBreak = engine.Content.Load<ParticleEffect>("wood-break");
            WoodBreak.LoadContent(engine.Content);
            WoodBreak.Initialise();
            ParticleEffectsFore.Add(WoodBreak);

            // MetalBreak uses the "object-" prefix like the back-list object breaks, but it is
            // added to the fore list.
            MetalBreak = engine.Content.Load<ParticleEffect>("object-metalbreak");
            MetalBreak.LoadContent(engine.Content);
            MetalBreak.Initialise();
            ParticleEffectsFore.Add(MetalBreak);

            VaseBreak = engine.Content.Load<ParticleEffect>("vase-break");
            VaseBreak.LoadContent(engine.Content);
            VaseBreak.Initialise();
            ParticleEffectsFore.Add(VaseBreak);

            Mist = engine.Content.Load<ParticleEffect>("env-mist");
            Mist.LoadContent(engine.Content);
            Mist.Initialise();
            ParticleEffectsFore.Add(Mist);


            MachinegunHit = engine.Content.Load<ParticleEffect>("machinegun_hit");
            MachinegunHit.LoadContent(engine.Content);
            MachinegunHit.Initialise();
            ParticleEffectsFore.Add(MachinegunHit);

            SunDust = engine.Content.Load<ParticleEffect>("env-sundust");
            SunDust.LoadContent(engine.Content);
            SunDust.Initialise();
            ParticleEffectsFore.Add(SunDust);

            BlackSmoke = engine.Content.Load<ParticleEffect>("env-blacksmoke");
            BlackSmoke.LoadContent(engine.Content);
            BlackSmoke.Initialise();
            ParticleEffectsFore.Add(BlackSmoke);


            JumppadEffect = engine.Content.Load<ParticleEffect>("env-jumppad");
            JumppadEffect.LoadContent(engine.Content);
            JumppadEffect.Initialise();
            ParticleEffectsFore.Add(JumppadEffect);

            // The field Fly_trail holds the asset loaded under the key "wasp-trail".
            Fly_trail = engine.Content.Load<ParticleEffect>("wasp-trail");
            Fly_trail.LoadContent(engine.Content);
            Fly_trail.Initialise();
            ParticleEffectsFore.Add(Fly_trail);

            BlackHole_center = engine.Content.Load<ParticleEffect>("blackhole-center");
            BlackHole_center.LoadContent(engine.Content);
            BlackHole_center.Initialise();
            ParticleEffectsFore.Add(BlackHole_center);

            BlackHole_charging = engine.Content.Load<ParticleEffect>("blackhole-charging");
            BlackHole_charging.LoadContent(engine.Content);
            BlackHole_charging.Initialise();
            ParticleEffectsFore.Add(BlackHole_charging);

            BlackHole_charged = engine.Content.Load<ParticleEffect>("blackhole-charged");
            BlackHole_charged.LoadContent(engine.Content);
            BlackHole_charged.Initialise();
            ParticleEffectsFore.Add(BlackHole_charged);

            // TribalTrail is in the fore list while TribalMuzzle is in the fullbright list.
            TribalTrail = engine.Content.Load<ParticleEffect>("tribal-trail");
            TribalTrail.LoadContent(engine.Content);
            TribalTrail.Initialise();
            ParticleEffectsFore.Add(TribalTrail);

            LatchSparkle = engine.Content.Load<ParticleEffect>("latch-sparkle");
            LatchSparkle.LoadContent(engine.Content);
            LatchSparkle.Initialise();
            ParticleEffectsFore.Add(LatchSparkle);

            // The crystal effect and its explosion are both in the fore list, unlike most other
            // "deus-" effects, which are fullbright.
            DuesCrystals = engine.Content.Load<ParticleEffect>("deus-crystal");
            DuesCrystals.LoadContent(engine.Content);
            DuesCrystals.Initialise();
            ParticleEffectsFore.Add(DuesCrystals);

            DuesCrystalsExplode = engine.Content.Load<ParticleEffect>("deus-crystal-explode");
            DuesCrystalsExplode.LoadContent(engine.Content);
            DuesCrystalsExplode.Initialise();
            ParticleEffectsFore.Add(DuesCrystalsExplode);


            // Back group starts here. Add now targets ParticleEffectsBack, which ParticleUpdate
            // walks after fullbright and before fore.
            VinesObjectBreak = engine.Content.Load<ParticleEffect>("object-vinebreak");
            VinesObjectBreak.LoadContent(engine.Content);
            VinesObjectBreak.Initialise();
            ParticleEffectsBack.Add(VinesObjectBreak);

            WoodObjectBreak = engine.Content.Load<ParticleEffect>("object-woodbreak");
            WoodObjectBreak.LoadContent(engine.Content);
            WoodObjectBreak.Initialise();
            ParticleEffectsBack.Add(WoodObjectBreak);

            Jetpack_smoke = engine.Content.Load<ParticleEffect>("jetpack-smoke");
            Jetpack_smoke.LoadContent(engine.Content);
            Jetpack_smoke.Initialise();
            ParticleEffectsBack.Add(Jetpack_smoke);

            // The field Jetpack_smoke_green holds the asset loaded under the key "predator-jet".
            Jetpack_smoke_green = engine.Content.Load<ParticleEffect>("predator-jet");
            Jetpack_smoke_green.LoadContent(engine.Content);
            Jetpack_smoke_green.Initialise();
            ParticleEffectsBack.Add(Jetpack_smoke_green);

            // The GreenBlood fields load the "enemy-" assets (hit, bleed, bleed-direction,
            // explode), and the RedBlood fields below load the matching "player-" assets.
            GreenBlood = engine.Content.Load<ParticleEffect>("enemy-hit");
            GreenBlood.LoadContent(engine.Content);
            GreenBlood.Initialise();
            ParticleEffectsBack.Add(GreenBlood);

            GreenBlood_bleed = engine.Content.Load<ParticleEffect>("enemy-bleed");
            GreenBlood_bleed.LoadContent(engine.Content);
            GreenBlood_bleed.Initialise();
            ParticleEffectsBack.Add(GreenBlood_bleed);

            GreenBlood_spray = engine.Content.Load<ParticleEffect>("enemy-bleed-direction");
            GreenBlood_spray.LoadContent(engine.Content);
            GreenBlood_spray.Initialise();
            ParticleEffectsBack.Add(GreenBlood_spray);

            // RedBlood holds the asset loaded under "player-hit", and RedBlood_bleed holds
            // "player-bleed".
            RedBlood = engine.Content.Load<ParticleEffect>("player-hit");
            RedBlood.LoadContent(engine.Content);
            RedBlood.Initialise();
            ParticleEffectsBack.Add(RedBlood);

            RedBlood_bleed = engine.Content.Load<ParticleEffect>("player-bleed");
            RedBlood_bleed.LoadContent(engine.Content);
            RedBlood_bleed.Initialise();
            ParticleEffectsBack.Add(RedBlood_bleed);

            // The field PlayerDust holds the asset loaded under the key "walk-dust".
            PlayerDust = engine.Content.Load<ParticleEffect>("walk-dust");
            PlayerDust.LoadContent(engine.Content);
            PlayerDust.Initialise();
            ParticleEffectsBack.Add(PlayerDust);

            GreenBlood_explode = engine.Content.Load<ParticleEffect>("enemy-explode");
            GreenBlood_explode.LoadContent(engine.Content);
            GreenBlood_explode.Initialise();
            ParticleEffectsBack.Add(GreenBlood_explode);

            RedBlood_explode = engine.Content.Load<ParticleEffect>("player-explode");
            RedBlood_explode.LoadContent(engine.Content);
            RedBlood_explode.Initialise();
            ParticleEffectsBack.Add(RedBlood_explode);

            // The back-list environment effects start here: steam, green clouds, drip, rain and
            // gasbags. The plain Clouds effect is in the fore list.
            Steam = engine.Content.Load<ParticleEffect>("env-steam");
            Steam.LoadContent(engine.Content);
            Steam.Initialise();
            ParticleEffectsBack.Add(Steam);

            CloudsGreen = engine.Content.Load<ParticleEffect>("env-clouds-green");
            CloudsGreen.LoadContent(engine.Content);
            CloudsGreen.Initialise();
            ParticleEffectsBack.Add(CloudsGreen);

            Drip = engine.Content.Load<ParticleEffect>("env-drip");
            Drip.LoadContent(engine.Content);
            Drip.Initialise();
            ParticleEffectsBack.Add(Drip);

            PriestShield = engine.Content.Load<ParticleEffect>("priest-shield");
            PriestShield.LoadContent(engine.Content);
            PriestShield.Initialise();
            ParticleEffectsBack.Add(PriestShield);

            Rain = engine.Content.Load<ParticleEffect>("env-rain");
            Rain.LoadContent(engine.Content);
            Rain.Initialise();
            ParticleEffectsBack.Add(Rain);

            GasBags = engine.Content.Load<ParticleEffect>("env-gasbags");
            GasBags.LoadContent(engine.Content);
            GasBags.Initialise();
            ParticleEffectsBack.Add(GasBags);

            GasBagsEmit = engine.Content.Load<ParticleEffect>("gasbag_emit");
            GasBagsEmit.LoadContent(engine.Content);
            GasBagsEmit.Initialise();
            ParticleEffectsBack.Add(GasBagsEmit);

            AcidBath = engine.Content.Load<ParticleEffect>("env-acidbath");
            AcidBath.LoadContent(engine.Content);
            AcidBath.Initialise();
            ParticleEffectsBack.Add(AcidBath);

            // ForceFieldEffect loads a "deus-" asset but is added to the back list.
            ForceFieldEffect = engine.Content.Load<ParticleEffect>("deus-forcefield");
            ForceFieldEffect.LoadContent(engine.Content);
            ForceFieldEffect.Initialise();
            ParticleEffectsBack.Add(ForceFieldEffect);


            // The field EnergyFieldEffect holds the asset loaded under the key "energybeam-hold",
            // while EnergyBeam itself is in the fullbright list.
            EnergyFieldEffect = engine.Content.Load<ParticleEffect>("energybeam-hold");
            EnergyFieldEffect.LoadContent(engine.Content);
            EnergyFieldEffect.Initialise();
            ParticleEffectsBack.Add(EnergyFieldEffect);

            // MortarMuzzleBack is the one muzzle effect added to the back list.
            MortarMuzzleBack = engine.Content.Load<ParticleEffect>("mortar-muzzle-back");
            MortarMuzzleBack.LoadContent(engine.Content);
            MortarMuzzleBack.Initialise();
            ParticleEffectsBack.Add(MortarMuzzleBack);

            ObjectHit = engine.Content.Load<ParticleEffect>("object-hit");
            ObjectHit.LoadContent(engine.Content);
            ObjectHit.Initialise();
            ParticleEffectsBack.Add(ObjectHit);

            ObjectHitSmall = engine.Content.Load<ParticleEffect>("object-hit-small");
            ObjectHitSmall.LoadContent(engine.Content);
            ObjectHitSmall.Initialise();
            ParticleEffectsBack.Add(ObjectHitSmall);

            GroundHit = engine.Content.Load<ParticleEffect>("ground-hit");
            GroundHit.LoadContent(engine.Content);
            GroundHit.Initialise();
            ParticleEffectsBack.Add(GroundHit);

            ArrowHit = engine.Content.Load<ParticleEffect>("arrow_hit");
            ArrowHit.LoadContent(engine.Content);
            ArrowHit.Initialise();
            ParticleEffectsBack.Add(ArrowHit);

            // SniperFlame and FlamerSteam are back-list effects, while TorchFlame and FlamerFlame
            // are fullbright.
            SniperFlame = engine.Content.Load<ParticleEffect>("sniper-flame");
            SniperFlame.LoadContent(engine.Content);
            SniperFlame.Initialise();
            ParticleEffectsBack.Add(SniperFlame);

            FlamerSteam = engine.Content.Load<ParticleEffect>("flamer-steam");
            FlamerSteam.LoadContent(engine.Content);
            FlamerSteam.Initialise();
            ParticleEffectsBack.Add(FlamerSteam);

            FloatingDebris = engine.Content.Load<ParticleEffect>("env-floatingdebris");
            FloatingDebris.LoadContent(engine.Content);
            FloatingDebris.Initialise();
            ParticleEffectsBack.Add(FloatingDebris);


            // The last two effects go into the back list. Once EvilPlantSteam is added, all three
            // lists are filled and ParticleUpdate can be called.
            HopperEggSteam = engine.Content.Load<ParticleEffect>("hopperegg-steam");
            HopperEggSteam.LoadContent(engine.Content);
            HopperEggSteam.Initialise();
            ParticleEffectsBack.Add(HopperEggSteam);

            EvilPlantSteam = engine.Content.Load<ParticleEffect>("evilplant_steam");
            EvilPlantSteam.LoadContent(engine.Content);
            EvilPlantSteam.Initialise();
            ParticleEffectsBack.Add(EvilPlantSteam);
            

        }

    }
}
