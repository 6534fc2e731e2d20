/*
 * Defines a jetpack fuel pickup and three enemy kinds (Hand, Sniper, Beetle), each an Entity
 * subclass that the engine drives through per-frame Think calls, with Draw, OnCollide, Pain and
 * Die overrides where needed. Every class casts engine.Gamecode to CapsizedGame to reach particle
 * effects, the player entities and shared kill counters. Entities never remove themselves
 * directly: they add themselves to engine.EntitiesToRemove and set dead. Each Die override checks
 * dead first, so a second call does nothing. Hand and Sniper also register in engine.Enemies, find
 * their target through findenemy on both players, and steer by applying forces relative to focus.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

using PeldaTix.XNA;

using PeldaTix.Debug.Drawing;
using PeldaTix.Capsized;
using PeldaTix.Capsized.Weapons;
using PeldaTix.NetHandles;

namespace PeldaTix.Capsized.Entities 
{
    /// <summary>
    /// Floating pickup that a player collects by coming within 120 units; type "2" and "3" use the
    /// larger unlimited-jetpack art at 75x75, any other string the normal 50x50 one.
    /// </summary>
    class JetpackFuel : Entity 
    {
        CapsizedGame game;
        /// <summary>
        /// Absolute engine time at which a temporary pickup expires; it stays 0 for permanent
        /// pickups, and Think treats 0 as never expiring.
        /// </summary>
        double lifetime;
        /// <summary>
        /// Builds a permanent pickup by passing temp as false.
        /// </summary>
        public JetpackFuel(Engine engine, Vector2 Position, string type) : this(engine, Position, type, false) { }

        public JetpackFuel(Engine engine, Vector2 Position, string type, bool temp)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;

            Classname = "Jetpack";
            if (type == "2")
            {
                DefaultTextureName = "Items\\unlimitedjetpack";
                width = 75; height = 75;
            }
            else if (type == "3")
            {
                DefaultTextureName = "Items\\unlimitedjetpack";
                width = 75; height = 75;
            }
            else
            {
                DefaultTextureName = "Items\\jetpack";
                width = 50; height = 50;
            }

            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            this.type = type;

            IsStatic = true;
            IgnoreGravity = true;
            mass = 20;

            scale = 1;
            scaleIncrease = 0.01f;
            fullbright = true;

            // Physics contact is not used for collection; Think detects players by distance
            // instead.
            IgnoreCollisions = true;

            // When gameTime is null, neither RespawnTime nor lifetime is set, so lifetime stays 0
            // and even a temporary pickup does not expire.
            if (engine.gameTime != null)
            {
                RespawnTime = engine.TotalSeconds + 15;
                if (temp)
                {
                    // For example, a temporary pickup created at TotalSeconds 100 disappears once
                    // TotalSeconds passes 130 unless it is collected first.
                    lifetime = engine.TotalSeconds + 30;
                }
            }

            // Alpha 175 out of 255 draws the pickup partly see-through.
            Color = new Color(Color.White, 175);
        }

        public override void Think()
        {
            Player thefucker = null;
            // Takes the first player in game.Players closer than 120 units and stops looking, so a
            // nearer player later in the list is not chosen.
            foreach (Player tempPlayer in game.Players)
            {
                if (Vector2.Distance(tempPlayer.Body.Position, Body.Position) < 120)
                {
                    thefucker = tempPlayer;
                    break;
                }
            }
            // Aligns the sprite with the body's gravity vector: for gravity straight down (0, g),
            // atan2 gives π/2, plus π plus π/2 makes 2π, which is upright.
            Body.Rotation = (float)Math.Atan2(Body.gravity.Y, Body.gravity.X) + (float)Math.PI + ((float)Math.PI / 2);
            // Pulses the size between about 0.8 and 1.2 at 0.01 per Think, so one full
            // grow-and-shrink cycle takes about 80 calls.
            scale += scaleIncrease;
            if (scale <= 0.8) { scaleIncrease = 0.01f; }
            if (scale >= 1.2) { scaleIncrease = -0.01f; }
            // Expiry is checked before collection, so an expired pickup is removed even if a
            // player stands on it this frame.
            if (lifetime != 0 && lifetime < engine.TotalSeconds) { engine.EntitiesToRemove.Add(this); dead = true; return; }
            if (thefucker != null && !thefucker.dead)
            {
                game.ItemPickup.Trigger(Body.Position);
                // Type "2" affects both local players whoever touched it: Player1Ent and, if
                // present, Player2Ent get full fuel with recharge on, and the game-wide
                // jetpackrecharge flag is set. Only Player1Ent's Hud shows the message.
                if (type == "2")
                {
                    game.Player1Ent.Hud.ConsoleNotify(PeldaTix.Properties.Resources.RechargingFuel);
                    game.Player1Ent.jetpackfuel = 100;
                    game.Player1Ent.JetpackRecharge = true;
                    if (game.Player2Ent != null)
                    {
                        game.Player2Ent.jetpackfuel = 100;
                        game.Player2Ent.JetpackRecharge = true;
                    }
                    game.jetpackrecharge = true;
                }
                else if (type == "3")
                {
                    // Hud can be null, so the message is skipped rather than dereferenced.
                    if (thefucker.Hud != null)
                    {
                        thefucker.Hud.ConsoleNotify(PeldaTix.Properties.Resources.UnlimFuel);
                    }
                    thefucker.jetpackfuel = 100;
                    thefucker.JetpackUnlimited = true;
                }
                else
                {
                    if (thefucker.Hud != null)
                    {
                        thefucker.Hud.ConsoleNotify(PeldaTix.Properties.Resources.JETPACKFUEL);
                    }
                    // The standard pickup adds 25 fuel; the clamp below caps the total, so 90
                    // becomes 115 and then 100.
                    thefucker.jetpackfuel += 25;
                    // Only in deathmatch does collecting a standard pickup schedule a replacement:
                    // RespawnTime moves 15 seconds ahead and a new permanent pickup of the same
                    // type at StartPosition is queued in EntitiesToRespawn.
                    if (engine.gametype == GameType.DEATHMATCH)
                    {
                        RespawnTime = engine.TotalSeconds + 15;
                        engine.EntitiesToRespawn.Add(new JetpackFuel(engine, StartPosition, type));
                    }
                }

                // Applies to every type, although types "2" and "3" already set exactly 100.
                if (thefucker.jetpackfuel > 100)
                {
                    thefucker.jetpackfuel = 100;
                }
                // Removal is deferred through EntitiesToRemove; dead marks the pickup as collected
                // in the meantime.
                engine.EntitiesToRemove.Add(this);
                engine.PlayCue("itempickup", engine.listener, emitter);
                dead = true;
            }
        }
    }

    /// <summary>
    /// Flying enemy that pushes toward focus and bursts in a gas-bag explosion on its first
    /// accepted contact or when health reaches zero.
    /// </summary>
    class Hand : Entity
    {
        CapsizedGame game;
        AnimatedTexture MainAnim;
        /// <summary>
        /// Explosion settings built once in the constructor and handed to ProjectileExplode on each
        /// death.
        /// </summary>
        FireType gasbagexplosion;

        /// <summary>
        /// Engine time after which the next trail particle may be emitted.
        /// </summary>
        double nexttrail;

        public Hand(Engine engine, Entity enemy, Vector2 Position)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            engine.Enemies.Add(this);

            Classname = "Hand";

            DefaultTextureName = "Enemies\\hand\\hand_base";
            this.enemy = enemy;
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);


            MainAnim = new AnimatedTexture(Vector2.Zero, 0, 1, 1);
            MainAnim.Load(engine.Content, "Enemies\\hand\\hand_fly", 6, 10);

            IgnoreGravity = true;
            enemysight = 1500;
            width = 82; height = 55;
            mass = 50;
            // With health 1, any damage of at least 1 through Pain kills the hand on its next
            // Think.
            health = 1;

            allowrotation = true;

            // Random per-instance offset, X between -20 and 20 and Y between -100 and -20.
            focusOffset = new Vector2(Engine.RandomBetween(-20, 20), Engine.RandomBetween(-20, -100));

            MOI_Ratio = 10;

            gasbagexplosion = new FireType();
            gasbagexplosion.ExplodeSound = "exp2";

            gasbagexplosion.explosiontype = ExpType.GasBag;
            gasbagexplosion.expforce = 3000000;
            gasbagexplosion.expsize = 200;
            gasbagexplosion.expdamage = 35;

        }


        public override void Draw(SpriteBatch SpriteBatch)
        {
            // Only the current frame of the fly animation is drawn, using the body's interpolated
            // position and rotation.
            SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, Body.DrawRotation, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);
        }

        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Think puts the hand's own geom in Cat9, so contacts between hands, or with anything
            // else in Cat9, are rejected here.
            if (geom2.CollisionCategories == CollisionCategory.Cat9)
            {
                return false;
            }

            // Base handling runs first; if it already killed the hand, the contact is rejected.
            base.OnCollide(geom1, geom2, contactList);
            if (dead) { return false; }

            // Any other accepted contact detonates the hand.
            Die();

            return true;
        }

        public override void Pain(Vector2 Location, float amount)
        {
            // Pain only lowers health; Think performs the death check on its next call.
            health -= amount;
            game.GreenBlood.Trigger(Location);

        }
        public override void Crushed(float amount, float mass, Vector2 Velocity)
        {
            // Only a crush whose velocity has Y above 10 kills the hand; amount and mass are
            // ignored.
            if (Velocity.Y > 10)
            {
                Die();
            }
        }

        public override void Die()
        {
            // The guard keeps the explosion, sound and removal to one run even when OnCollide,
            // Crushed and Think all call Die.
            if (dead) { return; }
            game.GreenBlood.Trigger(Body.Position);
            engine.EntitiesToRemove.Add(this);
            game.ProjectileExplode(this, this, Body, null, gasbagexplosion);
            engine.PlayCue("gib_splat01", engine.listener, emitter);
            dead = true;
        }

        public override void Think()
        {
            // Both players are offered to findenemy so it can choose enemy.
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
            {
                enemydistance = enemy.Body.Position - Body.Position;
            }

            // Emits at most one trail particle every 0.02 seconds.
            if (nexttrail < engine.TotalSeconds)
            {
                game.PriestTrail.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.02;
            }

            // Reapplied every Think so the category from the OnCollide check stays set on the
            // geom.
            Geom.CollisionCategories = CollisionCategory.Cat9;

            // Spin decays by 5% per Think.
            Body.AngularVelocity *= 0.95f;


            // Angle of the vector from focus to the body, so it points away from focus; with focus
            // directly to the right of the body it is π.
            focus_angle = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);
            // Die already ran, so the rest of the update is skipped.
            if (health <= 0) { Die(); return; }

            if (MainAnim.IsPaused) { MainAnim.Play(); }

            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            // Each axis is clamped separately to ±500, so diagonal speed can reach about 707.
            if (Body.LinearVelocity.X > 500) { Body.LinearVelocity.X = 500; }
            if (Body.LinearVelocity.Y > 500) { Body.LinearVelocity.Y = 500; }
            if (Body.LinearVelocity.X < -500) { Body.LinearVelocity.X = -500; }
            if (Body.LinearVelocity.Y < -500) { Body.LinearVelocity.Y = -500; }
            if (enemy != null)
            {
                // With the target to the right, the sprite is mirrored and rotation becomes π
                // minus focus_angle so the mirrored art still faces focus; otherwise focus_angle
                // is used directly.
                if (Body.Position.X < enemy.Body.Position.X)
                {
                    effects = (SpriteEffects.FlipHorizontally);
                    Body.Rotation = -focus_angle;
                    Body.Rotation += (float)Math.PI;
                }
                else
                {
                    effects = (SpriteEffects.None);
                    Body.Rotation = focus_angle;
                }
                // Constant 160000 force along the unit vector toward focus.
                Body.ApplyForce(160000 * Vector2.Normalize(focus - Body.Position));
            }
        }
    }

    /// <summary>
    /// Hovering enemy that steers along waypoints or holds range from its target and fires harpoon
    /// projectiles once it has line of sight.
    /// </summary>
    class Sniper : Entity
    {
        CapsizedGame game;
        AnimatedTexture MainAnim;
        Texture2D legs;
        Texture2D arms;

        /// <summary>
        /// Angle from focus to the body, used both to place the muzzle and to aim projectiles.
        /// </summary>
        public double WeaponRotation;
        public double WeaponSpriteRotation;
        public double TorsoRotation;
        /// <summary>
        /// Divisor easing the torso toward the weapon angle; HeadRotationConstant does the same for
        /// the arm sprite.
        /// </summary>
        public float TorsoRotationConstant;
        public float HeadRotationConstant;

        SpriteEffects Legs;
        /// <summary>
        /// Temporary tilt added to torso and arms for pain and recoil, fading linearly to zero.
        /// </summary>
        double rotationoffset;
        bool facingright;

        /// <summary>
        /// Engine times at which the pain tilt and the shooting tilt end.
        /// </summary>
        double PainAnimTime;
        double ShootAnimTime;

        double NextFire;
        Weapon Weapon;

        FireType FireTypeFired;
        /// <summary>
        /// Last projectile fired in a volley; only it receives the flying sound.
        /// </summary>
        Projectile LastProjectile;

        /// <summary>
        /// Muzzle point 85 units from the body centre toward focus, recomputed each Think.
        /// </summary>
        Vector2 projPosition;

        LineBrush Hookline;

        public Sniper(Engine engine, Entity enemy, Vector2 Position, string type, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            this.type = type;
            startRotation = rotation;
            engine.Enemies.Add(this);

            Classname = "Sniper";

            DefaultTextureName = "Enemies\\Sniper\\torso";
            this.enemy = enemy;
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            legs = engine.Content.Load<Texture2D>("Enemies\\Sniper\\legs");
            arms = engine.Content.Load<Texture2D>("Enemies\\Sniper\\arms");

            // The results are discarded; ContentManager caches loaded assets, so later loads of
            // these names return the cached textures.
            engine.Content.Load<Texture2D>("Gibs\\sniper_gib1");
            engine.Content.Load<Texture2D>("Gibs\\sniper_gib2");
            engine.Content.Load<Texture2D>("Gibs\\sniper_gib3");

            MainAnim = new AnimatedTexture(Vector2.Zero, 0, 1, 1);
            MainAnim.Load(engine.Content, "Enemies\\Sniper\\torso_fly", 6, 15);

            // Weapon.Primary supplies the fire type used for every shot.
            this.Weapon = new W_Sniper(null, engine.Content.Load<Texture2D>("Projectiles\\harpoon"));

            Waypoints = new List<Waypoint>();

            // Line brush used only in debug mode to draw the waypoint path.
            Hookline = new LineBrush(4, new Color(new Vector4(0.29f, 0.89f, 0.89f, .80f)));
            Hookline.Load(engine.ScreenManager.GraphicsDevice);

            TorsoRotationConstant = 2;
            HeadRotationConstant = 1.25f;

            IgnoreGravity = true;
            enemysight = 1000f;
            width = 100;
            height = 150;
            mass = 150;
            health = 120;

            Hookable = true;

            // The first shot can come no sooner than 3 seconds after creation.
            NextFire = engine.TotalSeconds + 3;
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            // Draws legs, torso and arms in that order; legs follow the body rotation, while torso
            // and arms use their own rotations plus rotationoffset. Legs and arms take their
            // origin from MainTexture's centre.
            SpriteBatch.Draw(legs, Body.DrawPosition, null, Color, Body.DrawRotation, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), scale, Legs, 0);
            SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, (float)TorsoRotation + (float)rotationoffset, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);
            SpriteBatch.Draw(arms, Body.DrawPosition, null, Color, (float)WeaponSpriteRotation + (float)rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), scale, effects, 0);

            if (engine.DebugMode)
            {
                // Debug drawing connects the body to the first waypoint and each waypoint to the
                // next.
                Vector2 previousPos = Body.Position;
                foreach (Waypoint waypoint in Waypoints)
                {
                    Hookline.Draw(SpriteBatch, previousPos, waypoint.Body.Position);
                    previousPos = waypoint.Body.Position;
                }
            }
        }

        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Contacts with Cat9 geoms, the category the hand puts itself in, are rejected.
            if (geom2.CollisionCategories == CollisionCategory.Cat9)
            {
                return false;
            }

            // Only a body moving faster than 900 and heavier than 50 kills the sniper; every other
            // contact is accepted without harm.
            if (geom2.Body.LinearVelocity.Length() > 900 && geom2.Body.Mass > 50)
            {
                Die();
            }

            return true;
        }


        public override void Pain(Vector2 Location, float amount)
        {
            // Being hit widens sight range from 1000 to 1500.
            enemysight = 1500;
            health -= amount;
            game.GreenBlood.Trigger(Location);
            LastPainLocation = Location;
            // Saves the hit offset from the body centre so Think can keep emitting bleed particles
            // at that spot.
            LastPainLocationBody = LastPainLocation - Body.Position;

            // Health below zero skips the tilt, noise and score; exactly zero still runs them, and
            // Think handles the death.
            if (health < 0) { return; }
            // A new 0.5 second pain tilt starts only after the previous one has ended.
            if (PainAnimTime < engine.TotalSeconds)
            {
                PainAnimTime = engine.TotalSeconds + 0.5f;
            }
            if (NextPainNoise < engine.TotalSeconds)
            {
                TribalPain();
                NextPainNoise = engine.TotalSeconds + 3f;
            }

            // In survival, damage from player 1 adds its truncated amount to the score, so 37.8
            // adds 37.
            if (engine.gametype == GameType.SURVIVAL && LastAttacker == game.Player1Ent)
            {
                game.Player1Ent.Score += (int)amount;
            }
        }
        

        /// <summary>
        /// Removes the sniper from the tribal list, updates the tally and kill counters, drops a
        /// survival item and spawns gibs; the guard makes all of this run once.
        /// </summary>
        public override void Die()
        {
            if (dead) { return; }
            engine.EntitiesToRemove.Add(this);
            game.Tribals.Remove(this);
            game.tribalsGot++;
            engine.PlayCue("gib", engine.listener, emitter);
            TribalDie();
            game.SurvivalItem(Body.Position);
            game.currentKills++;
            dead = true;
           
            game.BunchOGibs(this);

        }
        /// <summary>
        /// Tests line of sight by probing points from the body toward focus, starting 100 units out
        /// and stepping 50. The first geom found that is not the sniper's own and not in Cat29 or
        /// Cat30 decides: the enemy's geom means seen, any other means blocked. If nothing
        /// qualifies, SeesEnemy stays true. With focus 260 away the probes sit at 100, 150, 200 and
        /// 250; the do-while probes 100 even when focus is closer.
        /// </summary>
        public void RayCast()
        {
            // Non-player callers run the cast at most every 0.5 seconds; between casts SeesEnemy
            // keeps its last value.
            if (NextRayCastTime > engine.TotalSeconds) { return; }
            if (Classname != "Player") { NextRayCastTime = engine.TotalSeconds + 0.5; }
            SeesEnemy = true;
            int i = 100;
            do
            {
                Vector2 RayEnd = (Body.Position) - (i * Vector2.Normalize(Body.Position - focus));
                Geom thefuckinggeom = engine.Physics.Collide(RayEnd);
                if (thefuckinggeom != null && thefuckinggeom != Geom && thefuckinggeom.CollisionCategories != CollisionCategory.Cat30 && thefuckinggeom.CollisionCategories != CollisionCategory.Cat29)
                {

                    if (enemy != null && thefuckinggeom == enemy.Geom)
                    {
                        SeesEnemy = true;
                        return;
                            // can see the bastard!
                    }
                    SeesEnemy = false;
                    return;
                }
                i += 50;
            } while (i < (Body.Position - focus).Length());
        }


        public override void Think()
        {
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
            {
                enemydistance = enemy.Body.Position - Body.Position;
            }
            focus_angle = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);
            focusdistance = Body.Position - focus;
            // Focus offset in the body's own frame; negative X means focus lies to the body's
            // right, which sets facingright.
            RelativeFocus = Vector2.Transform(focusdistance, Matrix.CreateRotationZ(-Body.Rotation));


            WeaponRotation = focus_angle;

            // Facing right mirrors the legs horizontally and flips torso and arms vertically,
            // since their rotations near π would otherwise draw them upside down.
            if (RelativeFocus.X < 0)
            {
                facingright = true;
                Legs = (SpriteEffects.FlipHorizontally);
                effects = (SpriteEffects.FlipVertically);
            }
            else
            {
                facingright = false;
                Legs = (SpriteEffects.None);
                effects = (SpriteEffects.None);
            }

            // Eases the arm and torso toward the aim angle. Between -π/2 and π/2 the arm gets
            // WeaponRotation/1.25 and the torso gets the previous frame's arm angle / 2, so the
            // torso lags one Think. For example, 0.5 gives an arm angle of 0.4, then a torso angle
            // of 0.2.
            if (WeaponRotation < 0 && WeaponRotation > -(Math.PI / 2))
            {
                TorsoRotation = WeaponSpriteRotation / TorsoRotationConstant;
                WeaponSpriteRotation = WeaponRotation / HeadRotationConstant;

            }
            else if (WeaponRotation < (Math.PI / 2) && WeaponRotation > 0)
            {
                TorsoRotation = WeaponSpriteRotation / TorsoRotationConstant;
                WeaponSpriteRotation = WeaponRotation / HeadRotationConstant;

            }
            else if (WeaponRotation < Math.PI && WeaponRotation > Math.PI / 2)
            {
                // Angles near π are eased relative to π: for 2.5 the gap 0.6416 becomes 0.5133 for
                // the arm (angle 2.628) and 0.3208 for the torso (angle 2.821).
                TorsoRotation = (Math.PI) - ((Math.PI) - (WeaponRotation)) / TorsoRotationConstant;
                WeaponSpriteRotation = (Math.PI) - ((Math.PI) - (WeaponRotation)) / HeadRotationConstant;
            }
            else
            {
                // The remaining angles, from -π to -π/2, are eased relative to -π in the same way.
                TorsoRotation = (-Math.PI) + ((Math.PI) + (WeaponRotation)) / TorsoRotationConstant;
                WeaponSpriteRotation = (-Math.PI) + ((Math.PI) + (WeaponRotation)) / HeadRotationConstant;
            }

            // Pain tilt takes priority over recoil; a fresh 0.5 second pain tilt starts at 0.35
            // radians and a 0.2 second shot tilt at 0.14, leaning away from the hit side or
            // against the facing direction.
            if (PainAnimTime > engine.TotalSeconds)
            {
                rotationoffset = ((float)(PainAnimTime - engine.TotalSeconds) * 0.7f);
                if (LastPainLocation.X > Body.Position.X)
                {
                    rotationoffset *= -1;
                }
            }
            else if (ShootAnimTime > engine.TotalSeconds)
            {
                rotationoffset = ((float)(ShootAnimTime - engine.TotalSeconds) * 0.7f);
                if (facingright)
                {
                    rotationoffset *= -1;
                }
            }

            // Bleeds at the last hit point while the 3 second pain-noise window is open.
            if (LastPainLocationBody != Vector2.Zero && NextPainNoise > engine.TotalSeconds)
            {
                if (nextbloodparticle < engine.TotalSeconds)
                {
                    game.GreenBlood_bleed.Trigger(Body.Position+LastPainLocationBody);
                }
                nextbloodparticle += 0.05f;

            }
            if (health <= 0) { Die(); return; }

            if (MainAnim.IsPaused) { MainAnim.Play(); }

            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);


            if (enemy != null && !enemy.dead)
            {
                // Reruns FindWaypoints every 0.5 seconds until the enemy has been seen, then every
                // 3 seconds.
                if (NextAICheck < engine.TotalSeconds)
                {
                    FindWaypoints();
                    if (seenEnemy)
                    {
                        NextAICheck = engine.TotalSeconds + 3;
                    }
                    else
                    {
                        NextAICheck = engine.TotalSeconds + 0.5;
                    }
                }

                // seenEnemy latches, so once the target has been seen the sniper keeps moving and
                // firing even when a later cast fails.
                if (SeesEnemy) { seenEnemy = true; }

                // Until the enemy has been seen, the sniper neither moves nor fires.
                if (!seenEnemy) { return; } 

                if (NextTalk < engine.TotalSeconds)
                {
                    TribalTalk();
                    NextTalk = engine.TotalSeconds + 3;
                }
                // WeaponRotation points away from focus, so the negative scale places the muzzle
                // toward it.
                projPosition = (Body.Position) + (-85 * new Vector2((float)Math.Cos(WeaponRotation),
                    (float)Math.Sin(WeaponRotation)));

                if (nextparticle < engine.TotalSeconds)
                {
                    game.SniperFlame.Trigger(projPosition);
                    nextparticle = engine.TotalSeconds + 0.01;
                }

                if (CurrentWaypoint != null)
                {
                    if (Vector2.Distance(CurrentWaypoint.Body.Position, Body.Position) < 100)
                    {
                        // A waypoint within 100 units is dropped; the next one is Waypoints[0]
                        // only while more than one remains, otherwise the sniper heads for focus.
                        Waypoints.Remove(CurrentWaypoint);
                        if (Waypoints.Count > 1)
                        {
                            CurrentWaypoint = Waypoints[0];
                        }
                        else
                        {
                            CurrentWaypoint = null;
                        }
                    }

                    if (CurrentWaypoint == null)
                    {
                        Body.ApplyForce(50000 * Vector2.Normalize(focus - Body.Position));
                    }
                    else
                    {
                        Body.ApplyForce(50000f * Vector2.Normalize(CurrentWaypoint.Body.Position - Body.Position));
                    }
                }

                else if (enemydistance.Length() > 500)
                {
                    // With no waypoint the sniper holds range: farther than 500 from its enemy it
                    // pushes toward focus, closer than that it pushes away.
                    Body.ApplyForce(50000 * Vector2.Normalize(focus - Body.Position));
                }
                else
                {
                    Body.ApplyForce(50000 * Vector2.Normalize(Body.Position - focus));
                }

                // Can we see him?
                if (NextFire < engine.TotalSeconds)
                {
                    // Line of sight is checked before each shot; a blocked view leaves NextFire
                    // unchanged, so the check repeats next Think.
                    RayCast();
                    if (!SeesEnemy) { return; }
              
                    FireTypeFired = Weapon.Primary;
                    engine.PlayCue(FireTypeFired.FireSound, engine.listener, emitter);
                    // Rotates both flash emitters' trigger offsets to the aim direction for this
                    // one trigger, then restores the saved offsets so the rotation does not build
                    // up over shots.
                    ProjectMercury.Emitters.Emitter flash = game.TribalMuzzle["flash"];
                    flash.ReleaseRotation = (float)WeaponRotation + MathHelper.Pi;
                    Vector2 flashOffset = flash.TriggerOffset;
                    flash.TriggerOffset = Vector2.Transform(flash.TriggerOffset, Matrix.CreateRotationZ(flash.ReleaseRotation));

                    ProjectMercury.Emitters.Emitter flash2 = game.TribalMuzzle["Copy of flash"];
                    flash2.ReleaseRotation = (float)WeaponRotation + MathHelper.Pi;
                    Vector2 flash2Offset = flash2.TriggerOffset;
                    flash2.TriggerOffset = Vector2.Transform(flash2.TriggerOffset, Matrix.CreateRotationZ(flash2.ReleaseRotation));

                    game.TribalMuzzle.Trigger(projPosition);

                    flash.TriggerOffset = flashOffset;
                    flash2.TriggerOffset = flash2Offset;

                    // Fires numberof projectiles from the shared pool, each with random spread; an
                    // empty pool ends the volley early and skips the recoil tilt and flying sound.
                    for (int I = 1; I <= FireTypeFired.numberof; I += 1)
                    {
                        if (game.FreeProjectiles.Count == 0)
                        {
                            NextFire = engine.gameTime.TotalGameTime.TotalSeconds + FireTypeFired.NextFire;
                            return;
                        }
                        LastProjectile = game.FreeProjectiles[0];
                        LastProjectile.Initialize(Weapon, FireTypeFired, this, projPosition);

                        LastProjectile.Body.Rotation = (float)(WeaponRotation + Engine.RandomBetween(-FireTypeFired.spread, FireTypeFired.spread));
                        // The force points opposite the projectile's rotation, that is toward
                        // focus, with magnitude fireforce.
                        LastProjectile.Body.ApplyForce(new Vector2(
                            ((float)Math.Cos((double)LastProjectile.Body.Rotation) * -FireTypeFired.fireforce),
                            (((float)Math.Sin((double)LastProjectile.Body.Rotation) * -FireTypeFired.fireforce))));

                    }


                    if (ShootAnimTime < engine.TotalSeconds)
                    {
                        ShootAnimTime = engine.TotalSeconds + 0.2f;
                    }


                    // Only the last projectile of a volley carries the flying sound.
                    if (FireTypeFired.FlyingSound != null && FireTypeFired.FlyingSound != "")
                    {
                        LastProjectile.FlyingSound = engine.Sound.GetCue(FireTypeFired.FlyingSound);
                        LastProjectile.FlyingSound.Apply3D(engine.listener, emitter);
                        LastProjectile.FlyingSound.Play();
                    }



                    NextFire = engine.TotalSeconds + FireTypeFired.NextFire;
                }
            }
            else { SeesEnemy = false; }
        }
    }

    /// <summary>
    /// Background creature that ignores collisions, explosions, gravity and damage and wanders back
    /// and forth near its spawn point while a player is found.
    /// </summary>
    class Beetle : Entity
    {
        CapsizedGame game;
        AnimatedTexture WalkAnim;
        AnimatedTexture IdleAnim;

        /// <summary>
        /// First goal is up to 500 units either side of the spawn along world X; Think replaces it
        /// with goals in the body's frame.
        /// </summary>
        Vector2 nextGoal;
        Vector2 nextRelativeGoal;
        Vector2 goalDistance;

        public Beetle(Engine engine, Vector2 Position, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            startRotation = rotation;

            Classname = "Beetle";

            DefaultTextureName = "Enemies\\beetle\\base";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            WalkAnim = new AnimatedTexture(Vector2.Zero, 0, 1, 1);
            WalkAnim.Load(engine.Content, "Enemies\\beetle\\walk", 6, 15);

            IdleAnim = new AnimatedTexture(Vector2.Zero, 0, 1, 1);
            IdleAnim.Load(engine.Content, "Enemies\\beetle\\idle", 6, 10);

            
            allowrotation = true;
            MOI_Ratio = 5;
            enemysight = 1200f;
            width = 154;
            height = 105;
            // With mass 2, the 1000 force from Think gives an acceleration of 500.
            mass = 2;
            health = 100;

            NoPlayerCollide = true;
            PersonalGravity = true;

            InBackground = true;
            IgnoreCollisions = true;
            IgnoreExplosions = true;
            IgnoreGravity = true;

            nextGoal.Y = StartPosition.Y;
            nextGoal.X = StartPosition.X + Engine.RandomBetween(-500, 500);
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            // Shows the idle animation below speed 40 and the walk animation otherwise.
            if (Body.LinearVelocity.Length() < 40)
            {
                SpriteBatch.Draw(IdleAnim.Texture, Body.DrawPosition, IdleAnim.sourcerect, Color, Body.DrawRotation, IdleAnim.Origin, IdleAnim.Scale, effects, IdleAnim.Depth);
            }
            else
            {
                SpriteBatch.Draw(WalkAnim.Texture, Body.DrawPosition, WalkAnim.sourcerect, Color, Body.DrawRotation, WalkAnim.Origin, WalkAnim.Scale, effects, WalkAnim.Depth);
            }
        }

        /// <summary>
        /// Damage is ignored, so health does not drop through Pain.
        /// </summary>
        public override void Pain(Vector2 Location, float amount)
        {
        }

        public override void Die()
        {
            if (dead) { return; }
            // Counts toward currentKills but, unlike the sniper, touches no tribal list or tally.
            game.currentKills++;
            engine.EntitiesToRemove.Add(this);
            engine.PlayCue("gib", engine.listener, emitter);
            dead = true;
        }

        public override void Think()
        {
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
            {
                enemydistance = enemy.Body.Position - Body.Position;
            }
            // Die does not end this Think; the rest of the update still runs this frame.
            if (health <= 0) { Die(); }

            // Speed decays by 5% per Think, so the beetle settles when no force is applied.
            Body.LinearVelocity *= 0.95f; // DAMP LINEAR

            if (Body.LinearVelocity.Length() > 40)
            {
                RelativeLinearVelocity = Vector2.Transform(Body.LinearVelocity, Matrix.CreateRotationZ(-Body.Rotation));

                // Facing changes only past ±70 in body-relative X speed, so between those values
                // the previous facing is kept.
                if (RelativeLinearVelocity.X > 70) { effects = (SpriteEffects.None); }
                else if (RelativeLinearVelocity.X < -70) { effects = (SpriteEffects.FlipHorizontally); }

                if (WalkAnim.IsPaused) { WalkAnim.Play(); }
                WalkAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
            }
            else
            {
                if (IdleAnim.IsPaused) { IdleAnim.Play(); }
                IdleAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
            }

            RelativeLinearVelocity = Vector2.Transform(Body.LinearVelocity, Matrix.CreateRotationZ(-Body.Rotation));


            // Every 5 to 9 seconds picks a goal up to 150 units from the spawn along the body's
            // own X axis; at rotation π/2 an offset of (100, 0) becomes (0, 100) in world space.
            if (nextMovement < engine.TotalSeconds)
            {
                nextRelativeGoal = new Vector2(Engine.RandomBetween(-150, 150), 0);
                nextGoal = StartPosition + Vector2.Transform(nextRelativeGoal, Matrix.CreateRotationZ(Body.Rotation));
                nextMovement = engine.TotalSeconds + Engine.RandomBetween(5, 9);
            }

            goalDistance = nextGoal - Body.Position;
            // Moves only while an enemy is found and the goal is more than 50 units away, so the
            // beetle stops near its goal and stays put without players.
            if (enemy != null &&
            goalDistance.Length() > 50)
            {
                Body.ApplyForce(Vector2.Normalize(goalDistance) * 1000);
            }
                       
        }
    }
}
