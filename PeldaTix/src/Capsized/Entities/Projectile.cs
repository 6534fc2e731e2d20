/*
 * Drives a pooled physics projectile from spawn to death: Initialize takes an idle instance out of
 * one of the game's free lists (FreeProjectiles or FreeProjectilesGeom) and adds it to
 * game.Projectiles, and Die reverses that and puts it back on the list that matches whether it has
 * a geom. While it is live, Think runs each frame. It keeps stuck projectiles attached, steers
 * guided and homing shots, pulls things in for BFG shots, emits trails and ends the projectile
 * when its time runs out or its health drops below zero. OnCollide decides, per contact, whether
 * the physics engine resolves the hit and which fire-type behaviour (explode, stick, bounce, hook,
 * die) applies. RailGunFire is a separate ray walk that damages everything along the projectile's
 * heading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;

namespace PeldaTix.Capsized.Entities
{
    /// <summary>
    /// The projectile's behaviour is driven almost entirely by the FireType flags copied in at
    /// Initialize, so one instance can be reused for any weapon.
    /// </summary>
    public class Projectile : Entity
    {
        CapsizedGame game;

        public Weapon WeaponType;
        public FireType firetype;

        public Entity Attacker; //what spawned the projectile

        /// <summary>
        /// Absolute expiry time in engine seconds, not a duration; Think compares it directly
        /// against engine.TotalSeconds.
        /// </summary>
        public double lifetime; //how long it lives before exploding
        /// <summary>
        /// Engine time at which Initialize last ran; Die uses it to pick out flamer particles that
        /// are older than this shot.
        /// </summary>
        public double inception;

        public bool attached;
        public bool pushedaway;
        public Cue FlyingSound;

        /// <summary>
        /// Counted in OnCollide and bounces; stickonimpact only sticks at 0, explodefirstimpact
        /// needs fewer than 2, and tribal trails stop at 2.
        /// </summary>
        int impacts; //how many times it has impacted off the level
        /// <summary>
        /// Absolute engine time before which no new trail particle is triggered.
        /// </summary>
        double nexttrail; //how long till next trail particle effect

        Geom pickedgeom; //used for projectiles that ignore all collisions (bfg/spreadfire) - do theor own collision checking.

        public bool PrimarySpawned = false; //for second-primary shots, we don't want them to spawn further secondary shots
        public bool NoCollide = false;

        /// <summary>
        /// Set together on the first impact of a stickonimpact shot: the body it sticks to, its
        /// offset from that body, both rotations at that moment and, for characters, which way the
        /// character faced. Think uses them each frame to follow the body.
        /// </summary>
        public Body StuckTo;
        public Vector2 StuckToOffset;
        public float StuckTo_OriginalRotation;
        public float StuckTo_MyRotation;
        public Entity StuckToEnt;
        public bool FacingRight;

        /// <summary>
        /// Projectiles are built once and parked in a pool; the geom flag decides whether the
        /// physics engine reports contacts or Think must test for overlap itself.
        /// </summary>
        public Projectile(Engine engine, bool geom) //has geom is used for projs that are to collide with the level
        {
            this.engine = engine;
            Classname = "Projectile";
            game = (CapsizedGame)engine.Gamecode;

            // Starts static, hidden and dead so an unused pooled instance takes no part in physics
            // or drawing until Initialize runs.
            IsStatic = true; //all projectiles spawn as static, but can be made dynamic depending on fire type.
            nodraw = true; //dependent on what the fire type is

            width = 10; //size depends on fire type
            height = 10;
            mass = 1; //mass depends on fire type
            health = 5;
            dead = true;
            NoDisable = true;
            IgnoreExplosions = true;;

            // Projectiles without a geom rely on the point test in Think to find what they touch.
            if (!geom)
            {
                IgnoreCollisions = true;
            }
        }

        /// <summary>
        /// Precondition: the instance is idle in the free list that matches its IgnoreCollisions
        /// setting, because that list is where the last step removes it from.
        /// </summary>
        public void Initialize(Weapon WeaponType, FireType FireType, Entity Attacker, Vector2 Position)
        {
            Body.Enabled = true;

            // A reused body may still carry velocity and pending forces from its last flight, so
            // they are wiped before the new shot starts.
            Body.LinearVelocity = Vector2.Zero;
            Body.ClearForce();
            Body.ClearImpulse();
            Body.ClearTorque();

            Body.IsQuadraticDragEnabled = true;

            firetype = FireType;

            this.WeaponType = WeaponType;

            // Example: at TotalSeconds 10 with lifetime 2 the shot expires at 12, and a
            // lifetime_random above 0 moves that by Engine.RandomBetween(-lifetime_random,
            // lifetime_random).
            lifetime = engine.TotalSeconds + (double)firetype.lifetime;
            if (firetype.lifetime_random > 0)
            {
                lifetime += Engine.RandomBetween(-firetype.lifetime_random, firetype.lifetime_random);
            }

            MainTexture = firetype.projTexture;

            this.Attacker = Attacker;
            this.WeaponType = WeaponType;
            Body.Position = Position;

            // Mass, gravity flag, drawing and restitution all come from the fire type, so the same
            // instance behaves differently per weapon.
            Body.Mass = firetype.mass;
            Body.gravity = game.WorldGravity;

            Body.IsStatic = false;
            impacts = 0;
            pushedaway = false;

            Body.IgnoreGravity = firetype.ignoregravity;
            nodraw = firetype.nodraw;

            health = 5; //to destroy simple projectiles

            inception = engine.TotalSeconds;
            dead = false;

            // Sticking shots are added to the background entity list here and taken out again in
            // Die under the same flag.
            if (firetype.stickonimpact)
            {
                InBackground = true;
                engine.EntitiesBackground.Add(this);
            }

            additive = firetype.fullbright;

            // Moves the projectile from the idle pool into the live list that the BFG pull in
            // Think walks.
            game.Projectiles.Add(this);
            if (!IgnoreCollisions)
            {
                Geom.RestitutionCoefficient = firetype.RestitutionCoefficient;
                game.FreeProjectilesGeom.Remove(this);
            }
            else
            {
                game.FreeProjectiles.Remove(this);
            }
        }

        /// <summary>
        /// Tears down a live projectile and returns it to the pool, first spawning any secondary or
        /// cluster shots from its current position.
        /// </summary>
        public override void Die()
        {
            // Guards against a second Die in the same frame (for example explode-on-enemy followed
            // by dieonimpact) adding the instance to the free list twice.
            if (dead)
            {
                return;
            }

            if (firetype.diewithsecondary && game.FreeProjectiles.Count > 0)
            {
                // Takes the front free projectile; no secondary is spawned when the pool is empty.
                Projectile proj = game.FreeProjectiles[0];
                // The secondary spawns within 10 units on each axis of this shot, uses the
                // weapon's Secondary fire type and keeps the same Attacker so ownership checks in
                // OnCollide still apply.
                proj.Initialize(WeaponType, WeaponType.Secondary, Attacker, Body.Position + new Vector2(Engine.RandomBetween(-10, 10), Engine.RandomBetween(-10, 10)));
                // Think skips guiding for shots marked this way, so the secondary does not steer
                // toward the mouse or focus.
                proj.PrimarySpawned = true;

                // The cue is placed using this dying projectile's emitter, so the secondary's
                // sound starts where it spawned.
                if (WeaponType.Secondary.FlyingSound != null && WeaponType.Secondary.FlyingSound != "")
                {
                    proj.FlyingSound = engine.Sound.GetCue(WeaponType.Secondary.FlyingSound);
                    proj.FlyingSound.Apply3D(engine.listener, emitter);
                    proj.FlyingSound.Play();
                }
            }

            // A cluster bomb tries to release eight Primary shots within 100 units on each axis,
            // and stops as soon as the free pool is empty.
            if (firetype.clusterbomb)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (game.FreeProjectiles.Count == 0)
                    {
                        return;
                    }
                    Projectile proj = game.FreeProjectiles[0];
                    proj.Initialize(WeaponType, WeaponType.Primary, Attacker, Body.Position + new Vector2(Engine.RandomBetween(-100, 100), Engine.RandomBetween(-100, 100)));

                    // Each cluster shot gets a random angle in ±6.28 radians, and the force is
                    // applied along the negated (cos, sin) of that angle, matching the convention
                    // in Think where rotation points opposite to travel.
                    proj.Body.Rotation = Engine.RandomBetween(-6.28f, 6.28f); //fully random all 360 degrees
                    proj.Body.ApplyForce(new Vector2((float)Math.Cos(proj.Body.Rotation) * -WeaponType.Primary.fireforce, (float)Math.Sin(proj.Body.Rotation) * -WeaponType.Primary.fireforce));
                }
            }

            // For muzzle flash types 3 and 4 this walks emitter index 1 of the flamer or acid
            // effect and sets Inception to 0 on each active particle born 0.05 s or more before
            // this shot.
            if (firetype.muzzleflashtype == 3) //fake out the flamer a little
            {
                for (int i = 0; i < game.FlamerFlame[1].ActiveParticlesCount; i++)
                {
                    if (game.FlamerFlame[1].Particles[i].Inception <= inception - 0.05f)
                    {
                        game.FlamerFlame[1].Particles[i].Inception = 0;
                    }
                }
            }
            else if (firetype.muzzleflashtype == 4)
            {
                for (int i = 0; i < game.FlamerAcid[1].ActiveParticlesCount; i++)
                {
                    if (game.FlamerAcid[1].Particles[i].Inception <= inception - 0.05f)
                    {
                        game.FlamerAcid[1].Particles[i].Inception = 0;
                    }
                }
            }

            // dereference everything
            dead = true;
            // Hidden and disabled as a static body so the pooled instance neither draws nor takes
            // part in physics until it is initialised again.
            nodraw = true;

            if (FlyingSound != null)
            {
                FlyingSound.Stop(AudioStopOptions.AsAuthored);
                FlyingSound = null;
            }

            Body.Enabled = false;
            Body.IsStatic = true;
            StuckTo = null;
            StuckToEnt = null;
            PrimarySpawned = false;

            // Mirrors the background-list add in Initialize; it must key on the same fire-type
            // flag or the entity would stay in that list.
            if (firetype.stickonimpact)
            {
                InBackground = false;
                engine.EntitiesBackground.Remove(this);
            }

            game.Projectiles.Remove(this);

            // Returns to the same pool Initialize took it from, chosen by whether it has a geom.
            if (!IgnoreCollisions)
            {
                game.FreeProjectilesGeom.Add(this);
            }
            else
            {
                game.FreeProjectiles.Add(this);
            }
        }

        /// <summary>
        /// Only lowers health; Think checks for health below zero and does the explosion and Die.
        /// With the starting health of 5, two hits of 3 leave -1 and trigger it.
        /// </summary>
        public override void Pain(Vector2 Location, float amount)
        {
            health -= amount;
        }

		//properly sets off landmines, bombs, etc
		public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
		{
            // Returning false tells the physics engine to ignore this contact; true lets it
            // resolve the collision normally. Dead, non-colliding or parked static projectiles
            // never react.
            if (dead) return false;
            if (NoCollide) return false;
            if (Body.IsStatic) return false;

            // BFG shots bounce off static bodies and pass through everything dynamic; none of the
            // checks below apply to them.
            if (firetype.isBFG)
            {
                if (geom2.Body.IsStatic)
                {
                    return true; //allow BFG to bounce on static objects
                }
                else
                {
                    return false;
                }
            }

            if (geom2.Body.IsStatic && geom2.FrictionCoefficient == 0)
            {
                return false; //ignore LightBeamBlack
            }

			// Contacts with an entity go through the ownership and filter checks below; contacts
			// with untagged geoms only check ignoreBrushes.
			if (geom2.Body.Tag != null)
			{
				Entity impact = (Entity)geom2.Body.Tag;

                //prevent certain stuff from triggering collision detection
                if (impact.noprojectiles)
                {
                    return false;
                }
                // Keeps self-damaging fire types from setting off entities that opt out of them.
                if(impact.noprojectiles_selfdamage && firetype.selfdamage)
                {
                    return false;
                }

				//don't collide with our projectiles, ignore projectiles when hooking owner, and don't damage anything
				if (impact == Attacker)
				{
					return false;
				}

                // These checks only apply to player-fired shots; enemy shots go straight on to the
                // fire-type checks below.
                if (Attacker.Classname == "Player") //not to affect enemies
                {
                    if (impact.bounceProjectiles)
                    {
                        // Only the first contact reverses velocity. The reflecting entity then
                        // becomes the Attacker, so later contacts with it are dropped by the
                        // Attacker check above.
                        if (impacts == 0)
                        {
                            Body.LinearVelocity = Body.LinearVelocity * -1;
                            impacts += 1;
                            Attacker = impact;
                        }
                        return false;
                    }

                    // Any hit on the body the player currently holds with a fixed hook spring is
                    // ignored.
                    Player p = (Player)Attacker;
                    if (p.Hook_fixed != null && p.Hook_fixed.Body == impact.Body)
                    {
                        return false; //ignore impact with projectiles hooked when we're hooking
                    }

                    // Outside deathmatch, one player's shots never touch another player.
                    if (impact.Classname == "Player" && engine.gametype != GameType.DEATHMATCH)
                    {
                        return false;
                    }
                }

                // Railgun shots never collide with entities here; RailGunFire does their damage.
                if(firetype.railgunfire)
                {
                    return false;
                }

                if (impact.IgnoreCollisions)
                {
                    return false;
                }

                if (impact.IgnoreWorldCollisions)
                {
                    return false;
                }

                // Projectiles and hooks never collide with other projectiles or hooks.
                if (impact.Classname == "Projectile")
                {
                    return false;
                }
                if (impact.Classname == "Hook")
                {
                    return false;
                }

                // The explosion goes through ProjectileExplode with the struck geom. The contact
                // is then ignored because the projectile is already dead.
                if (firetype.explodeonenemy)
                {
                    game.ProjectileExplode(this, Attacker, Body, geom2, firetype);
                    Die();
                    return false;
                }
            }
            else
            {
                // Untagged geoms count as level brushes, which some fire types pass through.
                if (firetype.ignoreBrushes)
                {
                    return false; //ignore impacts on static nonentity geoms
                }
            }

            // A hook shot attaches only while the attacker has no active spring; the cast assumes
            // the attacker is a Character.
            if (firetype.isHook && ((Character)Attacker).Hook == null)
            {
                Entity geomenemy = null;
                bool hookimpact = false;

                // For a tagged entity the hook needs Hookable, and some static entity classes are
                // made dynamic so the spring can move them.
                if (geom2.Body.Tag != null) //we assume we impacted something static and can attach here
                {
                    geomenemy = (Entity)geom2.Body.Tag;
                    if (!geomenemy.Hookable) return false;

                    if((geomenemy.Classname == "Urchin" || geomenemy.Classname == "Egg" || geomenemy.Classname == "Torch") && geomenemy.Body.IsStatic)
                    {
                        geomenemy.Body.ClearForce();
                        geomenemy.Body.ClearImpulse();
                        geomenemy.Body.ClearTorque();
                        geomenemy.Body.IsStatic = false;
                    }
                }
                else if(geom2.Tag != null)
                {
                    // An untagged geom with a Tag is treated as a Brush; brushes attached to the
                    // world are marked as fixed anchors.
                    Brush brush = (Brush)geom2.Tag;
                    if (brush.attachedtoworld != 0)
                    {
                        hookimpact = true;
                    }
                }

                // Keeps the hook alive for 50 s while attached; when it expires, Think calls
                // releaseHook on the Player.
                lifetime = engine.TotalSeconds + 50; //to keep visible while hook is attached
                // Light (mass below 100), dynamic, unanchored brushes and HookableGrav entities
                // are pulled toward the player's fixed hook point by a fixed spring. Anything else
                // is joined to the player's body by a two-body spring, so a heavy or static target
                // pulls the player instead.
                if ((geom2.Body.Mass < 100 && !geom2.Body.IsStatic && !hookimpact && geomenemy == null) || (geomenemy != null && geomenemy.HookableGrav))
                {
                    ((Character)Attacker).Hook = ControllerFactory.Instance.CreateFixedLinearSpring(engine.Physics, geom2.Body, Vector2.Zero, ((Player)Attacker).hookPosition_fixed, 2000, 100);
                    ((Character)Attacker).Hook_fixed = ((Character)Attacker).Hook as FixedLinearSpring;
                    ((Character)Attacker).Hook_fixed.RestLength = 0;

                    // A brush hooked this way is added to the player's NoCollisionBrushes and
                    // records the player's geom in TempNoCollide, but only when no geom is
                    // recorded there yet.
                    if (geomenemy == null && ((Brush)geom2.Tag).TempNoCollide == (Geom)null)
                    {
                        ((Character)Attacker).NoCollisionBrushes.Add((Brush)geom2.Tag);
                        ((Brush)geom2.Tag).TempNoCollide = Attacker.Geom;
                    }
                }
                else //attach between object and player
                {
                    ((Character)Attacker).Hook = ControllerFactory.Instance.CreateLinearSpring(engine.Physics, geom2.Body, geom2.Body.GetLocalPosition(Body.Position), ((Character)Attacker).Body, ((Character)Attacker).hookPosition - ((Character)Attacker).Body.Position, 500f, 10f);
                    ((Character)Attacker).Hook_main = ((Character)Attacker).Hook as LinearSpring;

                    // For dynamic targets that are not world-anchored brushes, the multipliers
                    // weight the spring at 1.4 on the target and 0.25 on the player.
                    if (!geom2.Body.IsStatic)
                    {
                        if (geom2.Tag == null || ((Brush)geom2.Tag).attachedtoworld == 0)
                        {
                            ((Character)Attacker).Hook_main.Body1Multiply = 1.4f;
                            ((Character)Attacker).Hook_main.Body2Multiply = 0.25f;
                        }
                    }

                    ((Character)Attacker).Hook_main.RestLength = 0;
                }

                // ShipMate and ShipPart bodies are cleared and made dynamic so the hook can move
                // them; a hooked GreenBlast starts feeling gravity and is flagged deactive.
                if (geom2.Body.Tag != null)
                {
                    if (((Entity)geom2.Body.Tag).Classname == "ShipMate")
                    {
                        geom2.Body.ClearForce();
                        geom2.Body.ClearImpulse();
                        geom2.Body.ClearTorque();
                        geom2.Body.IsStatic = false;
                    }
                    else if (((Entity)geom2.Body.Tag).Classname == "ShipPart")
                    {
                        geom2.Body.ClearForce();
                        geom2.Body.ClearImpulse();
                        geom2.Body.ClearTorque();
                        geom2.Body.IsStatic = false;
                    }
                    if(((Entity)geom2.Body.Tag).Classname == "GreenBlast")
                    {
                        geom2.Body.IgnoreGravity = false;
                        ((GreenBlast)geom2.Body.Tag).deactive = true;
                    }
                }

                engine.PlayCue("hook_impact", engine.listener, emitter);
                hookimpact = true;
            }


            // Wall bounces reverse velocity without letting the physics engine resolve the
            // contact, and each one counts toward impacts.
            if (firetype.bounceOnWall)
            {
                if (geom2.Body.IsStatic == true)
                {
                    Body.LinearVelocity = Body.LinearVelocity * -1;
                    impacts++;
                    return false;
                }
            }

			// Explodes while the impact count is still below 2; the projectile is not killed here
			// unless dieonimpact also applies.
			if (firetype.explodefirstimpact)
			{
				if (impacts < 2) //hasn't impacted yet
				{
					game.ProjectileExplode(this, Attacker, Body, geom2, firetype);
				}
			}

            // Only the first impact sticks: the body turns static and records offset and rotations
            // for Think. Returning false stops the engine from bouncing it.
            if (firetype.stickonimpact)
            {
                if (impacts == 0)
                {
                    Body.IsStatic = true;
                    StuckTo = geom2.Body;
                    // Example: a shot at (110, 50) hitting a body at (100, 50) stores offset (10,
                    // 0), which Think rotates with the body.
                    StuckToOffset = Body.Position - StuckTo.Position;
                    StuckTo_OriginalRotation = StuckTo.Rotation;
                    StuckTo_MyRotation = Body.Rotation;

                    if (geom2.Body.Tag != null)
                    {
                        StuckToEnt = ((Entity)geom2.Body.Tag);
                        if(StuckToEnt.isCharacter)
                        {
                            FacingRight = ((Character)StuckToEnt).facingright;
                        }
                    }

                    return false;
                }
            }

            // Railgun shots die only on static geometry, so they keep flying through dynamic
            // bodies.
            if (firetype.dieonimpact == true)
            {
                if (!firetype.railgunfire || geom2.Body.IsStatic)
                {
                    Die();
                }
            }

            impacts++;
            return true;
		}

        /// <summary>
        /// Walks a ray from 100 units ahead of the body in 50-unit steps until the step reaches the
        /// distance to focus. At each step it tests a point, triggers the matching beam effect and
        /// damages and pushes what it finds. It stops at level geometry or a blocking target.
        /// </summary>
        public void RailGunFire(float trailtype)
        {
            //fires everything in a precise line, in a giant ray, until it impacts a level wall. impacts everything equally hard, no matter how far away.
            Geom geom;
            int deviation = 100;
            Vector2 deviationpos;
            Geom hitgeom = null;

            // A do-while, so at least one sample is taken even if focus is closer than 100 units.
            // Example: focus 400 away samples at 100, 150 and so on up to 350, six points in all.
            do
            {
                // Subtracting the rotation vector walks forward, because rotation points opposite
                // to the direction of travel.
                deviationpos = Body.Position - (deviation * new Vector2((float)Math.Cos(Body.Rotation), (float)Math.Sin(Body.Rotation)));
                geom = engine.Physics.Collide(deviationpos);

                if (trailtype == 5)
                {
                    LineEmitter t1 = (LineEmitter)game.Railgun["lightning"];
                    t1.Angle = Body.Rotation;
                    LineEmitter t2 = (LineEmitter)game.Railgun["smoke"];
                    t2.Angle = Body.Rotation;
                    LineEmitter t3 = (LineEmitter)game.Railgun["core"];
                    t3.Angle = Body.Rotation;

                    game.Railgun.Trigger(deviationpos);
                }
                else if (trailtype == 7)
                {
                    LineEmitter t1 = (LineEmitter)game.HeavyGuardRail["rail"];
                    t1.Angle = Body.Rotation;
                    LineEmitter t2 = (LineEmitter)game.HeavyGuardRail["laser"];
                    t2.Angle = Body.Rotation;

                    game.HeavyGuardRail.Trigger(deviationpos);
                }

                // The projectile's own geom and Cat30 geoms are skipped, and the walk simply moves
                // on.
                if (geom != null && geom != this.Geom && geom.CollisionCategories != CollisionCategory.Cat30)
                {
                    // Dynamic bodies and tagged entities are hit; an untagged static geom is level
                    // geometry and ends the ray through the break below.
                    if (geom.Body.IsStatic == false || geom.Body.Tag != null)
                    {
                        // Only the last geom hit is remembered, so consecutive samples inside one
                        // body damage it once. Because continue goes to the loop condition in a
                        // do-while, the step is added first.
                        if (geom == hitgeom)
                        {
                            deviation += 50; //don't impact the same target twice (bellybash, etc)
                            continue; //skip the tests below
                        }

                        // Shields, a stunned EndBoss whose stun time has passed, a warping Priest
                        // and a Player with an active shield power-up each end the whole ray
                        // before taking damage.
                        if (geom.Body.Tag != null)
                        {
                            if (((Entity)geom.Body.Tag).Classname == "Shield") //don't go through shields
                            {
                                return;
                            }
                            else if (((Entity)geom.Body.Tag).Classname == "EndBoss")
                            {
                                EndBoss eb = (EndBoss)geom.Body.Tag;
                                if (eb.stunnedtime != 0 && eb.stunnedtime < engine.TotalSeconds)
                                {
                                    return;
                                }
                            }
                            else if (((Entity)geom.Body.Tag).Classname == "Priest")
                            {
                                if (((Priest)geom.Body.Tag).WarpTime > engine.TotalSeconds)
                                {
                                    return;
                                }
                            }
                            else if (((Entity)geom.Body.Tag).Classname == "Player")
                            {
                                if(((Player)geom.Body.Tag).Powerup_shield > engine.TotalSeconds)
                                {
                                    return;
                                }
                            }

                            ((Entity)geom.Body.Tag).LastAttacker = Attacker;
                            ((Entity)geom.Body.Tag).Pain(geom.Body.Position, firetype.expdamage);
                        }

                        // Every target takes the same expdamage and expforce whatever its
                        // distance, pushed forward along the heading at the sample point.
                        geom.Body.ApplyForceAtWorldPoint(-firetype.expforce * new Vector2((float)Math.Cos(Body.Rotation), (float)Math.Sin(Body.Rotation)), deviationpos);

                        hitgeom = geom; //so we don't impact again on the way through
                    }
                    else
                    {
                        break;
                    }
                }

                // Advance to the next sample, 50 units further along the ray.
                deviation += 50;

            } while (deviation < (Body.Position - focus).Length());
        }

		/// <summary>
		/// Per-frame update for a live projectile. Order matters: sticking first, then facing,
		/// expiry (which returns), overlap test, steering, BFG pull, health death and finally
		/// trails.
		/// </summary>
		public override void Think()
		{
            if (dead)
            {
                return;
            }

            // A stuck projectile dies with the body it is stuck to once that body is disposed.
            if (StuckTo != null)
            {
                if (StuckTo.IsDisposed)
                {
                    Die();
                    return;
                }

                // On characters the projectile also mirrors when the character turns. It compares
                // the current facing with the facing recorded at stick time.
                if(StuckToEnt != null && StuckToEnt.isCharacter)
                {
                    Character c = (Character)StuckToEnt;
                    if((FacingRight && c.facingright) || (!FacingRight && !c.facingright))
                    {
                        // The stored offset is rotated by how far the host has turned since the
                        // hit; for example, offset (10, 0) after a quarter turn becomes about (0,
                        // 10).
                        Matrix f_mat_matrix = Matrix.CreateRotationZ(StuckTo.Rotation - StuckTo_OriginalRotation);
                        Vector2 f_mat_vec = Vector2.Transform(StuckToOffset, f_mat_matrix);

                        Body.Position = StuckTo.Position + f_mat_vec;

                        effects = SpriteEffects.None;
                        Body.Rotation = StuckTo_MyRotation;
                    }
                    else
                    {
                        //create a matrix, take the difference in angles between the original rotation and the new one.

                        Matrix f_mat_matrix = Matrix.CreateRotationZ(StuckTo.Rotation - StuckTo_OriginalRotation);
                        Vector2 f_mat_vec = Vector2.Transform(StuckToOffset, f_mat_matrix);

                        // Mirroring the X offset puts the projectile on the other side when the
                        // character faces the other way; an offset of (10, 0) with no rotation
                        // becomes (-10, 0).
                        f_mat_vec.X = -f_mat_vec.X;

                        Body.Position = StuckTo.Position + f_mat_vec;

                        effects = SpriteEffects.FlipHorizontally;
                        // Reflects the stored angle about the vertical to match the flipped
                        // sprite.
                        Body.Rotation = -(StuckTo_MyRotation - MathHelper.Pi);
                    }
                }
                else
                {
                    //create a matrix, take the difference in angles between the original rotation and the new one.
                    Matrix f_mat_matrix = Matrix.CreateRotationZ(StuckTo.Rotation - StuckTo_OriginalRotation);
                    // Non-character hosts carry the projectile along by the same rotated offset,
                    // and its angle turns by the host's change in rotation.
                    Vector2 f_mat_vec = Vector2.Transform(StuckToOffset, f_mat_matrix);

                    Body.Position = StuckTo.Position + f_mat_vec;

                    Body.Rotation = StuckTo.Rotation - StuckTo_OriginalRotation + StuckTo_MyRotation;
                }
            }

            #region sound
            if (FlyingSound != null)
            {
                FlyingSound.Apply3D(engine.listener, emitter);
            }
            #endregion

            // Free-flying shots face away from their velocity, for example velocity (1, 0) gives
            // rotation Pi; other code relies on this reversed convention.
            if (!firetype.isHook && StuckTo == null)
            {
                Body.Rotation = (float)Math.Atan2(Body.LinearVelocity.Y, Body.LinearVelocity.X) + MathHelper.Pi;
            }

            // Expiry optionally explodes without a struck geom and always dies. A hook projectile
            // also releases the attacker's hook, which assumes the attacker is a Player.
            if (engine.TotalSeconds > lifetime)
            {
                if (firetype.explodeafterlifetime)
                {
                    game.ProjectileExplode(this, Attacker, Body, null, firetype);
                }

                Die();

                if (firetype.isHook)
                {
                    ((Player)Attacker).releaseHook();
                }

                return;
            }

            // Geomless projectiles test the single point at their position each frame and feed any
            // hit into OnCollide, skipping Cat30 and Cat31 geoms.
            if (IgnoreCollisions)
            {
                pickedgeom = engine.Physics.Collide(Body.Position);
                if (pickedgeom != null && pickedgeom.CollisionCategories != CollisionCategory.Cat30 && pickedgeom.CollisionCategories != CollisionCategory.Cat31)
                {
                    // OnCollide does not use geom1 or the contact list, so null and an empty list
                    // are enough; a body that stays overlapping is reported again on each frame.
                    OnCollide(null, pickedgeom, new ContactList(0));
                }
            }

            // Player 1's shots chase the mouse; anyone else's keep whatever focus already holds.
            if (firetype.guiding && !PrimarySpawned)
            {
                if(Attacker == game.Player1Ent)
                {
                    focus = engine.MousePosition;
                }
                
                focus_angle = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);

                Body.Rotation = focus_angle;

                // Constant pull of 50000 toward the focus. Speed is clamped per axis to ±250, so
                // diagonal speed can reach about 353.
                Body.ApplyForce(50000 * Vector2.Normalize(focus - Body.Position));

                if (Body.LinearVelocity.X > 250) Body.LinearVelocity.X = 250;
                if (Body.LinearVelocity.Y > 250) Body.LinearVelocity.Y = 250;
                if (Body.LinearVelocity.X < -250) Body.LinearVelocity.X = -250;
                if (Body.LinearVelocity.Y < -250) Body.LinearVelocity.Y = -250;
            }

            // BFG pull and damage run every frame. Projectiles and entities that ignore explosions
            // are skipped, and so is the attacker.
            if (firetype.isBFG)
            {
                foreach (Entity ent in engine.Entities)
                {
                    if (ent.Classname == "Projectile")
                    {
                        continue;
                    }

                    if (ent.IgnoreExplosions)
                    {
                        continue;
                    }

                    if (ent != Attacker)
                    {
                        Vector2 df = ent.Body.Position - Body.Position;
                        float len = df.Length();

                        // Pull falls off linearly from the centre: 600000 × (1 − len/3000), so
                        // about 400000 at 1000 units and 200000 at 2000. Nothing within 250 units
                        // is pulled.
                        if (len < 2000 && len > 250)
                        {
                            ent.Body.ApplyForce(Vector2.Normalize(Body.Position - ent.Body.Position) * 600000 * (1.0f - ((len) / 3000)));
                        }

                        // Anything within 500 units except gibs and debris takes expdamage on
                        // every frame it stays there.
                        if (len < 500)
                        {
                            if (ent.Classname != "Gib" && ent.Classname != "Debris")
                            {
                                ent.LastAttacker = Attacker;
                                ent.Pain(ent.Body.Position, firetype.expdamage);
                            }
                        }
                    }
                }

                // Moving brushes get the same pull as entities, but no damage.
                foreach (Brush brush in engine.MovingBrushes)
                {
                    Vector2 df = brush.Body.Position - Body.Position;
                    float len = df.Length();

                    if (len < 2000 && len > 250)
                    {
                        brush.Body.ApplyForce(Vector2.Normalize(Body.Position - brush.Body.Position) * 600000 * (1.0f - ((len) / 3000)));
                    }
                }

                // Other non-hook live projectiles within 800 units are drawn in with a 1 −
                // len/1000 falloff, for example 0.6 at 400 units. Those of mass below 10 get the
                // 50000 base and heavier ones 200000.
                for(int i = 0; i < game.Projectiles.Count; i++)
                {
                    float len = (game.Projectiles[i].Body.Position - Body.Position).Length();
                    if (len < 800 && game.Projectiles[i].WeaponType != null && game.Projectiles[i].firetype.isHook == false && game.Projectiles[i] != this)
                    {
                        if (game.Projectiles[i].Body.Mass < 10)
                        {
                            //pull remaining projectiles in
                            game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(Body.Position - game.Projectiles[i].Body.Position) * 50000 * (1.0f - ((len) / 1000)));
                        }
                        else
                        {
                            game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(Body.Position - game.Projectiles[i].Body.Position) * 200000 * (1.0f - ((len) / 1000)));
                        }
                    }
                }
            }

            // Homing speed is capped at ±800 per axis before any steering force is added this
            // frame.
            if (firetype.homing)
            {
                if (Body.LinearVelocity.X > 800) Body.LinearVelocity.X = 800;
                if (Body.LinearVelocity.Y > 800) Body.LinearVelocity.Y = 800;
                if (Body.LinearVelocity.X < -800) Body.LinearVelocity.X = -800;
                if (Body.LinearVelocity.Y < -800) Body.LinearVelocity.Y = -800;

                // Player shots pick the nearest target within 900 units: other players in
                // deathmatch, otherwise enemies.
                if (Attacker.Classname == "Player")
                {
                    focus = Vector2.Zero;
                    float closestdistance = float.PositiveInfinity;

                    if (engine.gametype == GameType.DEATHMATCH)
                    {
                        foreach (Entity other in game.Players)
                        {
                            if (other != Attacker)
                            {
                                float dist = Vector2.Distance(Body.Position, other.Body.Position);
                                if (dist < 900 && dist < closestdistance)
                                {
                                    closestdistance = dist;
                                    focus = other.Body.Position;
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (Entity enemy in engine.Enemies)
                        {
                            // An EndBoss is only a target while its stunnedtime is still in the
                            // future.
                            if (enemy.Classname == "EndBoss")
                            {
                                EndBoss boss = (EndBoss)enemy;
                                if (boss.stunnedtime < engine.TotalSeconds)
                                {
                                    continue;
                                }
                            }
                            
                            float dist = Vector2.Distance(Body.Position, enemy.Body.Position);
                            if (dist < 900 && dist < closestdistance)
                            {
                                closestdistance = dist;
                                focus = enemy.Body.Position;
                            }
                        }
                    }

                    // Vector2.Zero means no target was found, so a target lying exactly at the
                    // origin is never chased.
                    if (focus != Vector2.Zero)
                    {
                        focus_angle = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);
                        Body.Rotation = focus_angle;

                        Body.ApplyForce(40000 * Vector2.Normalize(focus - Body.Position));
                    }
                }
                else
                {
                    // Enemy shots steer toward the attacker's own enemy with a weaker force of
                    // 30000.
                    if (Attacker.enemy != null) //trying to prevent the occasional crash
                    {
                        focus_angle = (float)Math.Atan2(Body.Position.Y - Attacker.enemy.Body.Position.Y, Body.Position.X - Attacker.enemy.Body.Position.X);
                        Body.Rotation = focus_angle;

                        Body.ApplyForce(30000 * Vector2.Normalize(Attacker.enemy.Body.Position - Body.Position));
                    }
                }
            }

            // Health starts at 5 each time the projectile is initialised, so damage must push it
            // strictly below zero before it explodes.
            if (health < 0)
            {
				game.ProjectileExplode(this, Attacker, Body, null, firetype);

                Die();
            }

            #region trails
            // Each trail type triggers its effect at most once per interval: 0.01 s for most
            // types, 0.001 s for types 6, 8 and 10, and 0.05 s for type 9.
            if (firetype.trailtype == 1 && nexttrail < engine.TotalSeconds)
            {
                game.MortarTrail.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.01;
            }
			else if (firetype.trailtype == 2 && nexttrail < engine.TotalSeconds)
            {
                // Type 2, like type 6 below, only advances the timer. Types 5 and 7 do nothing
                // here; their effects are triggered from RailGunFire.
                nexttrail = engine.TotalSeconds + 0.01;
            }
			else if (firetype.trailtype == 3 && nexttrail < engine.TotalSeconds)
            {
                // The blaster trail emitter is turned to the projectile's rotation before
                // triggering, so particles leave along its heading.
                Emitter e = (Emitter)game.BlasterTrail["Emitter16"];
                e.ReleaseRotation = (float)Body.Rotation;

                game.BlasterTrail.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.01;
            }
			else if (firetype.trailtype == 4 && nexttrail < engine.TotalSeconds)
            {
                game.AcidTrail.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.01;
            }
			else if (firetype.trailtype == 5 && nexttrail < engine.TotalSeconds)
            {
            }
			else if (firetype.trailtype == 6 && nexttrail < engine.TotalSeconds)
            {
                //marking spell - yellow swirly
                nexttrail = engine.TotalSeconds + 0.001;
            }
			else if (firetype.trailtype == 7 && nexttrail < engine.TotalSeconds)
            {
            }
			else if (firetype.trailtype == 8 && nexttrail < engine.TotalSeconds)
            {
                //flame burst
                game.FlamerFlame.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.001;
            }
			else if (firetype.trailtype == 9 && nexttrail < engine.TotalSeconds)
            {
                game.BlasterChargedTrail.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.05;
            }
          	else if (firetype.trailtype == 10 && nexttrail < engine.TotalSeconds)
            {
                game.HagarTrail.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.001;
            }
			else if (firetype.trailtype == 11 && nexttrail < engine.TotalSeconds)
            {
                game.NanoTrail.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.01;
            }
			else if (firetype.trailtype == 12 && nexttrail < engine.TotalSeconds)
            {
                game.BlackHole.Trigger(Body.Position);
                game.BlackHole_center.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.01;
            }
			else if (firetype.trailtype == 13 && nexttrail < engine.TotalSeconds) //tribal
            {
                //if impacting a rock (or other moveable) we don't want it to trign anything
                if (StuckTo == null && impacts < 2)
                {
                    // Same rotation setup as the blaster trail; when stuck or after two impacts,
                    // neither the effect nor the timer runs.
                    Emitter e = (Emitter)game.TribalTrail["Emitter16"];
                    e.ReleaseRotation = (float)Body.Rotation;

                    game.TribalTrail.Trigger(Body.Position);
                    nexttrail = engine.TotalSeconds + 0.01;
                }
            }
			else if (firetype.trailtype == 14 && nexttrail < engine.TotalSeconds) //sniper
            {
                game.SniperFlame.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.01;   
            }
			else if (firetype.trailtype == 15 && nexttrail < engine.TotalSeconds) //black hole charged
            {
                // Types 12 and 15 use separate black-hole effects; type 12 triggers both its main
                // effect and its centre effect.
                game.BlackHole_charged.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.01;
            }
            else if (firetype.trailtype == 16 && nexttrail < engine.TotalSeconds)
            {
                game.AirgunProjectile.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.01;
            }
            #endregion
        }
    }
}
