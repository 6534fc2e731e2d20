/*
 * A flying enemy that chases a player, grabs one on contact with a spring, bites while holding on,
 * and drops health pickups and gibs on death. The constructor registers it in engine.Enemies and
 * loads its animations, wing sound and debug path brush. Think runs each frame and picks an enemy,
 * eases head and bag rotations, emits blood and drip particles, and then takes one of two branches
 * depending on GrabTime. While GrabTime is in the future it runs the grab phase: it bites and
 * lifts. Otherwise it runs the chase phase, which releases any grab spring and flies toward
 * waypoints or its focus. OnCollide starts a grab, Pain deals damage and can end a grab early, and
 * Die runs once, guarded by the dead flag.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using PeldaTix.XNA;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using SteamManaged;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using PeldaTix.Debug.Drawing;

namespace PeldaTix.Capsized.Entities
{
    class SpitFloater : Entity
    {
        CapsizedGame game;
        public Cue idleflying;
        /// <summary>
        /// NextGrab is the earliest time a new grab may start. GrabTime is the time the current
        /// grab phase ends.
        /// </summary>
        double NextGrab = 0;
        double GrabTime = 0;
        public float MainRotation = 0f;
        public double HeadRotation = 0;
        double NextAttack = 0;
        public double BagRotation = 0;
        public double HeadRotation_final = 0;
        public double BagRotation_final = 0;
        AnimatedTexture MainAnim;
        AnimatedTexture BagAnim;
        public LinearSpring PlayerGrab;
        public bool alerted = false;
        /// <summary>
        /// This is the damage budget for the current grab: hits during a grab subtract from it, and
        /// the grab ends once it reaches zero.
        /// </summary>
        float attacking_pain = 0f;
        LineBrush Hookline;

        public SpitFloater(Engine engine, Entity enemy, Vector2 Position, string type, float rotation)
        {
            this.engine = engine;
            this.game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            this.type = type;
            startRotation = rotation;

            // The floater adds itself to the engine's enemy list as soon as it is constructed.
            engine.Enemies.Add(this);
            Classname = "SpitFloater";

            DefaultTextureName = "Enemies\\SpitFloater\\base";
            this.enemy = enemy;

            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            // The gib textures are loaded and the results discarded. ContentManager keeps loaded
            // assets, so later loads of these names come from its cache.
            engine.Content.Load<Texture2D>("Gibs\\spitfloater_gib1");
            engine.Content.Load<Texture2D>("Gibs\\spitfloater_gib2");
            engine.Content.Load<Texture2D>("Gibs\\spitfloater_gib3");

            MainAnim = new AnimatedTexture(Vector2.Zero, 0, 1f, 1f);
            MainAnim.Load(engine.Content, "Enemies\\SpitFloater\\head_idle", 6, 15);

            BagAnim = new AnimatedTexture(Vector2.Zero, 0, 1f, 1f);
            BagAnim.Load(engine.Content, "Enemies\\SpitFloater\\bag_fly", 6, 15);

            idleflying = engine.Sound.GetCue("Medium Floater Wing Flaps");
            idleflying.Apply3D(engine.listener, emitter);
            // The wing cue is positioned in 3D now, and Think repositions it every frame.
            engine.SoundCues.Add(idleflying);

            Waypoints = new List<Waypoint>();

            Hookline = new LineBrush(4, new Color(new Vector4(0.29f, 0.89f, 0.89f, 0.8f)));
            Hookline.Load(engine.ScreenManager.GraphicsDevice);

            IgnoreGravity = true;
            enemysight = 900f;
            width = 100f;
            height = 120f;
            mass = 125f;
            health = 150f;
            Hookable = true;
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            // The bag is drawn before the head at the same position. Both use the eased _final
            // rotations rather than the target rotations.
            SpriteBatch.Draw(BagAnim.Texture, Body.DrawPosition, BagAnim.sourcerect, Color, (float)BagRotation_final, BagAnim.Origin, BagAnim.Scale, effects, BagAnim.Depth);
            SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, (float)HeadRotation_final, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);
            if(engine.DebugMode == true)
            {
                // The debug path starts at the floater's centre and joins the waypoints in list
                // order.
                Vector2 LastWaypoint = Body.Position;
                foreach(var waypoint in Waypoints)
                {
                    Hookline.Draw(SpriteBatch, LastWaypoint, waypoint.Body.Position);
                    LastWaypoint = waypoint.Body.Position;
                }
            }
        }

        public override void Crushed(float amount, float mass, Vector2 Velocity)
        {
            // Death needs both a heavy hit (amount over 10 or mass over 120) and Velocity.Y over
            // 10. For example, mass 200 at Y speed 20 kills, while amount 50 at Y speed 5 only
            // deals 25 damage at a point half the height (60 units) above the centre.
            if (amount > 10 || mass > 120)
            {
                if (Velocity.Y > 10)
                {
                    Die();
                    return;
                }
            }
            Pain(Body.Position - new Vector2(0, height / 2), 25);
        }
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Returning false makes Farseer ignore this contact.
            if (dead)
                return false;
            // Cat9 is the category Think assigns to this floater's own geom, so contacts with any
            // Cat9 geom are ignored.
            if (geom2.CollisionCategories == CollisionCategory.Cat9)
                return false;
            base.OnCollide(geom1, geom2, contactList);

            // A grab needs the cooldown to have passed and a body whose Tag is an Entity with
            // Classname "Player".
            if (NextGrab < engine.TotalSeconds && geom2.Body.Tag != null && ((Entity)geom2.Body.Tag).Classname == "Player")
            {
                // A spring joins the contact point on the player to the same point on the floater,
                // with stiffness 5000 and damping 10.
                PlayerGrab = ControllerFactory.Instance.CreateLinearSpring(engine.Physics, geom2.Body, geom2.Body.GetLocalPosition(contactList[0].Position), Body, geom1.Body.GetLocalPosition(contactList[0].Position), 5000, 10);

                // A rest length of zero keeps pulling the two anchors together.
                PlayerGrab.RestLength = 0;
                attacking_pain = 50f;
                engine.PlayCue("big_floater_attack", engine.listener, emitter);
                // The grab lasts 4 s, and the next grab can begin 8 s after this one starts.
                NextGrab = engine.TotalSeconds + 8;
                GrabTime = engine.TotalSeconds + 4;
            }

            return true;
        }

        public override void Pain(Vector2 Location, float amount)
        {
            // Taking damage widens enemysight from the constructor's 900 to 1500.
            enemysight = 1500f;
            health -= amount;
            game.GreenBlood.Trigger(Location);

            
            LastPainLocation = Location;
            // The hit offset from the centre is clamped to plus or minus width/3 and height/3,
            // which is about 33.3 by 40 here. An offset of (50, -70) becomes (33.3, -40), which
            // keeps the bleed point Think uses on the body.
            LastPainLocationBody = Location - Body.Position;
            if(LastPainLocationBody.X > width/3)
            {
                LastPainLocationBody.X = width / 3;
            }
            else if (LastPainLocationBody.X < -(width / 3))
            {
                LastPainLocationBody.X = -(width / 3);
            }
            if (LastPainLocationBody.Y > height / 3)
            {
                LastPainLocationBody.Y = height / 3;
            }
            else if (LastPainLocationBody.Y < -(height / 3))
            {
                LastPainLocationBody.Y = -(height / 3);
            }

            // Damage only counts against the grab budget during a grab. With a budget of 50, two
            // 25-point hits end the grab early.
            if(GrabTime > engine.TotalSeconds)
            {
                attacking_pain -= amount;
                if(attacking_pain <= 0)
                {
                    GrabTime = 0;
                }
            }

            // Pain sounds play at most once every 3 s, with chances of 15, 10, 10, 15, 20 and 30
            // percent. The same window also gates bleeding in Think.
            if (NextPainNoise < engine.TotalSeconds)
            {
                Random rand = new Random();
                double rand_num = rand.NextDouble();
                if (rand_num < 0.15)
                    engine.PlayCue("big_floater_pain1", engine.listener, emitter);
                else if (rand_num < 0.25)
                    engine.PlayCue("big_floater_pain2", engine.listener, emitter);
                else if (rand_num < 0.35)
                    engine.PlayCue("big_floater_pain3", engine.listener, emitter);
                else if (rand_num < 0.50)
                    engine.PlayCue("big_floater_pain4", engine.listener, emitter);
                else if (rand_num < 0.70)
                    engine.PlayCue("big_floater_pain5", engine.listener, emitter);
                else if (rand_num < 1)
                    engine.PlayCue("big_floater_pain6", engine.listener, emitter);
                NextPainNoise = engine.TotalSeconds + 3;
            }

            // In survival mode, damage dealt by player 1 is added to that player's score, with the
            // fraction truncated.
            if (engine.gametype == GameType.SURVIVAL && LastAttacker == game.Player1Ent)
            {
                game.Player1Ent.Score += (int)amount;
            }
        }

        public override void Die()
        {
            // The dead flag makes the kill count, pickups and gibs happen once, even though both
            // Crushed and Think can call Die.
            if (dead == false)
            {
                game.currentKills++;
                engine.EntitiesToRemove.Add(this);
                engine.PlayCue("big_floater_die", engine.listener, emitter);
                // Each of the two health pickups lands up to 60 units from the centre on each
                // axis.
                engine.AddEntity(new Entities.Health(engine, Body.Position + new Vector2(Engine.RandomBetween(-60.0f, 60.0f), Engine.RandomBetween(-60.0f, 60.0f)), "1"));
                engine.AddEntity(new Entities.Health(engine, Body.Position + new Vector2(Engine.RandomBetween(-60.0f, 60.0f), Engine.RandomBetween(-60.0f, 60.0f)), "1"));
                game.SurvivalItem(Body.Position);
                if (idleflying.IsPlaying)
                    idleflying.Stop(AudioStopOptions.Immediate);
                game.BunchOGibs(this);
                dead = true;
            }
        }
        public override void Think()
        {
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
                enemydistance = enemy.Body.Position - Body.Position;
            // focus_angle is the angle of the vector from the focus to the floater, and adding
            // pi/2 gives MainRotation. With the focus straight below, atan2 gives -pi/2 and
            // MainRotation is 0. With the focus straight to the right, MainRotation is 3pi/2.
            focus_angle = (float)Math.Atan2((double)(Body.Position.Y - focus.Y), (double)(Body.Position.X - focus.X));
            MainRotation = (float)(focus_angle + (float)(Math.PI / 2));
            // The targets only change while the focus is below the floater. The head follows
            // MainRotation/1.3 and the bag MainRotation/2, so 0.65 gives 0.5 and 0.325.
            if (MainRotation > -Math.PI / 2 && MainRotation < Math.PI / 2)
            {
                HeadRotation = MainRotation / 1.3;
                BagRotation = MainRotation / 2;
            }
            // The drawn rotations step 0.025 rad per Think call toward their targets instead of
            // jumping.
            if (HeadRotation_final < HeadRotation)
                HeadRotation_final += 0.025;
            else if (HeadRotation_final > HeadRotation)
                HeadRotation_final -= 0.025;
            if (BagRotation_final < BagRotation)
                BagRotation_final += 0.025;
            else if (BagRotation_final > BagRotation)
                BagRotation_final -= 0.025;

            // Bleeding happens at the clamped hit offset while the pain-sound window is still
            // open.
            if(LastPainLocationBody != Vector2.Zero && NextPainNoise > engine.TotalSeconds)
            {
                if (nextbloodparticle < engine.TotalSeconds)
                {
                    game.GreenBlood_bleed.Trigger(Body.Position + LastPainLocationBody);
                }
                    nextbloodparticle += 0.05;
            }

            if (nextparticle < engine.TotalSeconds)
            {
                // The drip point is 100 units below the centre, rotated with the head.
                Vector2 partpos = new Vector2(0, 100);
                partpos = Vector2.Transform(partpos, Matrix.CreateRotationZ((float)HeadRotation));
                game.Drip.Trigger(Body.Position + partpos);
                nextparticle += 0.1;
            }
            idleflying.Apply3D(engine.listener, emitter);

            // The geom's category is set to Cat9 again on every call, which is what OnCollide
            // tests for.
            Geom.CollisionCategories = CollisionCategory.Cat9;
            // The death check comes after the rotation and particle work but before animation and
            // AI.
            if (health <= 0)
            {
                Die();
                return;
            }

            if (BagAnim.IsPaused == true)
                BagAnim.Play();
            BagAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);


            if (GrabTime > engine.TotalSeconds)
            {
                if (MainAnim.IsPaused == true)
                    MainAnim.Play();
                MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
                focusOffset = new Vector2(0, 0);
                // During a grab the held enemy takes 10 damage at most once per second, and only
                // while within 300 units.
                if (enemy != null && enemydistance.Length() < 300 && NextAttack < engine.TotalSeconds)
                {
                    enemy.Pain(enemy.Body.Position, 10);
                    Random rand = new Random();
                    double rand_num = rand.NextDouble();
                    if (rand_num < 0.5)
                        engine.PlayCue("big_floater_bite1", engine.listener, emitter);
                    else if (rand_num < 1)
                        engine.PlayCue("big_floater_bite2", engine.listener, emitter);
                    NextAttack = engine.TotalSeconds + 1;
                }
                // A constant negative-Y force lifts the floater while it holds on.
                Body.ApplyForce(new Vector2(0, -140000));
            }
            else
            {
                if (enemy != null && enemy.dead == false)
                {
                    // Path checks run every 0.5 s until the enemy has been seen, then every 3 s.
                    if (NextAICheck < engine.TotalSeconds)
                    {
                        FindWaypoints();
                        if (seenEnemy == false)
                            NextAICheck = engine.TotalSeconds + 0.5f;
                        else
                            NextAICheck = engine.TotalSeconds + 3;
                    }
                    // seenEnemy latches to true and is never cleared here.
                    if (SeesEnemy == true)
                        seenEnemy = true;

                    if (seenEnemy == true)
                    {
                        if (MainAnim.IsPaused == true)
                            MainAnim.Play();
                        MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
                        if (alerted == false && enemydistance.Length() < 500)
                        {
                            engine.PlayCue("big_floater_alert", engine.listener, emitter);
                            alerted = true;
                        }
                        // The sprite is flipped so it faces the enemy horizontally.
                        if (Body.Position.X < enemy.Body.Position.X)
                            effects = SpriteEffects.FlipHorizontally;
                        else
                            effects = SpriteEffects.None;
                        // A spring left over from a grab is released here, once the grab time has
                        // passed and the chase resumes.
                        if (PlayerGrab != null)
                        {
                            PlayerGrab.Breakpoint = 1;
                            PlayerGrab.Dispose();
                            PlayerGrab = null;
                            focusOffset = new Vector2(0, -40);
                        }
                        if (focusdistance.Length() < 600 && idleflying.IsPlaying == false)
                        {
                            // An XNA Cue cannot be replayed after it stops, so a new cue with the
                            // same name is fetched to restart the wing sound.
                            idleflying = engine.Sound.GetCue(idleflying.Name);
                            idleflying.Apply3D(engine.listener, emitter);
                            idleflying.Play();
                        }
                        if (CurrentWaypoint != null)
                        {
                            // A waypoint counts as reached within 100 units and is removed from
                            // the list.
                            if (Vector2.Distance(CurrentWaypoint.Body.Position, Body.Position) < 100)
                            {
                                Waypoints.Remove(CurrentWaypoint);
                                if (Waypoints.Count > 1)
                                    CurrentWaypoint = Waypoints[0];
                                else
                                    CurrentWaypoint = null;
                            }
                        }
                        // Without a waypoint the floater is pushed straight at its focus.
                        // Otherwise it is pushed at the waypoint, with a force of 70000 either
                        // way.
                        if (CurrentWaypoint == null)
                        {
                            Body.ApplyForce(70000 * Vector2.Normalize(focus - Body.Position));
                        }
                        else
                        {
                            Body.ApplyForce(70000 * Vector2.Normalize(CurrentWaypoint.Body.Position - Body.Position));
                        }
                    }
                }
                else
                {
                    // With no living enemy the wing sound stops and no force is applied.
                    if (idleflying.IsPlaying)
                        idleflying.Stop(AudioStopOptions.Immediate);
                }
            }
        }
    }
}
