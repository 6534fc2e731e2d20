/*
 * An enemy that hovers, ignoring gravity, and hunts whichever player findenemy picks. While
 * walking its waypoints it fires small green blasts, and now and then it enters a timed warp
 * phase. During a warp it cannot be hurt, pulls nearby bodies and projectiles toward itself,
 * damages Wood entities and catches up to 30 projectiles, which it later throws back one by one.
 * The constructor registers it in the engine and game lists, and Die takes it out again and
 * updates the level counters. Think runs every frame and drives all of this through shared timers
 * compared against engine.TotalSeconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using PeldaTix.XNA;
using PeldaTix.Debug.Drawing;
using PeldaTix.Properties;

namespace PeldaTix.Capsized.Entities
{
    public class Priest : Entity
    {
        /// <summary>
        /// Cached cast of engine.Gamecode, so the game lists and effects can be reached without
        /// casting each frame.
        /// </summary>
        CapsizedGame game;
        /// <summary>
        /// Engine time after which a new warp phase may start; it is set on first sighting and
        /// after each warp begins.
        /// </summary>
        double NextAttack;
        /// <summary>
        /// Engine time gate shared by both kinds of firing: re-throwing caught projectiles every
        /// 0.1 s and spawning its own blast every 1.5 s.
        /// </summary>
        double NextSpawn;
        /// <summary>
        /// Cooldown for contact damage, so a player within 175 units is hurt at most every 0.5 s.
        /// </summary>
        double NextPain;
        /// <summary>
        /// Engine time at which the current warp ends; while it lies in the future the priest is in
        /// its warp phase and ignores Pain.
        /// </summary>
        public double WarpTime;
        /// <summary>
        /// Light that follows the priest during a warp and is resized there; its enabled state also
        /// marks the first frame after a warp ends.
        /// </summary>
        Light WarpLight;
        AnimatedTexture MainAnim, WarpAnim;
        /// <summary>
        /// Angle from the focus point to the priest, so the focus lies in the opposite direction;
        /// the firing code negates cos and sin to shoot toward the focus.
        /// </summary>
        float WeaponRotation;
        /// <summary>
        /// Most recent blast this priest spawned, kept so the warp pull skips it; while it is null
        /// the pull loop moves no bodies.
        /// </summary>
        Entity LastProjectile;
        /// <summary>
        /// Looping sound cues that Think keeps placed in 3D space; they are stopped when the priest
        /// dies.
        /// </summary>
        public Cue push;
        public Cue suck;

        /// <summary>
        /// Only used in debug mode, to draw the path through the current waypoints.
        /// </summary>
        LineBrush Hookline;

        /// <summary>
        /// Projectiles caught during a warp and held on a leash around the priest, released oldest
        /// first.
        /// </summary>
        List<Projectile> ProjectilesCaught;

        /// <summary>
        /// Priest position captured at the start of Think, used as the anchor for catching and
        /// tethering projectiles.
        /// </summary>
        Vector2 projPosition;

        public Priest(Engine engine, Entity enemy, Vector2 Position)
        {
            // Besides setting up the body and assets, this registers the priest with the engine
            // enemy list and the game's Priests and Tribals lists, and raises tribalsNeeded; Die
            // reverses the list entries.
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            engine.Enemies.Add(this);

            
            game.Priests.Add(this);
            game.Tribals.Add(this);
            game.tribalsNeeded++;

            Classname = "Priest";

            DefaultTextureName = @"Enemies\priest\main";
            this.enemy = enemy;

            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);


            MainAnim = new AnimatedTexture(Vector2.Zero, 0, 1f, 1);
            MainAnim.Load(engine.Content, @"Enemies\priest\priest-idle", 8, 15);
            WarpAnim = new AnimatedTexture(Vector2.Zero, 0, 1f, 1);
            WarpAnim.Load(engine.Content, @"Enemies\priest\priest-warp", 10, 15);

            // The warp light starts at full size but is kept disabled until a warp begins.
            WarpLight = new Light(engine, Position, 200, 200, 0, new Color(1f, 1f, 1f, 1f));
            engine.AddEntity(WarpLight);
            WarpLight.disabled = true;

            focusOffset = new Vector2(0f, 0f);

            // The three gib textures are loaded now so they already sit in the content cache when
            // the priest dies.
            engine.Content.Load<Texture2D>(@"Gibs\" + Classname + @"_gib1");
            engine.Content.Load<Texture2D>(@"Gibs\" + Classname + @"_gib2");
            engine.Content.Load<Texture2D>(@"Gibs\" + Classname + @"_gib3");

            IgnoreGravity = true;
            MOI_Ratio = 1f;

            enemysight = 1400;

            // Both cues are fetched once and registered in engine.SoundCues; the warp code
            // replaces suck with a fresh cue when it needs to play again.
            push = engine.Sound.GetCue("priest_push");
            push.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(push);
            suck = engine.Sound.GetCue("priest_suck");
            suck.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(suck);

            width = 100;
            height = 100;
            mass = 500f;
            health = 600;

            ProjectilesCaught = new List<Projectile>();
            Waypoints = new List<Waypoint>();

            Hookline = new LineBrush(4, new Color(new Vector4(0.29f, 0.89f, 0.89f, 0.8f)));
            Hookline.Load(engine.ScreenManager.GraphicsDevice);

        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            // The warp animation is drawn only while a warp is active and an enemy is set;
            // otherwise the idle animation is drawn.
            if (WarpTime > engine.TotalSeconds && enemy != null)
            {
                SpriteBatch.Draw(WarpAnim.Texture, Body.DrawPosition, WarpAnim.sourcerect, Color, Body.DrawRotation, WarpAnim.Origin, WarpAnim.Scale, effects, WarpAnim.Depth);
            }
            else
                    SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, Body.DrawRotation, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);

            if (engine.DebugMode)
            {
                // Draws a line from the priest through each waypoint in order, showing the planned
                // route.
                Vector2 lastpoint = Body.Position;

                foreach (Waypoint point in Waypoints)
                {
                    Hookline.Draw(SpriteBatch, lastpoint, point.Body.Position);
                    lastpoint = point.Body.Position;
                }
            }
        }

        public override void Pain(Vector2 Location, float amount)
        {
            // The priest takes no damage at all while warping.
            if (WarpTime > engine.TotalSeconds)
                return;

            // Being hurt widens sight from the constructor's 1400 to 1500.
            enemysight = 1500;

            if (NextPainNoise < engine.TotalSeconds)
            {
                System.Random rand = new Random();
                double randnum = rand.NextDouble();
                // Cue weights: 20% each for pain 1 to 3, 15% for 4, 10% for 5 and 15% for 6.
                if (randnum < 0.2)
                    engine.PlayCue("Priest pain 1", engine.listener, emitter);
                else if (randnum < 0.4)
                    engine.PlayCue("Priest pain 2", engine.listener, emitter);
                else if (randnum < 0.6)
                    engine.PlayCue("Priest pain 3", engine.listener, emitter);
                else if (randnum < 0.75)
                    engine.PlayCue("Priest pain 4", engine.listener, emitter);
                else if (randnum < 0.85)
                    engine.PlayCue("Priest pain 5", engine.listener, emitter);
                else if (randnum < 1)
                    engine.PlayCue("Priest pain 6", engine.listener, emitter);
                // NextPainNoise is also read by Think: while it lies in the future the blood
                // effects play and the warp light shrinks.
                NextPainNoise = engine.TotalSeconds + 1.5;
            }

            health -= amount;
            game.GreenBlood.Trigger(Location);
            LastPainLocation = Location;
            // The hit offset relative to the body centre is stored so Think can emit blood from
            // the same spot as the body moves.
            LastPainLocationBody = Location - Body.Position;

            // Clamps the offset to the body's inner third. Width is an int, so 100 / 3 gives 33: a
            // hit at offset (50, -10) is stored as (33, -10).
            if (LastPainLocationBody.X > width / 3)
                LastPainLocationBody.X = width / 3;
            else if (LastPainLocationBody.X < -(width / 3))
                LastPainLocationBody.X = -(width / 3);

            if (LastPainLocationBody.Y > height / 3)
                LastPainLocationBody.Y = height / 3;
            else if (LastPainLocationBody.Y < -(height / 3))
                LastPainLocationBody.Y = -(height / 3);

            // In survival, damage dealt by player one adds one point per point of damage.
            if (engine.gametype == GameType.SURVIVAL && LastAttacker == game.Player1Ent)
                game.Player1Ent.Score += (int)(amount * 1);
        }

        public override void Die()
        {
            // The dead flag keeps a second call from counting the kill twice or dropping more
            // pickups.
            if (dead)
                return;

            game.currentKills++;

            // Removal is queued on the engine list rather than done during the update.
            engine.EntitiesToRemove.Add(this);
            WarpLight.disabled = true;

            {
                // Drops two health pickups, each at a random offset of up to 60 units on each
                // axis.
                engine.AddEntity(new Health(engine,
                Body.Position + new Vector2(Engine.RandomBetween(-60, 60), Engine.RandomBetween(-60, 60)), "2"));
                engine.AddEntity(new Health(engine,
                Body.Position + new Vector2(Engine.RandomBetween(-60, 60), Engine.RandomBetween(-60, 60)), "2"));
            }

            game.priestsGot++;

            System.Random rand = new Random();
            double deathnum = rand.NextDouble();
            // Death cue weights: 30%, 30%, 20% and 20%.
            if (deathnum < 0.3)
                engine.PlayCue("PriestDeath1", engine.listener, emitter);
            else if (deathnum < 0.6)
                engine.PlayCue("PriestDeath2", engine.listener, emitter);
            else if (deathnum < 0.8)
                engine.PlayCue("PriestDeath3", engine.listener, emitter);
            else if (deathnum < 1)
                engine.PlayCue("PriestDeath4", engine.listener, emitter);
            NextPainNoise = engine.TotalSeconds + 1.5;


            game.Priests.Remove(this);
            game.Tribals.Remove(this);
            game.tribalsGot++;

            // Only on level 6 of the main mode does each kill report progress, and the level
            // completes once priestsGot equals priestsNeeded.
            if (engine.gametype == GameType.MAIN && game.levelnumber == 6)
            {
                game.Player1Ent.Hud.ConsoleNotify(game.priestsGot.ToString() + " " + Resources.OutOf + "  " + game.priestsNeeded.ToString() + " " + Resources.PriestsDestroyed);

                if (game.priestsGot == game.priestsNeeded)
                    game.CompletedLevel();
            }
            game.SurvivalItemLarge(Body.Position);

            // The looping push and suck cues are stopped at once so they do not keep playing after
            // the entity is gone.
            if (push.IsPlaying)
                push.Stop(AudioStopOptions.Immediate);
            if (suck.IsPlaying)
                suck.Stop(AudioStopOptions.Immediate);

            game.BunchOGibs(this);
            dead = true;
        }

        public override void Think()
        {
            // Both players are offered to findenemy, which sets enemy.
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);

            if (enemy != null)
            {
                enemydistance = new Vector2(enemy.Body.Position.X - Body.Position.X,
                    enemy.Body.Position.Y - Body.Position.Y); 
            }

            // The weapon angle is computed each frame from the current focus, before the death
            // check, so firing code later in the frame uses fresh values.
            WeaponRotation = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);

            // Turns the sprite so its feet face the gravity vector: with gravity (0, 1), atan2
            // gives π/2, and adding 1.5π makes 2π, which is upright.
            Body.Rotation = (float)Math.Atan2(Body.gravity.Y, Body.gravity.X) + (float)(Math.PI*1.5);

            projPosition = Body.Position;
            
            // Death ends the frame at once, so no AI, pulling or firing runs on the frame the
            // priest dies.
            if (health <= 0)
            {
                Die();
                return;
            }
            Geom.CollisionCategories = CollisionCategory.Cat9;

            {
                // For 1.5 s after a pain sound, blood comes from the stored hit point: a directed
                // spray if a pain direction is set, otherwise a bleed emitter throttled by
                // nextbloodparticle. Outside that window the direction is cleared.
                if (LastPainLocationBody != Vector2.Zero && NextPainNoise > engine.TotalSeconds)
                {
                    if (LastPainDirection != 0)
                    {
                        ConeEmitter c = game.GreenBlood_spray["Emitter02"] as ConeEmitter;
                        c.Direction = LastPainDirection;

                        game.GreenBlood_spray.Trigger(Body.Position + LastPainLocationBody);
                    }
                    else
                    {
                        if (nextbloodparticle < engine.TotalSeconds)
                            game.GreenBlood_bleed.Trigger(Body.Position + LastPainLocationBody);
                        nextbloodparticle += 0.05f;
                    }
                }
                else
                    LastPainDirection = 0;
            }

            // Restarts the idle animation if it has been paused, then advances it by the frame's
            // elapsed time.
            if (MainAnim.IsPaused)
                MainAnim.Play();
            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            // The cues are re-positioned each frame while playing so their 3D placement follows
            // the priest.
            if (suck.IsPlaying)
                suck.Apply3D(engine.listener, emitter);

            if (push.IsPlaying)
                push.Apply3D(engine.listener, emitter);

            // Faces the sprite toward the focus point by flipping it horizontally when the focus
            // lies to the right.
            if (Body.Position.X < focus.X)
            {
                effects = SpriteEffects.FlipHorizontally;
            }
            else
            {
                effects = SpriteEffects.None;
            }

            if (enemy == null)
                WarpLight.disabled = true;

            // Each caught projectile is pulled toward the priest with a force scaled by its mass,
            // loses 2% of its velocity per frame, and is snapped back onto a 600-unit leash if it
            // strays farther.
            foreach (Projectile proj in ProjectilesCaught)
            {
                proj.Body.ApplyForce(Vector2.Normalize(projPosition - proj.Body.Position) * proj.Body.Mass * 10000);
                proj.Body.LinearVelocity = proj.Body.LinearVelocity * 0.98f;

                if ((projPosition - proj.Body.Position).Length() > 600)
                    proj.Body.Position = projPosition + Vector2.Normalize(projPosition - proj.Body.Position) * 600;
            }

            if (enemy != null)
            {
                // Until the enemy has been seen, a line-of-sight ray toward the focus is cast
                // every 0.5 s, and the rest of the AI is skipped.
                if (seenEnemy == false)
                {
                    if (NextAICheck < engine.TotalSeconds)
                    {
                        focus_angle = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);
                        if (!RayCastStatic(focus_angle))
                            seenEnemy = true;
                        NextAICheck = engine.TotalSeconds + 0.5;
                    }

                    if (seenEnemy == false)
                        return;
                    // First sighting: firing waits 1 s, and the first warp is delayed by 5–8 s in
                    // survival or 2–5 s otherwise.
                    NextSpawn = engine.TotalSeconds + 1;
                    if (engine.gametype == GameType.SURVIVAL)
                        NextAttack = engine.TotalSeconds + Engine.RandomBetween(5, 8);
                    else
                        NextAttack = engine.TotalSeconds + Engine.RandomBetween(2, 5);

                    // On level 6 of the main mode, the player's view is turned to the priest for 2
                    // s.
                    if (engine.gametype == GameType.MAIN && game.levelnumber == 6)
                    {
                        ((Player)enemy).TempFocus = Body.Position;
                        ((Player)enemy).TempFocusTime = engine.TotalSeconds + 2;
                    }

                    // Reveal cue: 10% each for the first eight, 20% for the last.
                    System.Random rand = new Random();
                    double randnum = rand.NextDouble();
                    if (randnum < 0.1)
                        engine.PlayCue("priest_reveal1", engine.listener, emitter);
                    else if (randnum < 0.2)
                        engine.PlayCue("priest_reveal2", engine.listener, emitter);
                    else if (randnum < 0.3)
                        engine.PlayCue("priest_reveal3", engine.listener, emitter);
                    else if (randnum < 0.4)
                        engine.PlayCue("priest_reveal4", engine.listener, emitter);
                    else if (randnum < 0.5)
                        engine.PlayCue("priest_reveal5", engine.listener, emitter);
                    else if (randnum < 0.6)
                        engine.PlayCue("Priest Reveal ALT 1", engine.listener, emitter);
                    else if (randnum < 0.7)
                        engine.PlayCue("Priest Reveal ALT 2", engine.listener, emitter);
                    else if (randnum < 0.8)
                        engine.PlayCue("Priest Reveal ALT 3", engine.listener, emitter);
                    else if (randnum < 1)
                        engine.PlayCue("Priest Reveal ALT 4", engine.listener, emitter);
                }

                // Contact attack: within 175 units the enemy takes 8 damage and is shoved away, at
                // most every 0.5 s.
                if (enemydistance.Length() < 175 && NextPain < engine.TotalSeconds)
                {
                    enemy.Pain(Body.Position, 8);
                    enemy.Body.ApplyForce(Vector2.Normalize(enemy.Body.Position - Body.Position) * 14000000);
                    NextPain = engine.TotalSeconds + 0.5;

                }

                // Warp phase. The priest is marked noprojectiles, plays the suck sound, shows the
                // light, jitters in place, and pulls in bodies and projectiles.
                if (WarpTime > engine.TotalSeconds)
                {
                    noprojectiles = true;

                    if (suck.IsPlaying == false)
                    {
                        // A new cue is fetched by name because a cue that has stopped cannot be
                        // played again.
                        suck = engine.Sound.GetCue(suck.Name);
                        suck.Apply3D(engine.listener, emitter);
                        suck.Play();
                    }
                    if (push.IsPlaying)
                        push.Stop(AudioStopOptions.Immediate);

                    WarpLight.disabled = false;
                    // The light shrinks by 1 per frame toward 15 while the pain-noise cooldown
                    // runs, and otherwise grows back toward 200.
                    if (NextPainNoise > engine.TotalSeconds)
                    {
                        if (WarpLight.height > 15)
                            WarpLight.height -= 1f;
                        if (WarpLight.width > 15)
                            WarpLight.width -= 1f;
                    }
                    else
                    {
                        if (WarpLight.height < 200)
                            WarpLight.height += 1f;
                        if (WarpLight.width < 200)
                            WarpLight.width += 1f;
                    }
                    WarpLight.Body.Position = Body.Position;
                    
                    WarpAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

                    // Velocity is cut to 40% each frame and a random force of up to ±4,000,000 per
                    // axis is added, so the priest shakes near one spot.
                    Body.LinearVelocity = Body.LinearVelocity * 0.4f;
                    Body.ApplyForce(new Vector2(Engine.RandomBetween(-400000 * 10, 400000 * 10), Engine.RandomBetween(-400000 * 10, 400000 * 10)));


                    game.PriestPull.Trigger(Body.Position);

                    // Pulls every non-static, non-projectile body other than itself and its last
                    // blast that lies within 1500 units and has mass over 5. The force falls off
                    // linearly: at 750 units it is 300000 × 0.5 = 150000.
                    foreach (FarseerGames.FarseerPhysics.Dynamics.Body body in engine.Physics.BodyList)
                    {
                        if (body.Tag == null || ((Entity)body.Tag).Classname != "Projectile")
                        {
                            if (body.IsStatic == false && LastProjectile != null)
                            {
                                if (body != LastProjectile.Body)
                                {
                                    Vector2 diff = body.Position - Body.Position;
                                    float distance = diff.Length();


                                    if (distance < 1500 && body != Body)
                                    {
                                        if (body.Mass > 5)
                                            body.ApplyForce(Vector2.Normalize(Body.Position - body.Position) *
                                                300000 * (1 - distance / 1500));
                                    }
                                }
                            }
                        }
                    }

                    // Every Wood entity within 1500 units takes 10 damage on each warp frame.
                    foreach (Entity ent in engine.Entities)
                    {
                        if (ent.Classname == "Wood")
                        {
                            Vector2 diff = ent.Body.Position - Body.Position;
                            float distance = diff.Length();


                            if (distance < 1500)
                            {
                                ent.Pain(ent.Body.Position, 10);
                            }
                        }
                    }

                    // Projectiles within 600 units are drawn in unless they lack a weapon type,
                    // are Immolator shots, are already caught or are hooks. Light ones (mass under
                    // 10) get base force 50000 and heavier ones 200000, scaled by (1 − d/1000): at
                    // 500 units, that is half.
                    for (int j = 0; j < game.Projectiles.Count; j++)
                    {
                        float projdistance = (game.Projectiles[j].Body.Position - projPosition).Length();

                        if (projdistance < 600 && game.Projectiles[j].WeaponType != null && game.Projectiles[j].WeaponType.Name != "Immolator" && ProjectilesCaught.Contains(game.Projectiles[j]) == false && game.Projectiles[j].firetype.isHook == false)
                        {
                            if (game.Projectiles[j].Body.Mass < 10)
                                game.Projectiles[j].Body.ApplyForce(Vector2.Normalize(projPosition - game.Projectiles[j].Body.Position) * 50000 * (1 - projdistance / 1000));
                            else
                                game.Projectiles[j].Body.ApplyForce(Vector2.Normalize(projPosition - game.Projectiles[j].Body.Position) * 200000 * (1 - projdistance / 1000));

                            // Projectiles flagged noShielding are destroyed instead of caught.
                            if (game.Projectiles[j].firetype.noShielding)
                                game.Projectiles[j].Die();
                            else if (projdistance < 200 && ProjectilesCaught.Count < 30)
                            {
                                // Within 200 units, and while fewer than 30 are held, a projectile
                                // is caught: its lifetime is extended by 10 s, it now belongs to
                                // the priest, it stops colliding, and it is halted.
                                game.Projectiles[j].lifetime = engine.TotalSeconds + 10;
                                game.Projectiles[j].Attacker = this;
                                game.Projectiles[j].NoCollide = true;
                                game.Projectiles[j].Body.LinearVelocity = Vector2.Zero;
                                ProjectilesCaught.Add(game.Projectiles[j]);
                            }
                        }
                    }
                }
                else
                {
                    // Normal phase. A reveal cue plays on the first frame after a warp, detected
                    // by the light still being enabled, and then the light is reset small and
                    // disabled.
                    noprojectiles = false;
                    if (WarpLight.disabled == false)
                    {
                        System.Random rand = new Random();
                        double randnum = rand.NextDouble();
                        if (randnum < 0.1)
                            engine.PlayCue("priest_reveal1", engine.listener, emitter);
                        else if (randnum < 0.2)
                            engine.PlayCue("priest_reveal2", engine.listener, emitter);
                        else if (randnum < 0.3)
                            engine.PlayCue("priest_reveal3", engine.listener, emitter);
                        else if (randnum < 0.4)
                            engine.PlayCue("priest_reveal4", engine.listener, emitter);
                        else if (randnum < 0.5)
                            engine.PlayCue("priest_reveal5", engine.listener, emitter);
                        else if (randnum < 0.6)
                            engine.PlayCue("Priest Reveal ALT 1", engine.listener, emitter);
                        else if (randnum < 0.7)
                            engine.PlayCue("Priest Reveal ALT 2", engine.listener, emitter);
                        else if (randnum < 0.8)
                            engine.PlayCue("Priest Reveal ALT 3", engine.listener, emitter);
                        else if (randnum < 1)
                            engine.PlayCue("Priest Reveal ALT 4", engine.listener, emitter);
                    }

                    WarpLight.disabled = true;
                    WarpLight.height = 10;
                    WarpLight.width = 10;

                    if (suck.IsPlaying)
                        suck.Stop(AudioStopOptions.Immediate);

                    focus_angle = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);


                    // Waypoints are refreshed at most once per second.
                    if (NextAICheck < engine.TotalSeconds)
                    {
                        FindWaypoints();
                        NextAICheck = engine.TotalSeconds + 1;
                    }
                    if (CurrentWaypoint != null)
                    {
                        // A waypoint counts as reached within 100 units and is removed. The next
                        // one is taken from the front of the list only while more than one
                        // remains; otherwise the priest steers toward the focus.
                        if (Vector2.Distance(CurrentWaypoint.Body.Position, Body.Position) < 100)
                        {
                            Waypoints.Remove(CurrentWaypoint);
                            if (Waypoints.Count > 1)
                                CurrentWaypoint = Waypoints[0];
                            else
                                CurrentWaypoint = null;
                        }
                        if (CurrentWaypoint != null)
                        {
                            Body.ApplyForce((120000) * Vector2.Normalize(CurrentWaypoint.Body.Position - Body.Position));
                        }
                        else
                            Body.ApplyForce((120000) * Vector2.Normalize(focus - Body.Position));
                    }
                    else
                        Body.ApplyForce((120000) * Vector2.Normalize(focus - Body.Position));

                    // Caught projectiles are thrown first, oldest first, one every 0.1 s. Each
                    // leaves at WeaponRotation ± 0.1 rad with its own fire force, negated so it
                    // travels toward the focus.
                    if (NextSpawn < engine.TotalSeconds && ProjectilesCaught.Count > 0)
                    {
                        Projectile currentprojectile = ProjectilesCaught[0];
                        currentprojectile.NoCollide = false;
                        currentprojectile.Body.Rotation = (WeaponRotation + Engine.RandomBetween(-0.1f, 0.1f));
                        currentprojectile.Body.ApplyForce(new Vector2((float)Math.Cos(currentprojectile.Body.Rotation) * -currentprojectile.firetype.fireforce, (float)Math.Sin(currentprojectile.Body.Rotation) * -currentprojectile.firetype.fireforce));
                        NextSpawn = engine.TotalSeconds + 0.1f;
                        ProjectilesCaught.RemoveAt(0);
                    }
                    else
                    {
                        // With a clear line along the weapon angle, the priest spawns its own
                        // blast every 1.5 s, pushed toward the focus.
                        if (RayCast(WeaponRotation) == false)
                        {
                            if (NextSpawn < engine.TotalSeconds)
                            {
                                LastProjectile = new GreenBlastSmall(engine, enemy, Body.Position, true);
                                engine.AddEntity(LastProjectile);
                                engine.PlayCue("deus_weapon_fire", engine.listener, emitter);

                                LastProjectile.Body.ApplyForce(500000 * Vector2.Normalize(focus - Body.Position));

                                NextSpawn = engine.TotalSeconds + 1.5;
                            }

                            // Starts a warp when the enemy is within 600 units and the cooldown
                            // has passed: in survival the cooldown is 20–25 s and the warp lasts
                            // 1–3 s; otherwise 10–14 s and 3–6 s. The priest stops moving when it
                            // starts.
                            if (enemydistance.Length() < 600 && NextAttack < engine.TotalSeconds)
                            {
                                if (engine.gametype == GameType.SURVIVAL)
                                {
                                    NextAttack = engine.TotalSeconds + Engine.RandomBetween(20, 25);
                                    WarpTime = engine.TotalSeconds + Engine.RandomBetween(1, 3);
                                }
                                else
                                {
                                    NextAttack = engine.TotalSeconds + Engine.RandomBetween(10, 14);
                                    WarpTime = engine.TotalSeconds + Engine.RandomBetween(3, 6);
                                }

                                Body.LinearVelocity = Vector2.Zero;
                            }
                        }
                    }
                }
            }
        }
    }
}
