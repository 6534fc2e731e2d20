/*
 * Serves as the abstract base for game objects, bundling a physics Body and Geom with drawing,
 * targeting, pathing, ambient effects and removal. Subclasses override the empty virtual hooks,
 * while OnCollide turns physics contacts into calls to Die, Crushed and Landing. findenemy picks
 * enemy and sets focus and focusdistance; FindWaypoints and the two ray casts then read enemy and
 * focus, so a target should be chosen first. ParticleËmitter and SoundEmitter both pick their
 * effect by the type string and share the nextparticle timestamp. Die and Remove only queue the
 * entity on the engine's EntitiesToRemove list, and Dispose frees the Body and Geom.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using PeldaTix.Capsized;


namespace PeldaTix
{
    public abstract class Entity : IDisposable
    {
        #region Variables&Methods

        //Other
        public Engine engine;
        /// <summary>
        /// The current target; findenemy sets and clears it, and FindWaypoints and both ray casts
        /// dereference it.
        /// </summary>
        public Entity enemy;
        public Texture2D MainTexture;
        public Body Body;
        public Geom Geom;
        public Entity LastAttacker;
        /// <summary>
        /// Holds the most recent contact list passed to OnCollide, replaced on every call.
        /// </summary>
        public ContactList ContactList;
        public Geom TempNoCollide;
        public Cue MainSound;
        public bool Offscreen;
        public bool NoPlayerCollide;
        /// <summary>
        /// World point the entity aims at; findenemy sets it to the target's position plus
        /// focusOffset, and the ray casts stop probing at its distance.
        /// </summary>
        public Vector2 focus;
        public Vector2 focus_nonworld;
        public Vector2 RelativeLinearVelocity;
        public Vector2 RelativeFocus;
        public bool PersonalGravity = false;
        public bool StartGravity;
        public float focus_angle;
        public bool additive;
        public bool fullbright;
        /// <summary>
        /// Positional source handed to every PlayCue and Apply3D call, so all of this entity's
        /// sounds share one 3D position.
        /// </summary>
        public AudioEmitter emitter = new AudioEmitter();
        public Color Color = Color.White;
        public bool Hookable;
        public bool HookableGrav;
        public bool noprojectiles;
        public bool noprojectiles_selfdamage;
        public float scale = 1;

        //Dying&Spawning
        public string Classname;
        public Vector2 StartPosition;
        public string DefaultTextureName;
        public double RespawnTime;

        //Sound&Particle
        public double NextPainNoise;
        public double NextHurtPain;
        public double NextTalk;
        /// <summary>
        /// Game time in seconds before which neither ParticleËmitter nor SoundEmitter does
        /// anything; both read and advance this one field, so an entity that uses both runs them on
        /// one schedule.
        /// </summary>
        public double nextparticle;
        public double nextbloodparticle;

        //AI
        public bool texturegeom;
        public bool onlyDebug;
        public float MovementSpeed;
        public Vector2 enemydistance;
        public Vector2 focusdistance;
        public Vector2 movetogoal;
        /// <summary>
        /// Detection radius used by findenemy; once a target is held it is raised to at least 1500.
        /// </summary>
        public float enemysight;  
        /// <summary>
        /// True when the last findenemy call started with no target held.
        /// </summary>
        public bool newenemy;
        public float attacksight;
        public bool nodraw;
        public bool islight;
        public float startRotation;
        public bool dead;
        public string type;
        public string type2;

        public float width;
        public float height;
        public float mass;
        public float health;
        public float RestitutionCoefficient;
        public bool IgnoreGravity;
        public bool IgnoreCollisions;
        public bool IgnoreWorldCollisions;
        public bool IgnoreExplosions;
        public bool IsStatic;
        public bool NoDisable;
        public bool colliding;
        public SpriteEffects effects;
        /// <summary>
        /// Set by OnCollide when a contact's local Y offset exceeds -40; Landing fires only when
        /// this changes from false to true.
        /// </summary>
        public bool onground;
        public bool invines;
        public bool RedBlood;
        public bool onwall_left;
        public bool onwall_right;
        public bool allowrotation;
        public bool isCharacter;
        public Geom tempgeom;
        public float OldMomentOfInertia;
        public float MOI_Ratio;
        public double nextMovement;
        public Vector2 lastForce;
        /// <summary>
        /// Offset added to the target's position to form focus.
        /// </summary>
        public Vector2 focusOffset;

        public float scaleIncrease;
        public bool inWater;
        public bool RectangleGeom = false;
        public bool stopInActivating = false;
        public int animationswitch;
        public bool seenEnemy;
        public float Staticview = 0f;

        public bool bounceProjectiles = false;

        public double nextSurvivalSpawn;

        //Firestuff
        public double onFireBlueTime;
        public double onFireGreenTime;
        public double nextFlame;
        public double nextFlamePain;

        public Vector2 LastPainLocation;
        public Vector2 LastPainLocationBody;
        public float LastPainDirection;

        public Vector2 LastFlameLocation = new Vector2(0f, 0f);

        public bool InBackground = false;
        public bool InForeground = false;
        public bool InFarBackground = false;

        public double NextRayCastTime = 0d;
        /// <summary>
        /// Set true when findenemy adopts a target in survival mode or when FindWaypoints finds no
        /// static blocker toward focus; FindWaypoints sets it false otherwise.
        /// </summary>
        public bool SeesEnemy;

        /// <summary>
        /// Nearest waypoint chosen by FindWaypoints; it is also the first element of Waypoints.
        /// </summary>
        public Capsized.Entities.Waypoint CurrentWaypoint;
        /// <summary>
        /// Path built by FindWaypoints; it has to exist before that method runs, since it is
        /// cleared without a null check.
        /// </summary>
        public List<Capsized.Entities.Waypoint> Waypoints;
        public double NextAICheck = 0d;

        public virtual void Initialize(Engine engine, Vector2 Position) { }

        public virtual void Think() { }

        public virtual void OnSeperate(Geom geom1, Geom geom2) { }

        public virtual void Crushed(float Amount, float Mass, Vector2 Velocity) { }

        public virtual void Landing(float Amount) { }

        public virtual void Pain(Vector2 location, float amount) {
        }

        public virtual void Draw(SpriteBatch SpriteBatch)
        {
            // Putting the origin at the texture's center makes DrawPosition the sprite's center
            // and the rotation pivot; integer division rounds odd sizes down, so a 41-pixel width
            // gives origin x 20.
            SpriteBatch.Draw(
                MainTexture,
                Body.DrawPosition, //Position
                null, //Rectangle
                Color, //Color
                Body.DrawRotation, //Rotation
                new Vector2(MainTexture.Width / 2, MainTexture.Height / 2), //Origin Position
                scale, //Scale
                effects, //Effect
                0f);    //Layer
        }

        /// <summary>
        /// Visits every contact: deep overlap with a tagged static body kills the entity, a fast,
        /// heavy, large body crushes it, and a contact whose local Y offset is above -40 marks it
        /// grounded.
        /// </summary>
        public virtual bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            this.ContactList = contactList;

            foreach (Contact contact in contactList)
            {
                Contact c = contact;

                //Collsion with a world block
                if (geom2.Body.IsStatic == true && c.Separation < -50 && geom2.Tag != null)
                {
                    // Separation below -50 means the geoms overlap by more than 50 units; only
                    // static bodies with a non-null Tag count here.
                    this.Die();
                }

                //Crushing something by just touching it
                if (geom2.Body.IsStatic == false && geom2.Body.Mass > 40 && geom2.Body.height > 70 && geom2.Body.width > 70 && geom2.Body.IgnoreGravity == false && geom2.Body.LinearVelocity.Length() > 400 && c.Separation < -2)
                {
                    // Reached only for a non-static, gravity-affected body heavier than 40, larger
                    // than 70 by 70 and faster than 400, overlapping by more than 2 units; Crushed
                    // receives the overlap depth as a positive amount.
                    if (geom2.Body.Tag != null)
                    {
                        // A tagged crusher counts only where the contact lies within the sixth of
                        // the height nearest the body's smallest-Y edge; with Y 100 and height 60
                        // the limit is 100 - 30 + 10 = 80, so a contact at Y 75 crushes and one at
                        // 85 does not.
                        if (c.Position.Y < this.Body.Position.Y - (this.height / 2) + (this.height / 6))
                        {
                            Crushed(c.Separation * -1f, geom2.Body.Mass, geom2.Body.LinearVelocity);
                        }
                    }
                    else
                    {
                        Crushed(c.Separation * -1f, geom2.Body.Mass, geom2.Body.LinearVelocity);
                    }
                }

                // Rotating the contact offset by minus the body's rotation expresses it in the
                // body's own frame, so the ground test below still works when the entity is
                // tilted.
                Vector2 Distance = c.Position - this.Body.Position;
                Distance = Vector2.Transform(Distance, Matrix.CreateRotationZ(-this.Body.Rotation));

                // With no rotation, a contact at offset Y -20 passes this test, while one at -60
                // does not.
                if (Distance.Y > -40)
                {
                    // Landing gets the overlap depth and fires only on the first grounding
                    // contact; onground is never cleared in this method.
                    if (this.onground == false)
                    {
                        Landing(c.Separation * -1f);
                    }

                    this.onground = true;
                }
            }

            // Returns true for every contact list, so this method never rejects a collision.
            return true;
        }

        /// <summary>
        /// Considers one candidate target and updates enemy, focus and focusdistance; a null
        /// candidate changes nothing.
        /// </summary>
        public virtual void findenemy(Entity Enem)
        {
            if (Enem == null)
                return;

            // Recorded before any change, so newenemy reflects whether a target was already held
            // on entry.
            if (this.enemy == null)
                this.newenemy = true;
            else
                this.newenemy = false;

            Vector2 distance = Enem.Body.Position - this.Body.Position;

            // In survival mode distance and sight are ignored: the candidate is adopted outright
            // unless NoTargetMode is on, in which case the call returns leaving enemy unchanged.
            if (this.engine.gametype == GameType.SURVIVAL)
            {
                if (((CapsizedGame)engine.Gamecode).NoTargetMode)
                    return;

                this.SeesEnemy = true;

                this.enemy = Enem;
                this.focus = this.enemy.Body.Position + this.focusOffset;
                this.focusdistance = this.focus - this.Body.Position;
                return;
            }

            // The local copy is taken before the raise below, so the 1500 floor only affects later
            // calls. With sight 800 and no target, a candidate 1000 away is rejected; once a
            // target is held, sight becomes at least 1500 and a target at 1000 stays tracked.
            float enemysight = this.enemysight;

            if (this.newenemy == false)
            {
                if (this.enemysight < 1500)
                {
                    this.enemysight = 1500;
                }
            }


            if (Math.Abs(distance.Length()) < enemysight && Enem.Body.IsStatic == false && !Enem.dead && !((CapsizedGame)engine.Gamecode).NoTargetMode)
            {
                //already have an enemy in close proximity
                if (this.enemy != null && this.enemy != Enem && distance.Length() > Vector2.Distance(this.Body.Position, this.enemy.Body.Position))
                {
                    // A different target that is already held and strictly closer wins, and focus
                    // and focusdistance are left as they were.
                    return;
                }

                this.enemy = Enem;
                this.focus = this.enemy.Body.Position + this.focusOffset;
            }
            else
            {
                // A candidate out of range or ineligible drops the target only if it is the
                // current one; any other held target stays.
                if (this.enemy == Enem)
                {
                    this.enemy = null;
                }

                return;
            }

            // Runs only after a candidate is adopted, measuring focus relative to this body.
            this.focusdistance = this.focus - this.Body.Position;
        }

        /// <summary>
        /// Builds a greedy waypoint path toward the enemy when static geometry blocks the line
        /// along focus_angle; when the line is clear the path is emptied instead.
        /// </summary>
        public void FindWaypoints()
        {
            if (!RayCastStatic(this.focus_angle))
            {
                this.SeesEnemy = true;
                CurrentWaypoint = null;
                Waypoints.Clear();
                return;
            }

            this.SeesEnemy = false;

            CapsizedGame c = (CapsizedGame)engine.Gamecode;
            // With no waypoints in the game the method returns here, leaving the previous
            // CurrentWaypoint and Waypoints untouched.
            if (c.Waypoints.Count == 0)
                return;

            float closest = float.PositiveInfinity;

            this.CurrentWaypoint = null;

            // Picks the waypoint nearest this body by straight-line distance, without checking
            // whether it is visible; on ties the first in list order wins.
            foreach (Capsized.Entities.Waypoint way in c.Waypoints)
            {
                if (Microsoft.Xna.Framework.Vector2.Distance(way.Body.Position, this.Body.Position) < closest)
                {
                    closest = Microsoft.Xna.Framework.Vector2.Distance(way.Body.Position, this.Body.Position);
                    CurrentWaypoint = way;
                }
            }

            if (this.CurrentWaypoint != null)
            {
                Waypoints.Clear();
                Waypoints.Add(CurrentWaypoint);

                Capsized.Entities.Waypoint w = CurrentWaypoint;

                bool stop = false;

                // Each pass follows the first neighbor in SeenWaypoints that is strictly closer to
                // the enemy than the current one, and stops when none is; since that distance
                // falls at every step, no waypoint repeats and the loop ends.
                while (!stop)
                {
                    stop = true;
                    foreach (Capsized.Entities.Waypoint we in w.SeenWaypoints)
                    {
                        if (Microsoft.Xna.Framework.Vector2.Distance(we.Body.Position, this.enemy.Body.Position) < Microsoft.Xna.Framework.Vector2.Distance(w.Body.Position, this.enemy.Body.Position))
                        {
                            Waypoints.Add(we);
                            w = we;
                            stop = false;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Probes single points along a line and returns true at the first one occupied by any geom
        /// other than this entity's, the enemy's or a Cat30 one; false means every probed point up
        /// to the focus distance was empty.
        /// </summary>
        public bool RayCast(float Rotation)
        {
            int i = 100;

            Vector2 posi;

            // The do-while tests the 100 point even when focus is nearer; with focus 320 away the
            // points 100, 150, 200, 250 and 300 are tested, five in all.
            do
            {
                // Points step away from the body in the direction opposite to (cos Rotation, sin
                // Rotation); only these sampled points are tested.
                posi = this.Body.Position - (i * new Vector2((float)Math.Cos(Rotation), (float)Math.Sin(Rotation)));

                Geom gm = (Geom)engine.Physics.Collide(posi);
                if (gm != null && gm != enemy.Geom && gm != this.Geom && gm.CollisionCategories != CollisionCategory.Cat30)
                {
                    return true;
                }

                i += 50;
            }
            while (i < (Body.Position - focus).Length());

            return false;
        }

        /// <summary>
        /// Same probe as RayCast, but only a static body with a null Tag, outside Cat30 and Cat9,
        /// counts as a blocker, so moving objects and tagged static bodies do not stop the line.
        /// </summary>
        public bool RayCastStatic(float Rotation)
        {
            int i = 100;

            Vector2 posi;

            do
            {
                posi = this.Body.Position - (i * new Vector2((float)Math.Cos(Rotation), (float)Math.Sin(Rotation)));

                Geom gm = (Geom)engine.Physics.Collide(posi);
                if (gm != null && gm != enemy.Geom && gm.Body.IsStatic && gm.Body.Tag == null && gm != this.Geom && gm.CollisionCategories != CollisionCategory.Cat30 && gm.CollisionCategories != CollisionCategory.Cat9)
                {
                    return true;
                }

                i += 50;
            }
            while (i < (Body.Position - focus).Length());

            return false;
        }

        /// <summary>
        /// Fires the game's particle effect named by type once the nextparticle time has passed,
        /// then schedules the next burst; a type that matches none of these names does nothing.
        /// </summary>
        public void ParticleËmitter()
        {
            if (nextparticle < engine.TotalSeconds)
            {
                if (type == "PodSmoke")
                {
                    ((CapsizedGame)engine.Gamecode).Podsmoke.Trigger(Body.Position);
                    // NextDouble is in [0,1), so halving gives a random delay below half a second;
                    // Drip's quartered delay stays below 0.25 seconds.
                    nextparticle = engine.TotalSeconds + (Engine.Random.NextDouble() / 2f);
                }

                if (type == "Drip")
                {
                    ((CapsizedGame)engine.Gamecode).Drip.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + (Engine.Random.NextDouble() / 4f);
                }

                // Clouds, Steam and Rain leave nextparticle unchanged, so they fire on every call;
                // Clouds and Steam scatter the emission by RandomBetween(-500, 500) on each axis.
                if (type == "Clouds")
                {
                    ((CapsizedGame)engine.Gamecode).Clouds.Trigger(Body.Position + new Vector2(Engine.RandomBetween(-500f, 500f), Engine.RandomBetween(-500f, 500f)));
                }

                if (type == "Spores")
                {
                    ((CapsizedGame)engine.Gamecode).Spores.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 0.2f;
                }

                if (type == "Steam")
                {
                    ((CapsizedGame)engine.Gamecode).Steam.Trigger(Body.Position + new Vector2(Engine.RandomBetween(-500f, 500f), Engine.RandomBetween(-500f, 500f)));
                }

                if (type == "Rain")
                {
                    ((CapsizedGame)engine.Gamecode).Rain.Trigger(Body.Position);
                }

                if (type == "GlowFlies")
                {
                    ((CapsizedGame)engine.Gamecode).GlowFlies.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 0.05f;
                }

                if (type == "CloudsGreen")
                {
                    ((CapsizedGame)engine.Gamecode).CloudsGreen.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 2;
                }

                if (type == "GasBags")
                {
                    ((CapsizedGame)engine.Gamecode).GasBags.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 1f;
                }

                if (type == "ForegroundLeaves")
                {
                    ((CapsizedGame)engine.Gamecode).ForegroundLeaves.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 0.5;
                }

                if (type == "ForegroundLeavesSmall")
                {
                    ((CapsizedGame)engine.Gamecode).ForegroundLeaves_small.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 0.5f;
                }

                if (type == "AcidBath")
                {
                    ((CapsizedGame)engine.Gamecode).AcidBath.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 0.1f;
                }

                if (type == "Mist")
                {
                    ((CapsizedGame)engine.Gamecode).Mist.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 0.01f;
                }

                if (type == "BlackSmoke")
                {
                    ((CapsizedGame)engine.Gamecode).BlackSmoke.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 0.1f;
                }

                if (type == "Jumppad")
                {
                    ((CapsizedGame)engine.Gamecode).JumppadEffect.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 0.1f;
                }

                if (type == "SunDust")
                {
                    ((CapsizedGame)engine.Gamecode).SunDust.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 0.01f;
                }

                if (type == "TorchFlame")
                {
                    ((CapsizedGame)engine.Gamecode).TorchFlame.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 0.01f;
                }

                if (type == "FloatingDebris")
                {
                    ((CapsizedGame)engine.Gamecode).FloatingDebris.Trigger(Body.Position);
                    nextparticle = engine.TotalSeconds + 1;
                }
            }
        }

        /// <summary>
        /// Queues the entity for removal rather than removing it at once; subclasses may override
        /// this, unlike Remove, which queues it the same way.
        /// </summary>
        public virtual void Die()
        {
            this.engine.EntitiesToRemove.Add(this);
        }

        public void Remove()
        {
            this.engine.EntitiesToRemove.Add(this);
        }

        #endregion

        /// <summary>
        /// Frees the Body and then the Geom when present; it does not queue the entity for removal.
        /// </summary>
        public void Dispose()
        {
            if (Body != null)
            {
                Body.Dispose();
            }

            if (Geom != null)
            {
                Geom.Dispose();
            }
        }

        /// <summary>
        /// Plays ambient sound chosen by type under the nextparticle schedule shared with
        /// ParticleËmitter: Sparks plays one of three cues every two seconds, while the looping
        /// types start their cue once and then refresh its 3D position.
        /// </summary>
        public void SoundEmitter()
        {
            if (nextparticle < engine.TotalSeconds)
            {
                Random random = new Random();
                double chance = random.NextDouble();

                //Spark
                if (type == "Sparks")
                {
                    nextparticle = engine.TotalSeconds + 2f;
                    // The chance splits into thirds of about 0.33 each, choosing spark cue 1, 2 or
                    // 3.
                    if (chance < 0.33)
                    {
                        engine.PlayCue("ship spark 1", engine.listener, emitter);
                    }
                    else if (chance < 0.66)
                    {
                        engine.PlayCue("ship spark 2", engine.listener, emitter);
                    }
                    else
                    {
                        engine.PlayCue("ship spark 3", engine.listener, emitter);
                    }
                }

                //Firepit
                if (type == "Firepit")
                {
                }

                //Torch
                if (type == "Torch")
                {
                    // The cue is created and played only the first time and kept in MainSound;
                    // later calls just re-apply the listener and emitter positions. Torch leaves
                    // nextparticle unchanged, so this runs on every call.
                    if (MainSound == null)
                    {
                        MainSound = engine.Sound.GetCue("torch loop");
                        MainSound.Apply3D(engine.listener, emitter);
                        MainSound.Play();
                    }
                    else
                        MainSound.Apply3D(engine.listener, emitter);
                }

                //SlimePit
                if (type == "SlimePit")
                {
                    if (MainSound == null)
                    {
                        MainSound = engine.Sound.GetCue("Slime Pit Loop_04");
                        MainSound.Apply3D(engine.listener, emitter);
                        MainSound.Play();
                    }
                    else
                        MainSound.Apply3D(engine.listener, emitter);

                    // SlimePit and Drips refresh their positional audio once a second.
                    nextparticle = engine.TotalSeconds + 1f;
                }

                //Drips
                if (type == "Drips")
                {
                    if (MainSound == null)
                    {
                        MainSound = engine.Sound.GetCue("Water Drips");
                        MainSound.Apply3D(engine.listener, emitter);
                        MainSound.Play();
                    }
                    else
                        MainSound.Apply3D(engine.listener, emitter);

                    nextparticle = engine.TotalSeconds + 1f;
                }
            }
        }

        /// <summary>
        /// Plays one random taunt cue: NextDouble in [0,1) falls into five bands of 0.16 and a
        /// final one of 0.2, and the cue name ends with a number from RandomBetween cast to int,
        /// which drops the fraction.
        /// </summary>
        public void TribalTalk()
        {
            Random random = new Random();
            double chance = random.NextDouble();

            if (chance < 0.16)
            {
                engine.PlayCue("Tribal Die Demon " + ((int)Engine.RandomBetween(1f, 6f)).ToString(), engine.listener, emitter);
            }
            else if (chance < 0.32)
            {
                engine.PlayCue("Tribal Dodge This " + ((int)Engine.RandomBetween(1f, 9f)).ToString(), engine.listener, emitter);
            }
            else if (chance < 0.48)
            {
                engine.PlayCue("Tribal Get Him " + ((int)Engine.RandomBetween(1f, 5f)).ToString(), engine.listener, emitter);
            } 
            else if (chance < 0.64)
            {
                engine.PlayCue("Tribal Hey " + ((int)Engine.RandomBetween(1f, 6f)).ToString(), engine.listener, emitter);
            }
            else if (chance < 0.8)
            {
                engine.PlayCue("Tribal None Shall Pass " + ((int)Engine.RandomBetween(1f, 7f)).ToString(), engine.listener, emitter);
            }
            else if (chance < 1)
            {
                // NextDouble never reaches 1, so this branch takes every remaining value; a chance
                // of 0.9, for instance, lands here.
                engine.PlayCue("Tribal There You Are " + ((int)Engine.RandomBetween(1f, 4f)).ToString(), engine.listener, emitter);
            }
        }

        /// <summary>
        /// Picks one of six pain cues with the same bands as TribalTalk: 0.16 each for the first
        /// five and 0.2 for the last.
        /// </summary>
        public void TribalPain()
        {
            Random random = new Random();
            double chance = random.NextDouble();

            if (chance < 0.16)
            {
                engine.PlayCue("tribal_pain1", engine.listener, emitter);
            }
            else if (chance < 0.32)
            {
                engine.PlayCue("tribal_pain2", engine.listener, emitter);
            }
            else if (chance < 0.48)
            {
                engine.PlayCue("tribal_pain3", engine.listener, emitter);
            }
            else if (chance < 0.64)
            {
                engine.PlayCue("tribal_pain4", engine.listener, emitter);
            }
            else if (chance < 0.8)
            {
                engine.PlayCue("tribal_pain5", engine.listener, emitter);
            }
            else if (chance < 1)
            {
                engine.PlayCue("tribal_pain6", engine.listener, emitter);
            }
        }

        /// <summary>
        /// Picks one of four death cues with equal quarter chances; a chance of 0.6, for instance,
        /// selects tribal_die3.
        /// </summary>
        public void TribalDie()
        {
            Random random = new Random();
            double chance = random.NextDouble();

            if (chance < 0.25)
            {
                engine.PlayCue("tribal_die1", engine.listener, emitter);
            }
            else if (chance < 0.5)
            {
                engine.PlayCue("tribal_die2", engine.listener, emitter);
            }
            else if (chance < 0.75)
            {
                engine.PlayCue("tribal_die3", engine.listener, emitter);
            }
            else
            {
                engine.PlayCue("tribal_die4", engine.listener, emitter);
            }
        }
    }
}
