/*
 * A large flying enemy that hovers near its target, periodically expels smaller enemies toward its
 * focus point, and bursts in an explosion with health drops when killed. The constructor loads
 * textures, animations and a looping wing cue and adds itself to engine.Enemies. Think runs each
 * update: it picks a target among the two players, steers the body with forces, eases head and bag
 * rotations, emits particles, advances animations and decides when to fire. Pain lowers health and
 * records a clamped hit point that Think uses for bleeding. Think calls Die once health is zero or
 * below, and Draw shows the spawn head while ShotAnimationTime lies ahead.
 */
using System;

using PeldaTix.XNA;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace PeldaTix.Capsized.Entities {
    class BigFloater : Entity {

        CapsizedGame game;
        /// <summary>
        /// NextShot and ShotAnimationTime are absolute engine times compared with
        /// engine.TotalSeconds; NextShot starting at 5 holds fire until then unless a newly found
        /// enemy resets it.
        /// </summary>
        double NextShot = 5, ShotAnimationTime;
        Entity LastProjectile;

        AnimatedTexture MainAnim, MainAnimBag, SpawnAnim;
        public Cue idleflying;

        float WeaponRotation;
        FireType gasbagexplosion;
        double NextCheck;

        public BigFloater(Engine engine, Entity enemy, Vector2 Position, float rotation) {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            this.StartPosition = Position;
            startRotation = rotation;
            engine.Enemies.Add(this);
            Classname = "BigFloater";


            DefaultTextureName = "Enemies\\bigfloater\\main";
            this.enemy = enemy;
            MainTexture = engine.LevelContent.Load<Texture2D>(DefaultTextureName);

            // The loaded textures are discarded; the ContentManager caches them, so later loads of
            // the same gib names come from its cache.
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib1");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib2");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib3");

            MainAnim = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1f);
            MainAnim.Load(engine.LevelContent, "Enemies\\bigfloater\\head_idle", 10, 15);
            MainAnimBag = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1f);
            MainAnimBag.Load(engine.LevelContent, "Enemies\\bigfloater\\bag_fly", 10, 15);
            SpawnAnim = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1f);
            SpawnAnim.Load(engine.LevelContent, "Enemies\\bigfloater\\head_spawn", 10, 15);

            // An XNA Cue cannot be played again once stopped, which is why Think fetches a fresh
            // cue by this cue's name when the wing loop must restart.
            idleflying = engine.Sound.GetCue("Huge Floater Wings Flap_06-01");
            idleflying.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(idleflying);

            IgnoreGravity = true;
            enemysight = 1500;

            width = 195;
            height = 288;
            mass = 2000;

            health = 400;
            allowrotation = true;

            focusOffset = new Vector2(0f, 0f);

            MOI_Ratio = 10f;

            Hookable = true;
            gasbagexplosion = new FireType();
            gasbagexplosion.ExplodeSound = "gasbag_large";
            gasbagexplosion.explosiontype = 5;
            // 6000 * 1000 gives an explosion force of 6,000,000 for the blast set off in Die.
            gasbagexplosion.expforce = 6000 * 1000;
            gasbagexplosion.expsize = 350;
            gasbagexplosion.expdamage = 50;
        }
        public override void Draw(SpriteBatch SpriteBatch) {
            // The bag is drawn first and the head over it, both using the eased rotations that
            // Think steps toward their targets.
            SpriteBatch.Draw(MainAnimBag.Texture, Body.DrawPosition, MainAnimBag.sourcerect, Color, (float)BagRotation_final, MainAnimBag.Origin, MainAnimBag.Scale, effects, MainAnimBag.Depth);
            if (ShotAnimationTime > engine.TotalSeconds)
                SpriteBatch.Draw(SpawnAnim.Texture, Body.DrawPosition, SpawnAnim.sourcerect, Color, (float)HeadRotation_final, SpawnAnim.Origin, SpawnAnim.Scale, effects, SpawnAnim.Depth);
            else
                SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, (float)HeadRotation_final, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);
        }
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList) {
            // Once dead, contacts are rejected, so the body no longer collides while it waits for
            // removal.
            if (dead)
                return false;
            return base.OnCollide(geom1, geom2, contactList);
        }

        public override void Pain(Vector2 Location, float amount) {
            health -= amount;

            game.GreenBlood.Trigger(Location);

            LastPainLocation = Location;
            // The hit offset from the body centre is clamped to a third of the size, ±65
            // horizontally and ±96 vertically; a hit 150 units right of centre is stored as 65.
            LastPainLocationBody = Location - Body.Position;
            if (LastPainLocationBody.X > width / 3)
                LastPainLocationBody.X = width / 3;
            else if (LastPainLocationBody.X < -width / 3)
                LastPainLocationBody.X = -width / 3;

            if (LastPainLocationBody.Y > height / 3)
                LastPainLocationBody.Y = height / 3;
            else if (LastPainLocationBody.Y < -height / 3)
                LastPainLocationBody.Y = -height / 3;

            // Pain cries are throttled to one per 3 seconds; the same window also drives bleeding
            // in Think.
            if (NextPainNoise < engine.TotalSeconds) {
                Random random = new Random();
                double rand = random.NextDouble();
                // The cumulative thresholds give the six cries chances of 15, 10, 10, 15, 20 and
                // 30 percent.
                if (rand < 0.15)
                    engine.PlayCue("big_floater_pain1", engine.listener, emitter);
                else if (rand < 0.25)
                    engine.PlayCue("big_floater_pain2", engine.listener, emitter);
                else if (rand < 0.35)
                    engine.PlayCue("big_floater_pain3", engine.listener, emitter);
                else if (rand < 0.50)
                    engine.PlayCue("big_floater_pain4", engine.listener, emitter);
                else if (rand < 0.70)
                    engine.PlayCue("big_floater_pain5", engine.listener, emitter);
                else if (rand < 1)
                    engine.PlayCue("big_floater_pain6", engine.listener, emitter);

                NextPainNoise = engine.TotalSeconds + 3;
            }
            // In survival mode player one scores the damage dealt, truncated to an int, so a 12.7
            // hit adds 12.
            if (engine.gametype == GameType.SURVIVAL && LastAttacker == game.Player1Ent)
                game.Player1Ent.Score += (int)amount;
        }
        /// <summary>
        /// Crush damage is ignored entirely.
        /// </summary>
        public override void Crushed(float amount, float mass, Vector2 Velocity) { }

        public override void Die() {
            // The dead flag makes the removal, explosion, drops and kill count happen once, even
            // if Think calls Die on a later update.
            if (!dead) {
                game.currentKills++;
                engine.EntitiesToRemove.Add(this);

                game.ProjectileExplode(this, this, Body, null, gasbagexplosion);
                // Three health pickups are scattered within ±60 units on each axis of the body
                // position.
                engine.AddEntity(new Health(engine, Body.Position + new Vector2(Engine.RandomBetween(-60, 60), Engine.RandomBetween(-60, 60)), "1"));
                engine.AddEntity(new Health(engine, Body.Position + new Vector2(Engine.RandomBetween(-60, 60), Engine.RandomBetween(-60, 60)), "1"));
                engine.AddEntity(new Health(engine, Body.Position + new Vector2(Engine.RandomBetween(-60, 60), Engine.RandomBetween(-60, 60)), "1"));

                engine.PlayCue("Huge Floater Die", engine.listener, emitter);
                if (idleflying.IsPlaying) idleflying.Stop(AudioStopOptions.Immediate);

                game.BunchOGibs(this);
                game.SurvivalItemLarge(Body.Position);
                dead = true;
            }
        }


        /// <summary>
        /// HeadRotation and BagRotation are target angles; the _final values step toward them and
        /// are what Draw uses.
        /// </summary>
        public double HeadRotation = 0, BagRotation = 0;
        public double HeadRotation_final = 0, BagRotation_final = 0;
        float MainRotation;
        public override void Think() {
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
                enemydistance = enemy.Body.Position - Body.Position;

            Geom.CollisionCategories = CollisionCategory.Cat9;

            // Spin is damped by 5 percent per update, so any rotation from hits dies away.
            Body.AngularVelocity *= 0.95f;

            // The angle runs from the focus point to the body; adding π/2 makes MainRotation zero
            // when the focus lies directly along +Y from the body.
            focus_angle = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);
            MainRotation = focus_angle + ((float)Math.PI / 2);
            // Targets change only while MainRotation is strictly inside (-π/2, π/2), otherwise
            // they keep their last values; at 0.65 the head aims at 0.5 and the bag at 0.325.
            if ((MainRotation > -(Math.PI / 2)) && (MainRotation < (Math.PI / 2))) {
                HeadRotation = MainRotation / 1.3;
                BagRotation = MainRotation / 2;
            }

            // A fixed 0.025 step per update means turning from 0 to 0.5 takes 20 updates, and the
            // value then jitters within one step of the target.
            if (HeadRotation_final < HeadRotation)
                HeadRotation_final += 0.025f;
            else if (HeadRotation_final > HeadRotation)
                HeadRotation_final -= 0.025f;

            if (BagRotation_final < BagRotation)
                BagRotation_final += 0.025f;
            else if (BagRotation_final > BagRotation)
                BagRotation_final -= 0.025f;

            WeaponRotation = (float)HeadRotation_final;

            if (idleflying.IsPlaying)
                idleflying.Apply3D(engine.listener, emitter);

            // Bleeding lasts while a pain cry's 3-second window is open; particles fire when
            // nextbloodparticle is behind engine time, and it advances 0.05 per update in the
            // window.
            if ((LastPainLocationBody != Vector2.Zero) && (NextPainNoise > engine.TotalSeconds)) {
                if (nextbloodparticle < engine.TotalSeconds) {
                    game.GreenBlood_bleed.Trigger(Body.Position + LastPainLocationBody);
                }
                nextbloodparticle += 0.05f;
            }

            Vector2 particleOffset;
            // Drips come from 200 units along +Y rotated by the target head angle, with ±30
            // jitter; nextparticle advances 0.02 per drip, so a lag is caught up by one drip per
            // update.
            if (nextparticle < engine.TotalSeconds) {
                particleOffset = new Vector2(0, 200);
                particleOffset = Vector2.Transform(particleOffset, Matrix.CreateRotationZ((float)HeadRotation));
                game.Drip.Trigger(Body.Position + particleOffset + new Vector2(Engine.RandomBetween(-30, 30), Engine.RandomBetween(-30, 30)));

                nextparticle += 0.02;
            }

            // Dying returns early so a dead floater neither animates, moves nor fires this update.
            if (health <= 0f) {
                Die();
                return;
            }

            if (MainAnim.IsPaused)
                MainAnim.Play();
            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            if (MainAnimBag.IsPaused)
                MainAnimBag.Play();
            MainAnimBag.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            if (ShotAnimationTime > engine.TotalSeconds) {
                if (SpawnAnim.IsPaused)
                    SpawnAnim.Play();
                // The spawn animation stops on its last frame and holds there until a shot resets
                // Frame to 0.
                if (SpawnAnim.Frame < SpawnAnim.framecount - 1)
                    SpawnAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
            }


            // Without a target the wing loop is stopped at once.
            if (enemy != null) {
                // A newly found enemy plays the reveal cue and delays the first shot by 3 seconds.
                if (newenemy) {
                    engine.PlayCue("Huge Floater Reveal", engine.listener, emitter);
                    NextShot = engine.TotalSeconds + 3;
                }
                if (focusdistance.Length() < 1000 && !idleflying.IsPlaying) {
                    idleflying = engine.Sound.GetCue(idleflying.Name);
                    idleflying.Apply3D(engine.listener, emitter);
                    idleflying.Play();
                }
                if (Body.Position.X < enemy.Body.Position.X)
                    effects = SpriteEffects.FlipVertically;
                else
                    effects = SpriteEffects.None;
                // Beyond 600 units from the target the body is pushed toward its focus, within it
                // away, so it hovers around that range.
                if (enemydistance.Length() > 600) {
                    Body.ApplyForce(200000 * Vector2.Normalize(focus - Body.Position));
                }
                else {
                    Body.ApplyForce(200000 * Vector2.Normalize(Body.Position - focus));
                }
                // When the target is more than 100 units lower in Y, an extra force pushes toward
                // smaller Y.
                if (enemy.Body.Position.Y + 100.0f < Body.Position.Y) {
                    Body.ApplyForce(new Vector2(0, -200000));
                }
                // Line of sight is rechecked only every half second; a true RayCast result along
                // the weapon angle clears SeesEnemy.
                if (NextCheck < engine.TotalSeconds) {
                    if (RayCast((float)WeaponRotation)) {
                        SeesEnemy = false;
                    }
                    else SeesEnemy = true;

                    NextCheck = engine.TotalSeconds + 0.5;
                }
                if (SeesEnemy) {
                    if (NextShot < engine.TotalSeconds) {
                        Random random = new Random();
                        double rand = random.NextDouble();

                        {
                            // The spawn is an even split between a Floater and a GasBagSmall,
                            // created at the floater's own position and rotation.
                            if (rand < 0.5)
                                LastProjectile = new Floater(engine, enemy, Body.Position, "2", Body.Rotation);
                            else if (rand < 1)
                                LastProjectile = new GasBagSmall(engine, Body.Position, "", Body.Rotation);
                        }
                        game.enemycount++;
                        engine.AddEntity(LastProjectile);
                        // The spawned enemy is launched toward the focus with a force of
                        // 3,000,000; the next shot follows after 1 second and the spawn head shows
                        // for 0.7 seconds.
                        LastProjectile.Body.ApplyForce(3000000 * Vector2.Normalize(focus - Body.Position));
                        NextShot = engine.TotalSeconds + 1;
                        ShotAnimationTime = engine.TotalSeconds + 0.7f;

                        SpawnAnim.Frame = 0;

                        rand = random.NextDouble();
                        if (rand < 0.5)
                            engine.PlayCue("big_floater_expell1", engine.listener, emitter);
                        else if (rand < 1)
                            engine.PlayCue("big_floater_expell2", engine.listener, emitter);
                    }
                }
            }
            else if (idleflying.IsPlaying) idleflying.Stop(AudioStopOptions.Immediate);
        }
    }
}
