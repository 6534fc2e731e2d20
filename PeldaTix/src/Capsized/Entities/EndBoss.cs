/*
 * A boss enemy whose Think runs each frame: it retargets the player, aims a muzzle and shield,
 * steers toward a point offset from its focus or along waypoints, and then runs one of three Stage
 * branches. Stage 0 catches nearby projectiles and fires them back or pulls the player in. Stage 1
 * keeps a Shield entity in front, fires spread volleys and summons enemies through SpawningCode.
 * Stage 2 mixes catching, a push field and charged volleys. Every timer is an absolute time
 * compared with engine.TotalSeconds, and Draw reads the same timers to pick a torso animation. Die
 * swaps the boss for an EndBossCrystal carrying Stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;

using PeldaTix.Debug.Drawing;

namespace PeldaTix.Capsized.Entities
{
	public class EndBoss : Entity
	{
		/// <summary>
		/// Absolute time. While it is still ahead, Think clears shieldon and damps velocity; once
		/// it has passed, Think sets shieldon. Pain only applies damage while this is zero or still
		/// ahead.
		/// </summary>
		public double stunnedtime;
		public double nexttrail = 0;
		public float maxleft;
		public float rotationoffset;
		public double TorsoRotation;
		/// <summary>
		/// Set three seconds after the first sighting. While it is ahead in Stage 0, the hover
		/// offset rises to -500.
		/// </summary>
		public double riseTime = 0;
		/// <summary>
		/// Divisor that turns WeaponRotation into torso tilt; 2 makes the torso turn half as far as
		/// the aim near horizontal.
		/// </summary>
		public float TorsoRotationConstant;

		CapsizedGame game;

		public Cue idleflying;
		public Cue weaponcharge;

		/// <summary>
		/// Absolute times for the next single shot and the next volley or phase change.
		/// </summary>
		double NextFire;
		double NextBurst;
		/// <summary>
		/// Angle from the focus to the boss, since atan2 takes boss minus focus. Shots therefore
		/// use negative cos and sin to travel toward the focus.
		/// </summary>
		float WeaponRotation = 0;

		Entity LastProjectile;

		SpriteEffects TorsoEffect = SpriteEffects.None;

		/// <summary>
		/// Muzzle point where shots spawn and caught projectiles are held, recomputed from
		/// TorsoRotation in Think.
		/// </summary>
		public Vector2 projPosition;
		public Vector2 spawnPosition;
		public Vector2 shieldPosition;

		public bool shieldon = false;

		PeldaTix.Debug.Drawing.LineBrush Hookline;

		/// <summary>
		/// Shots or charge ticks in the current volley; reset to 0 when the volley's limit is
		/// reached.
		/// </summary>
		public int CurrentBurst = 0;
		/// <summary>
		/// Enemies spawned in the current group. A group ends at 4, and 100 forces an immediate end
		/// when no telepoint qualifies.
		/// </summary>
		public int SpawnGroupCount = 0;
		/// <summary>
		/// Selects the Think branch: 0, 1 or 2. Any other value runs only the shared movement and
		/// effects code.
		/// </summary>
		public int Stage = 0;

		public double NextAttack;
		public double WarpTime = 0;
		public double SuckinTime = 0;
		public double NextSpawn;
		public double NextSpawnGroup;

		/// <summary>
		/// Projectiles held at projPosition. The catch loops cap it at 30, and shots are released
		/// first-in first-out from index 0.
		/// </summary>
		List<Projectile> ProjectilesCaught = new List<Projectile>();
		/// <summary>
		/// Enemies summoned by SpawningCode. OnCollide ignores them, and no new group starts while
		/// any remain.
		/// </summary>
		List<Entity> SpawnedEntities = new List<Entity>();

		/// <summary>
		/// Offset from focus that the boss steers toward. Think sets X's sign from facing and Y
		/// from stage, rise time and sight.
		/// </summary>
		Vector2 enemyoffset = new Vector2(300, -100);
		Shield ShieldEntity;

		/// <summary>
		/// While true and the enemy is seen, Think stops updating focus, shieldPosition and
		/// projPosition, freezing aim during spawning.
		/// </summary>
		bool noFocus = false;

		/// <summary>
		/// Vector2.Zero means no spawn target; any other value makes Think draw a beam from the
		/// boss to it.
		/// </summary>
		Vector2 SpawnSpot;

		/// <summary>
		/// Toggled after each Stage 2 volley, alternating a fan of small shots with a charge that
		/// ends in one large blast.
		/// </summary>
		bool FireSwitch = false;

		public Cue suck;
		public Cue push;

		public bool FirstThink = true;

		FireType gasbagexplosion;

		/// <summary>
		/// Steering forces are skipped until this time; it is set three seconds ahead after the
		/// large blast.
		/// </summary>
		double NoMovementTime = 0;

		PeldaTix.XNA.AnimatedTexture TorsoAnim;
		PeldaTix.XNA.AnimatedTexture LegsAnim;
		PeldaTix.XNA.AnimatedTexture WarpAnim;
		PeldaTix.XNA.AnimatedTexture BlastAnim;
		PeldaTix.XNA.AnimatedTexture RoundBlastAnim;

		/// <summary>
		/// Animation windows: Draw shows the blast or round-blast torso while the matching time is
		/// ahead.
		/// </summary>
		double FiringAnimation;
		double FiringAnimationRound;

		/// <summary>
		/// Registers the boss with the engine's enemy list and the game's EndBosses and Tribals,
		/// and raises tribalsNeeded, which Die balances by raising tribalsGot.
		/// </summary>
		public EndBoss(Engine engine, Entity enemy, Vector2 Position) : base()
		{
			this.engine = engine;
			this.game = (CapsizedGame)engine.Gamecode;

			this.StartPosition = Position;
			engine.Enemies.Add(this);
			game.EndBosses.Add(this);
			game.Tribals.Add(this);
			game.tribalsNeeded++;

			Classname = "EndBoss";

			DefaultTextureName = "Enemies\\" + "endboss" + "\\main";

			TorsoRotationConstant = 2.0f;

			this.enemy = enemy;

			MainTexture = engine.LevelContent.Load<Texture2D>(DefaultTextureName);

            TorsoAnim = new PeldaTix.XNA.AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1.0f);
            TorsoAnim.Load(engine.LevelContent, "Enemies\\" + "endboss" + "\\mind_idle", "Enemies\\" + "endboss" + "\\mind_idle_2", 7, 10);
            LegsAnim = new PeldaTix.XNA.AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1.0f);
            LegsAnim.Load(engine.LevelContent, "Enemies\\" + "endboss" + "\\mind_idle_legs", "Enemies\\" + "endboss" + "\\mind_idle_legs2", 7, 10);

			WarpAnim = new PeldaTix.XNA.AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1.0f);
            WarpAnim.Load(engine.LevelContent, "Enemies\\" + "endboss" + "\\mind_catch", "Enemies\\" + "endboss" + "\\mind_catch_2", 7, 10);
			
			BlastAnim = new PeldaTix.XNA.AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1.0f);
			BlastAnim.Load(engine.LevelContent, "Enemies\\" + "endboss" + "\\mind_blast", "Enemies\\" + "endboss" + "\\mind_blast_2", 7, 20);

			
			RoundBlastAnim = new PeldaTix.XNA.AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1.0f);
			RoundBlastAnim.Load(engine.LevelContent, "Enemies\\" + "endboss" + "\\mind_roundblast", "Enemies\\" + "endboss" + "\\mind_roundblast_2", 7, 10);

			// The return values are discarded; these calls only load the three gib textures into
			// engine.Content ahead of use.
			engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib1");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib2");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib3");

            // An XNA Cue can be played only once, so Think and the stage branches fetch a fresh
            // cue by the same Name whenever one has stopped.
            idleflying = engine.Sound.GetCue("deus_frozen");
            idleflying.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(idleflying);

            suck = engine.Sound.GetCue("priest_suck");
            suck.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(suck);

            push = engine.Sound.GetCue("priest_push");
            push.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(push);

			// Masses
			IgnoreGravity = true;
			MOI_Ratio = 1f;

			enemysight = 800.0f;

			// Size
			width = 200.0f;
			height = 330.0f;

			// Mass etc
			mass = 500;
			health = 1500;

			enemyoffset = new Vector2(300, -100);

			NoDisable = true;

			IgnoreGravity = true;

			ProjectilesCaught = new List<Projectile>();
			SpawnedEntities = new List<Entity>();

			Waypoints = new List<Waypoint>();

			// Draws the waypoint chain in debug mode only.
			Hookline = new PeldaTix.Debug.Drawing.LineBrush(4, new Color(new Vector4(0.29f, 0.89f, 0.89f, 0.8f)));
			Hookline.Load(engine.ScreenManager.GraphicsDevice);

			// Explosion settings passed to ProjectileExplode when the boss dies.
			gasbagexplosion.ExplodeSound = "gasbag_large";
			gasbagexplosion.explosiontype = 5;
			gasbagexplosion.expforce = 6000 * 1000;
			gasbagexplosion.expsize = 350;
			gasbagexplosion.expdamage = 50;
		}

		/// <summary>
		/// The legs always draw with the body's rotation and effects. Exactly one torso layer
		/// follows, by priority: warp or suck-in, then blast, then round blast, then idle, all
		/// rotated by TorsoRotation plus rotationoffset.
		/// </summary>
		public override void Draw(SpriteBatch SpriteBatch)
		{
			SpriteBatch.Draw(LegsAnim.Texture, Body.DrawPosition, LegsAnim.sourcerect, Color, Body.Rotation, LegsAnim.Origin, LegsAnim.Scale, effects, LegsAnim.Depth);
			
			if (WarpTime > engine.TotalSeconds || SuckinTime > engine.TotalSeconds) SpriteBatch.Draw(WarpAnim.Texture, Body.DrawPosition, WarpAnim.sourcerect, Color, (float)TorsoRotation + rotationoffset, WarpAnim.Origin, WarpAnim.Scale, TorsoEffect, WarpAnim.Depth);
			else if (FiringAnimation > engine.TotalSeconds) SpriteBatch.Draw(BlastAnim.Texture, Body.DrawPosition, BlastAnim.sourcerect, Color, (float)TorsoRotation + rotationoffset, BlastAnim.Origin, BlastAnim.Scale, TorsoEffect, BlastAnim.Depth);
			else if (FiringAnimationRound > engine.TotalSeconds) SpriteBatch.Draw(RoundBlastAnim.Texture, Body.DrawPosition, RoundBlastAnim.sourcerect, Color, (float)TorsoRotation + rotationoffset, RoundBlastAnim.Origin, RoundBlastAnim.Scale, TorsoEffect, RoundBlastAnim.Depth);
			else SpriteBatch.Draw(TorsoAnim.Texture, Body.DrawPosition, TorsoAnim.sourcerect, Color, (float)TorsoRotation + rotationoffset, TorsoAnim.Origin, TorsoAnim.Scale, TorsoEffect, TorsoAnim.Depth);
			
			if (engine.DebugMode)
			{
				// Chains line segments from the boss through each waypoint in list order.
				Vector2 prev = Body.Position;
				foreach (Waypoint w in Waypoints)
				{
					Hookline.Draw(SpriteBatch, prev, w.Body.Position);
					prev = w.Body.Position;
				}
			}
		}

		/// <summary>
		/// Records where the hit landed relative to the body for Think's blood effects, limits pain
		/// sounds to one every 3 seconds, and subtracts the full amount from health.
		/// </summary>
		public override void Pain(Vector2 Location, float amount)
		{
			if (stunnedtime != 0 && (stunnedtime < engine.TotalSeconds)) return;

			LastPainLocation = Location;
			LastPainLocationBody = Location - Body.Position;

			// Clamps the hit offset to a third of the size: width 200 gives X within ±66.7, height
			// 330 gives Y within ±110, keeping blood near the body.
			if (LastPainLocationBody.X > width / 3.0f) LastPainLocationBody.X = width / 3.0f;
			else if (LastPainLocationBody.X < -width / 3.0f) LastPainLocationBody.X = -width / 3.0f;

			if (LastPainLocationBody.Y > height / 3.0f) LastPainLocationBody.Y = height / 3.0f;
			else if (LastPainLocationBody.Y < -height / 3.0f) LastPainLocationBody.Y = -height / 3.0f;

			if (NextPainNoise < engine.TotalSeconds)
			{
				Random rnd = new Random();

				double val = rnd.NextDouble();
				// The bands cover val below 0.84; from 0.84 upward no sound plays, yet the 3
				// second cooldown still starts.
				if (val < 0.12) engine.PlayCue("deus_pain_1", engine.listener, emitter);
				else if (val < 0.24) engine.PlayCue("deus_pain_2", engine.listener, emitter);
				else if (val < 0.36) engine.PlayCue("deus_pain_3", engine.listener, emitter);
				else if (val < 0.48) engine.PlayCue("deus_pain_4", engine.listener, emitter);
				else if (val < 0.65) engine.PlayCue("deus_pain_5", engine.listener, emitter);
				else if (val < 0.84) engine.PlayCue("deus_pain_6", engine.listener, emitter);

				NextPainNoise = engine.TotalSeconds + 3;
			}

			health -= amount;
			game.GreenBlood_explode.Trigger(Location);
		}

		/// <summary>
		/// The dead flag makes repeat calls return at once, so kills, tribalsGot and the crystal
		/// spawn happen one time.
		/// </summary>
		public override void Die()
		{
			if (dead == true) return;

			game.currentKills++;
			engine.EntitiesToRemove.Add(this);

			game.ProjectileExplode(this, this, Body, null, gasbagexplosion);

			Random rnd = new Random();
			double val = rnd.NextDouble();
			if (val < 0.2) engine.PlayCue("Alien God Pre-Death_01-04", engine.listener, emitter);
			else if (val < 0.4) engine.PlayCue("Alien God Pre-Death_01-06", engine.listener, emitter);
			else if (val < 0.6) engine.PlayCue("Alien God Pre-Death-NORM_06-01", engine.listener, emitter);
			else if (val < 0.8) engine.PlayCue("Alien God Pre-Death-NORM_07-04", engine.listener, emitter);
			else engine.PlayCue("Alien God Pre-Death-NORM_08-06", engine.listener, emitter);

			game.EndBosses.Remove(this);
			game.Tribals.Remove(this);
			game.tribalsGot++;

			// Both the spawnpoint and the crystal land within ±60 units of the body on each axis.
			engine.AddEntity(new Spawnpoint(engine, Body.Position + new Vector2(Engine.RandomBetween(-60, 60), Engine.RandomBetween(-60, 60)), "2"));


			EndBossCrystal cr = new EndBossCrystal(engine, Body.Position + new Vector2(Engine.RandomBetween(-60, 60), Engine.RandomBetween(-60, 60)), Stage);
			engine.AddEntity(cr);
			// A strong upward force launches the crystal. Adding it to EndBosses keeps an entry in
			// that list after the boss removes itself.
			cr.Body.ApplyForce(new Vector2(0, -5000 * 1000));
			cr.effects =effects ;
			game.EndBosses.Add(cr);

			// Caught projectiles are killed rather than left floating at the muzzle.
			if (ProjectilesCaught.Count > 0)
			{
				for (int i = 0; i < ProjectilesCaught.Count; i++)
				{
					ProjectilesCaught[i].Die();
				}

				ProjectilesCaught.Clear();
			}

			// Stop sounds
			if (suck.IsPlaying) suck.Stop(AudioStopOptions.Immediate);
			if (push.IsPlaying) push.Stop(AudioStopOptions.Immediate);
			if (idleflying.IsPlaying) idleflying.Stop(AudioStopOptions.Immediate);

			if (weaponcharge != null)
			{
				if (weaponcharge.IsPlaying) weaponcharge.Stop(AudioStopOptions.Immediate);
			}

			// Remove any shields currently out
			if (ShieldEntity != null) engine.EntitiesToRemove.Add(ShieldEntity);

			game.BunchOGibs(this);

			// Two extra gibs start at random points inside the body box, with random sideways
			// speed and a fixed upward launch.
			game.AddEnemyGib(this, "_gib4", new Vector2(Body.Position.X + Engine.RandomBetween(-width / 2.0f, width / 2.0f), Body.Position.Y + Engine.RandomBetween(-height / 2.0f, height / 2.0f)), new Vector2(Engine.RandomBetween(-150 * 1000 * 2, 150 * 1000 * 2), -550 * 1000 * 2), 0.5f, 0.1f, 75, true);
			game.AddEnemyGib(this, "_gib5", new Vector2(Body.Position.X + Engine.RandomBetween(-width / 2.0f, width / 2.0f), Body.Position.Y + Engine.RandomBetween(-height / 2.0f, height / 2.0f)), new Vector2(Engine.RandomBetween(-150 * 1000 * 2, 150 * 1000 * 2), -550 * 1000 * 2), 0.5f, 0.1f, 75, true);

			dead = true;
		}

		/// <summary>
		/// Returning false skips the contact: static bodies, Cat9 geoms (Think puts the boss in
		/// Cat9) and the boss's own summoned enemies pass through. A non-null Tag is cast to
		/// Entity.
		/// </summary>
		public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
		{
			if (geom2.Body.IsStatic) return (false);
			if (geom2.CollisionCategories == CollisionCategory.Cat9) return false;
			if (geom2.Body.Tag != null)
			{
				Entity hit = (Entity)geom2.Body.Tag;
				if (SpawnedEntities.Contains(hit)) return false;
			}

			return (true);
		}

		/// <summary>
		/// Per-frame logic. Aiming, death check, effects, animation and movement always run; the
		/// stage branch at the end only runs once the enemy has been seen and is alive.
		/// </summary>
		public override void Think()
		{
			// The target is reset to player one every frame, whatever enemy the constructor
			// received.
			enemy = game.Player1Ent;
			enemydistance = this.Body.Position - enemy.Body.Position;

			if (!noFocus || !SeesEnemy)
			{
				focus = enemy.Body.Position;
				// Places the shield 150 units from the boss toward the focus. This uses the
				// previous frame's WeaponRotation, because the angle is recomputed below.
				shieldPosition = Body.Position - (150 * new Vector2((float)Math.Cos(WeaponRotation), (float)Math.Sin(WeaponRotation)));

				float offsety = -100;
				if (TorsoEffect == SpriteEffects.FlipVertically) offsety = 100;
				// The muzzle sits at (-225, ±100) rotated by the torso. The Y sign follows
				// TorsoEffect so it stays on the same visual side when the torso is flipped.
				projPosition = Body.Position + Vector2.Transform(new Vector2(-225, offsety), Matrix.CreateRotationZ((float)TorsoRotation));
			}

			WeaponRotation = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);

			// In stages after 0 a resurrect cue plays once, on the first Think call.
			if (Stage != 0)
			{
				if (FirstThink)
				{
					Random rnd = new Random();
					double val = rnd.NextDouble();
					if (val < 0.25) engine.PlayCue("Alien God Resurrect 1", engine.listener, emitter);
					else if (val < 0.5) engine.PlayCue("Alien God Resurrect 2", engine.listener, emitter);
					else if (val < 0.75) engine.PlayCue("Alien God Resurrect 3", engine.listener, emitter);
					else engine.PlayCue("Alien God Resurrect 4", engine.listener, emitter);

					FirstThink = false;
				}
			}

			if (Stage == 1)
			{
				// The shield is created on the first Stage 1 frame, then repositioned and turned
				// to WeaponRotation on each later frame.
				if (ShieldEntity == null)
				{
					ShieldEntity = new Shield(engine, shieldPosition);
					engine.AddEntity(ShieldEntity);
				}
				else
				{
					ShieldEntity.Body.Position = shieldPosition;
					ShieldEntity.Body.Rotation = WeaponRotation;

					ProjectMercury.Emitters.ConeEmitter d = game.DuesShieldBlock["dirctional shield"] as ProjectMercury.Emitters.ConeEmitter;
					// Adding π points the cone from the boss toward the focus.
					d.Direction = WeaponRotation + (float)Math.PI;

					if (!ShieldEntity.noprojectiles) game.DuesShieldBlock.Trigger(this.Body.Position);

				}
			}

			// Near horizontal-right the torso tilts half the aim: 0.8 rad gives 0.4. Past ±π/2 it
			// stays near ±π: 2.6 gives π - (π - 2.6)/2 ≈ 2.87, and -2.6 gives about -2.87.
			if (WeaponRotation <= 0 && WeaponRotation >= -(Math.PI / 2)) TorsoRotation = (WeaponRotation / TorsoRotationConstant);
			else if (WeaponRotation < (Math.PI / 2) && WeaponRotation > 0) TorsoRotation = (WeaponRotation / TorsoRotationConstant);
			else if (WeaponRotation < (Math.PI) && WeaponRotation > (Math.PI / 2)) TorsoRotation = Math.PI - ((Math.PI - WeaponRotation) / TorsoRotationConstant);
			else TorsoRotation = (-Math.PI) + ((Math.PI + WeaponRotation) / TorsoRotationConstant);

			// Death is checked after aiming but before any effects or attacks, and Think ends that
			// frame.
			if (health <= 0)
			{
				Die();
				return;
			}

			Geom.CollisionCategories = CollisionCategory.Cat9;

			// Blood shows only inside the 3 second pain-noise window. A recorded direction sprays
			// a cone; otherwise a bleed particle is rate-limited by nextbloodparticle.
			if (LastPainLocationBody != Vector2.Zero && NextPainNoise > engine.TotalSeconds)
			{
				if (LastPainDirection != 0f)
				{
					ProjectMercury.Emitters.ConeEmitter d = game.GreenBlood_spray["Emitter02"] as ProjectMercury.Emitters.ConeEmitter;
					d.Direction = LastPainDirection;

					game.GreenBlood_spray.Trigger(Body.Position + LastPainLocationBody);
				}
				else
				{
					if (nextbloodparticle < engine.TotalSeconds) game.GreenBlood_bleed.Trigger(Body.Position + LastPainLocationBody);
					nextbloodparticle += 0.05f;
				}
			}
			else LastPainDirection = 0f;

			if (!idleflying.IsPlaying)
			{
				idleflying = engine.Sound.GetCue(idleflying.Name);
				idleflying.Apply3D(engine.listener, emitter);
				idleflying.Play();
			}
			idleflying.Apply3D(engine.listener, emitter);

			// On the frame shieldon switches on, a break sound plays and a catching phase of 2.3
			// to 5.3 seconds begins via WarpTime.
			if (stunnedtime < engine.TotalSeconds)
			{
				if (shieldon == false)
				{
					engine.PlayCue("deus_break", engine.listener, emitter);
					WarpTime = engine.TotalSeconds + Engine.RandomBetween(2.3f, 5.3f);
				}
				shieldon = true;
			}
			else
			{
				shieldon = false;
				Body.LinearVelocity = Body.LinearVelocity * 0.95f;
			}

			if (TorsoAnim.IsPaused) TorsoAnim.Play();
            TorsoAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            if (LegsAnim.IsPaused) LegsAnim.Play();
            LegsAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

			if (WarpTime > engine.TotalSeconds || SuckinTime > engine.TotalSeconds)
			{
				if (WarpAnim.IsPaused) WarpAnim.Play();
                WarpAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
			}
			else WarpAnim.Frame = 0;

			if (FiringAnimation > engine.TotalSeconds)
			{
				if (BlastAnim.IsPaused) BlastAnim.Play();
                BlastAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
			}
			else BlastAnim.Frame = 0;

			if (FiringAnimationRound > engine.TotalSeconds)
			{
				if (RoundBlastAnim.IsPaused) RoundBlastAnim.Play();
                RoundBlastAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
			}
			else RoundBlastAnim.Frame = 0;

			// Faces the focus: when it is to the right, the legs draw unflipped, the torso flips
			// vertically and the hover point sits 350 units left of the focus.
			if (Body.Position.X < focus.X)
			{
				effects = SpriteEffects.None;
				TorsoEffect = SpriteEffects.FlipVertically;
				enemyoffset.X = -350;
			}
			else
			{
				effects = SpriteEffects.FlipHorizontally;
				TorsoEffect = SpriteEffects.None;
				enemyoffset.X = 350;
			}

			if (Stage == 0 && (riseTime > engine.TotalSeconds)) enemyoffset.Y = -500;
			else if (SeesEnemy) enemyoffset.Y = -100;
			else enemyoffset.Y = 30;


			Geom.CollisionCategories = CollisionCategory.Cat9;

			// Caps each velocity axis at ±800 independently.
			if (Body.LinearVelocity.X > 800) Body.LinearVelocity.X = 800;
			if (Body.LinearVelocity.Y > 800) Body.LinearVelocity.Y = 800;

			if (Body.LinearVelocity.X < -800) Body.LinearVelocity.X = -800;
			if (Body.LinearVelocity.Y < -800) Body.LinearVelocity.Y = -800;

			// Until first sighting, everything below is skipped unless the player is within 1200
			// units. On sighting, firing and spawning wait 4 seconds, the rise lasts 3 and the
			// player shakes for 2.
			if (!seenEnemy)
			{
				if (Vector2.Distance(Body.Position, enemy.Body.Position) > 1200f) return;

				NextFire = engine.TotalSeconds + 4;
				NextSpawnGroup = engine.TotalSeconds + 4;
				riseTime = engine.TotalSeconds + 3;

				((Player) enemy).ShakeTime = engine.TotalSeconds + 2;

				seenEnemy = true;

				if (Stage == 0) engine.PlayCue("deus_reveal1", engine.listener, emitter);
				else engine.PlayCue("deus_reveal_norock", engine.listener, emitter);
			}

			// Runs the waypoint search at most every 0.05 seconds rather than every frame.
			if (NextAICheck < engine.TotalSeconds)
			{
				focus_angle = WeaponRotation;
				FindWaypoints();
				NextAICheck = engine.TotalSeconds + 0.05f;
			}

			// Steers with a fixed 500000 force, either toward focus plus enemyoffset or toward the
			// current waypoint.
			if (NoMovementTime < engine.TotalSeconds)
			{
				if (CurrentWaypoint == null) Body.ApplyForce(500000 * Vector2.Normalize((focus + enemyoffset) - Body.Position));
				else
				{
					// A waypoint counts as reached within 100 units. The next one is taken only if
					// more than one remain; otherwise steering falls back to the hover point.
					if (Vector2.Distance(CurrentWaypoint.Body.Position, Body.Position) < 100f)
					{
						Waypoints.Remove(CurrentWaypoint);
						if (Waypoints.Count > 1) CurrentWaypoint = Waypoints[0];
						else CurrentWaypoint = null;
					}

					if (CurrentWaypoint == null) Body.ApplyForce(500000 * Vector2.Normalize((focus + enemyoffset) - Body.Position));
					else Body.ApplyForce(500000 * Vector2.Normalize(CurrentWaypoint.Body.Position - Body.Position));
				}
			}

			// Holds caught projectiles near the muzzle: pulls with 2000 times their mass, damps
			// speed by 5% a frame and snaps any that drift beyond 300 units back onto that radius.
			foreach (Projectile pr in ProjectilesCaught)
			{
				pr.Body.ApplyForce(Vector2.Normalize(projPosition - pr.Body.Position) * pr.Body.Mass * 2000.0f);
				pr.Body.LinearVelocity = pr.Body.LinearVelocity * 0.95f;

				Vector2 vec = projPosition - pr.Body.Position;
				if (vec.Length() > 300.0f) pr.Body.Position = projPosition + (Vector2.Normalize(projPosition - pr.Body.Position) * 300.0f);
			}

			// Summoned enemies that go offscreen are killed, and dead ones leave the list, which
			// lets SpawningCode start a new group.
			for(int i = 0; i < SpawnedEntities.Count; i++)
			{
				if (SpawnedEntities[i].Offscreen) SpawnedEntities[i].Die();
				if (SpawnedEntities[i].dead) SpawnedEntities.Remove(SpawnedEntities[i]);
			}

			if (SpawnSpot != Vector2.Zero)
			{
				ProjectMercury.Emitters.LineEmitter d = game.DuesBeam["laser"] as ProjectMercury.Emitters.LineEmitter;
				d.Angle = (float)Math.Atan2(Body.Position.Y - SpawnSpot.Y, Body.Position.X - SpawnSpot.X);
				d.Length = (Body.Position - SpawnSpot).Length();
				// One particle per 5 units of beam: a 400 unit beam releases 80. The trigger sits
				// at the beam's midpoint.
				d.ReleaseQuantity = (int)(d.Length / 5.0f);

				game.DuesBeam.Trigger(Body.Position + ((SpawnSpot - Body.Position) / 2));
			}

			// The suck cue stops when the catching phase ends; the push cue stops when shieldon is
			// off.
			if (WarpTime < engine.TotalSeconds && suck.IsPlaying) suck.Stop(AudioStopOptions.Immediate);
			if (!shieldon && push.IsPlaying) push.Stop(AudioStopOptions.Immediate);

			if (enemy.dead) return;

			// Stage 0
			if (Stage == 0)
			{
				if (!SeesEnemy) return;

				// Catching phase: the boss jitters in place, and projectiles within 600 of the
				// muzzle are pulled in with force scaled by 1 - length/1000. At 500 units that is
				// 25000 for mass under 10 and 100000 otherwise.
				if (WarpTime > engine.TotalSeconds)
				{
					noprojectiles = true;

					Body.LinearVelocity = Body.LinearVelocity * 0.4f;
					Body.ApplyForce(new Vector2(Engine.RandomBetween(-4 * 1000 * 1000, 4 * 1000 * 1000), Engine.RandomBetween(-4 * 1000 * 1000, 4 * 1000 * 1000)));

					game.DuesShotGrab.Trigger(projPosition);

					if (!suck.IsPlaying)
					{
						suck = engine.Sound.GetCue(suck.Name);
						suck.Apply3D(engine.listener, emitter);
						suck.Play();
					}

					for (int i = 0; i < game.Projectiles.Count; i++)
					{
						Vector2 vec = game.Projectiles[i].Body.Position - projPosition;
						float length = vec.Length();

						// Projectiles with no WeaponType, from the Immolator, already caught or
						// hooks are left alone.
						if (length < 600 && game.Projectiles[i].WeaponType != null && game.Projectiles[i].WeaponType.Name != "Immolator" && !ProjectilesCaught.Contains(game.Projectiles[i]) && !game.Projectiles[i].firetype.isHook)
						{
							if (game.Projectiles[i].Body.Mass < 10) game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(projPosition - game.Projectiles[i].Body.Position) * 50000 * (1 - (length / 1000)));
							else game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(projPosition - game.Projectiles[i].Body.Position) * 200000 * (1 - (length / 1000)));

							// noShielding projectiles are destroyed instead of caught. Others
							// inside 200 units are caught while fewer than 30 are held, given 10
							// more seconds of life, credited to the boss and stopped.
							if (game.Projectiles[i].firetype.noShielding) game.Projectiles[i].Die();
							else if (length < 200)
							{
								if (ProjectilesCaught.Count < 30)
								{
									game.Projectiles[i].lifetime = engine.TotalSeconds + 10;
									game.Projectiles[i].Attacker = this;
									game.Projectiles[i].Body.LinearVelocity = Vector2.Zero;
									ProjectilesCaught.Add(game.Projectiles[i]);
								}
							}
						}
					}
				}
				else if (SuckinTime > engine.TotalSeconds)
				{


					for (int i = 0; i < game.Projectiles.Count; i++)
					{
						Vector2 vec = game.Projectiles[i].Body.Position - Body.Position;
						float length = vec.Length();

						if (length < 600 && game.Projectiles[i].WeaponType != null && game.Projectiles[i].WeaponType.Name != "Immolator" && !game.Projectiles[i].firetype.isHook)
						{
							if (game.Projectiles[i].firetype.noShielding) game.Projectiles[i].Die();
							else if (game.Projectiles[i].Body.Mass < 10) game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(game.Projectiles[i].Body.Position - projPosition) * 50000 * (1 - (length / 1000)));
							else game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(game.Projectiles[i].Body.Position - projPosition) * 200000 * (1 - (length / 1000)));
						}
					}


					// Reaching within 240 units throws the player back with a large force, deals
					// 10 pain and ends the phase at once.
					if (enemydistance.Length() < 240)
					{
						enemy.Body.ApplyForce(Vector2.Normalize(enemy.Body.Position - projPosition) * 10 * 1000 * 1000);
						enemy.Pain(Body.Position, 10);

						SuckinTime = 0;
					}
					else
					{
						Body.LinearVelocity = Body.LinearVelocity * 0.4f;

						game.DuesGrabPlayer.Trigger(enemy.Body.Position);
						enemy.Body.ApplyForce(Vector2.Normalize(projPosition - enemy.Body.Position) * 300 * 1000);
					}
				}
				else if (NextBurst < engine.TotalSeconds)
				{
					noprojectiles = false;
					if (ProjectilesCaught.Count > 0)
					{
						if (NextFire < engine.TotalSeconds)
						{
							Projectile pr = ProjectilesCaught[0];

							pr.Body.Rotation = WeaponRotation + Engine.RandomBetween(-0.15f, 0.15f);
							pr.Body.ApplyForce(new Vector2((float)Math.Cos(pr.Body.Rotation) * -pr.firetype.fireforce, (float)Math.Sin(pr.Body.Rotation) * -pr.firetype.fireforce));

							NextFire = engine.TotalSeconds + 0.1f;

							ProjectilesCaught.RemoveAt(0);
						}
					}
					else if (CurrentBurst < 6)
					{
						if (NextFire < engine.TotalSeconds)
						{
							LastProjectile = new Capsized.Entities.GreenBlastSmall(engine, enemy, projPosition, false);
							engine.AddEntity(LastProjectile);
							LastProjectile.Body.Rotation = WeaponRotation;
							LastProjectile.Body.ApplyForce(new Vector2((float)Math.Cos(LastProjectile.Body.Rotation) * -700 * 1000, (float)Math.Sin(LastProjectile.Body.Rotation) * -700 * 1000));

							NextFire = engine.TotalSeconds + 0.7;
							engine.PlayCue("deus_weapon_fire", engine.listener, emitter);

							CurrentBurst++;

							FiringAnimation = engine.TotalSeconds + 0.8f;
						}
					}
					else
					{
						// After the sixth shot NextBurst lies one second ahead, so the next frame
						// takes the branch below and starts a new phase at once.
						CurrentBurst = 0;
						NextBurst = engine.TotalSeconds + 1;
					}
				}
				else
				{
					// Picks catching or suck-in with equal odds for 2 to 5 seconds. Zeroing
					// NextBurst sends control back to the attack branch when that phase ends.
					Random rnd = new Random();
					double val = rnd.NextDouble();
					if (val < 0.5)
					{
						WarpTime = engine.TotalSeconds + Engine.RandomBetween(2, 5);
					}
					else
					{
						SuckinTime = engine.TotalSeconds + Engine.RandomBetween(2, 5);
					}

					NextBurst = 0;
				}
			}

			// Stage 1
			else if (Stage == 1)
			{
				// When a spawn group is due, volleys are pushed 5 seconds out on every frame
				// SpawningCode runs, so spawning and firing don't overlap.
				if (NextSpawnGroup < engine.TotalSeconds)
				{
					NextBurst = engine.TotalSeconds + 5;
					SpawningCode();
				}
				else if (NextBurst < engine.TotalSeconds)
				{
					// Renewed each frame of a volley, so the next spawn group comes 5 seconds
					// after the volley's last frame.
					NextSpawnGroup = engine.TotalSeconds + 5;
					SpawnSpot = Vector2.Zero;
					if (!SeesEnemy) return;

					// Twelve shots 0.3 seconds apart with ±0.6 rad spread. The shield stops
					// absorbing during the volley, and a 10 second pause follows.
					if (CurrentBurst < 12)
					{
						ShieldEntity.noprojectiles = true;

						if (SeesEnemy && NextFire < engine.TotalSeconds)
						{
							LastProjectile = new Capsized.Entities.GreenBlastSmall(engine, enemy, projPosition, false);
							engine.AddEntity(LastProjectile);
							LastProjectile.Body.Rotation = WeaponRotation + Engine.RandomBetween(-0.6f, 0.6f);
							LastProjectile.Body.ApplyForce(new Vector2((float)Math.Cos(LastProjectile.Body.Rotation) * -700 * 1000, (float)Math.Sin(LastProjectile.Body.Rotation) * -700 * 1000));

							NextFire = engine.TotalSeconds + 0.3f;
							engine.PlayCue("deus_weapon_fire", engine.listener, emitter);

							CurrentBurst++;

							FiringAnimation = engine.TotalSeconds + 0.4f;
						}
					}
					else
					{
						CurrentBurst = 0;
						NextBurst = engine.TotalSeconds + 10;
					}
				}
				else
				{
					ShieldEntity.noprojectiles = false;
					noFocus = false;
				}
			}

			// Stage 2
			else if (Stage == 2)
			{
				// Out of sight, Stage 2 only keeps spawning; all attacks need the enemy in view.
				if (!SeesEnemy)
				{
					if (NextSpawnGroup < engine.TotalSeconds) SpawningCode();
					return;
				}
				noFocus = false;
				SpawnSpot = Vector2.Zero;

				// Same catching as Stage 0, except caught projectiles keep their velocity.
				if (WarpTime > engine.TotalSeconds)
				{
					noprojectiles = true;
					Body.LinearVelocity = Body.LinearVelocity * 0.4f;
					Body.ApplyForce(new Vector2(Engine.RandomBetween(-4 * 1000 * 1000, 4 * 1000 * 1000), Engine.RandomBetween(-4 * 1000 * 1000, 4 * 1000 * 1000)));

					game.DuesShotGrab.Trigger(projPosition);

					if (!suck.IsPlaying)
					{
						suck = engine.Sound.GetCue(suck.Name);
						suck.Apply3D(engine.listener, emitter);
						suck.Play();
					}

					for (int i = 0; i < game.Projectiles.Count; i++)
					{
						Vector2 vec = game.Projectiles[i].Body.Position - projPosition;
						float length = vec.Length();

						if (length < 600 && game.Projectiles[i].WeaponType != null && game.Projectiles[i].WeaponType.Name != "Immolator" && !ProjectilesCaught.Contains(game.Projectiles[i]) && !game.Projectiles[i].firetype.isHook)
						{
							if (game.Projectiles[i].Body.Mass < 10) game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(projPosition - game.Projectiles[i].Body.Position) * 50000 * (1 - (length / 1000)));
							else game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(projPosition - game.Projectiles[i].Body.Position) * 200000 * (1 - (length / 1000)));

							if (game.Projectiles[i].firetype.noShielding) game.Projectiles[i].Die();
							else if (length < 200)
							{
								if (ProjectilesCaught.Count < 30)
								{
									game.Projectiles[i].lifetime = engine.TotalSeconds + 10;
									game.Projectiles[i].Attacker = this;
									ProjectilesCaught.Add(game.Projectiles[i]);
								}
							}
						}
					}
				}
				else if (shieldon)
				{
					noprojectiles = true;

					game.DeusShield.Trigger(this.Body.Position);
					if (!push.IsPlaying)
					{
						push = engine.Sound.GetCue(push.Name);
						push.Apply3D(engine.listener, emitter);
						push.Play();
					}
					else push.Apply3D(engine.listener, emitter);

					for (int i = 0; i < game.Projectiles.Count; i++)
					{
						float length = (game.Projectiles[i].Body.Position - this.Body.Position).Length();
						if (length < 400 && game.Projectiles[i].WeaponType != null && !game.Projectiles[i].firetype.isHook && !ProjectilesCaught.Contains(game.Projectiles[i]))
						{
							if (game.Projectiles[i].firetype.noShielding) game.Projectiles[i].Die();
							else if (game.Projectiles[i].Body.Mass < 10) game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(game.Projectiles[i].Body.Position - this.Body.Position) * 50000 * (1 - (length / 1000)));
							else game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(game.Projectiles[i].Body.Position - this.Body.Position) * 200000 * (1 - (length / 1000)));
						}
					}

					// Each returned projectile also pushes the next volley 2.3 to 5.3 seconds out.
					if (ProjectilesCaught.Count > 0)
					{
						if (NextFire < engine.TotalSeconds)
						{
							Projectile pr = ProjectilesCaught[0];

							pr.Body.Rotation = WeaponRotation + Engine.RandomBetween(-0.15f, 0.15f);
							pr.Body.ApplyForce(new Vector2((float)Math.Cos(pr.Body.Rotation) * -pr.firetype.fireforce, (float)Math.Sin(pr.Body.Rotation) * -pr.firetype.fireforce));

							NextFire = engine.TotalSeconds + 0.1f;
							NextBurst = engine.TotalSeconds + Engine.RandomBetween(2.3f, 5.3f);

							ProjectilesCaught.RemoveAt(0);
						}
					}
					else if (NextBurst < engine.TotalSeconds)
					{
						Body.LinearVelocity = Body.LinearVelocity * 0.85f;

						if (CurrentBurst < 12)
						{
							if (NextFire < engine.TotalSeconds)
							{
								// Fan volley: 12 shots 0.1 seconds apart, angled WeaponRotation +
								// 0.2 × CurrentBurst - 1, sweeping from -1 rad at shot 0 to +1.2
								// rad at shot 11.
								if (FireSwitch)
								{
									LastProjectile = new Capsized.Entities.GreenBlastSmall(engine, enemy, projPosition, false);
									engine.AddEntity(LastProjectile);
									LastProjectile.Body.Rotation = WeaponRotation + ((0.2f * (float)CurrentBurst) - 1);
									LastProjectile.Body.ApplyForce(new Vector2((float)Math.Cos(LastProjectile.Body.Rotation) * -700 * 1000, (float)Math.Sin(LastProjectile.Body.Rotation) * -700 * 1000));

									NextFire = engine.TotalSeconds + 0.1;
									engine.PlayCue("deus_weapon_fire", engine.listener, emitter);

									CurrentBurst++;

									FiringAnimationRound = engine.TotalSeconds + 0.2f;
								}
								else
								{
									CurrentBurst++;
									if (CurrentBurst == 1)
									{
										if (weaponcharge == null)
										{
											weaponcharge = engine.Sound.GetCue("deus_weapon_charge");
											weaponcharge.Apply3D(engine.listener, emitter);
											weaponcharge.Play();
										}
									}
									else if (CurrentBurst == 12)
									{
										LastProjectile = new Capsized.Entities.GreenBlast(engine, enemy, projPosition);
										engine.AddEntity(LastProjectile);
										LastProjectile.Body.Rotation = WeaponRotation;
										LastProjectile.Body.ApplyForce(new Vector2((float)Math.Cos(LastProjectile.Body.Rotation) * -800 * 1000, (float)Math.Sin(LastProjectile.Body.Rotation) * -800 * 1000));


										engine.PlayCue("deus_weapon_fire", engine.listener, emitter);

										if (weaponcharge != null)
										{
											weaponcharge.Stop(AudioStopOptions.Immediate);
											weaponcharge = null;
										}

										FiringAnimation = engine.TotalSeconds + 0.9f;
										NoMovementTime = engine.TotalSeconds + 3;
									}

									NextFire = engine.TotalSeconds + 0.1;

									game.DeusAttackTrail.Trigger(projPosition);
								}
							}
						}
						else
						{
							// Each finished volley flips to the other kind and waits 0.8 to 2.3
							// seconds.
							FireSwitch = !FireSwitch;

							CurrentBurst = 0;
							NextBurst = engine.TotalSeconds + Engine.RandomBetween(0.8f, 2.3f);
						}
					}
				}
				else noprojectiles = false;
			}
		}

		/// <summary>
		/// Runs one spawn group, one call per frame: up to 4 enemies, 1.5 seconds apart, at
		/// telepoints near the player. Afterwards the next group waits 10 seconds.
		/// </summary>
		public void SpawningCode()
		{
			// A new group can't begin while enemies from an earlier group remain.
			if (SpawnGroupCount == 0 && SpawnedEntities.Count > 0) return;

			if (SpawnGroupCount >= 4)
			{
				// Once 4 have spawned, or 100 was set for lack of a spot, the group ends when
				// NextSpawn passes, clearing the beam and scheduling the next group.
				if (NextSpawn < engine.TotalSeconds)
				{
					SpawnGroupCount = 0;
					SpawnSpot = Vector2.Zero;
					NextSpawnGroup = engine.TotalSeconds + 10;
				}
			}
			else
			{
				// While a group is open the boss slows to 25% speed, its aim freezes, and summoned
				// enemies are held still.
				Body.LinearVelocity = Body.LinearVelocity * 0.25f;
				noFocus = true;
				foreach (Entity e in SpawnedEntities) e.Body.LinearVelocity = Vector2.Zero;

				if (NextSpawn < engine.TotalSeconds)
				{
					Random rnd = new Random();
					double val = rnd.NextDouble();

					SpawnSpot = Vector2.Zero;

					// A telepoint qualifies within 600 units of the player when no summoned enemy
					// is within 200 of it or of the player. The last qualifying one in the list
					// wins.
					foreach (Telepoint t in game.Telepoints)
					{
						if (Vector2.Distance(enemy.Body.Position, t.Body.Position) < 600)
						{
							bool alreadySpawned = false;
							foreach (Entity e in SpawnedEntities)
							{
								if (Vector2.Distance(e.Body.Position, enemy.Body.Position) < 200) alreadySpawned = true;
								if (Vector2.Distance(e.Body.Position, t.Body.Position) < 200) alreadySpawned = true;
							}

							if (!alreadySpawned) SpawnSpot = t.Body.Position;
						}
					}

					// With no spot, 100 plus a zero NextSpawn ends the group on the next call.
					if (SpawnSpot == Vector2.Zero)
					{
						SpawnGroupCount = 100;
						NextSpawn = 0;
						return;
					}

					game.Heavyguard_teleport.Trigger(SpawnSpot);

					Entity en;

					// Type odds: 20% each for Floater, Sniper, Predator and SpitFloater, then 10%
					// each for the two Tribal variants.
					if (val < 0.2) en = new Capsized.Entities.Floater(engine, enemy, SpawnSpot, "", 0);
					else if (val < 0.4) en = new Capsized.Entities.Sniper(engine, enemy, SpawnSpot, "", 0);
					else if (val < 0.6) en = new Capsized.Entities.Predator(engine, SpawnSpot, 0);
					else if (val < 0.8) en = new Capsized.Entities.SpitFloater(engine, enemy, SpawnSpot, "", focus_angle);
					else if (val < 0.9) en = new Capsized.Entities.Tribal(engine, SpawnSpot, "", 0);
					else en = new Capsized.Entities.Tribal(engine, SpawnSpot, "2", 0);

					engine.AddEntity(en);
					SpawnedEntities.Add(en);

					SpawnGroupCount++;
					NextSpawn = engine.TotalSeconds + 1.5;
				}
			}
		}
	}
}
