/*
 * Two physics entities live here: breakable debris and an egg that bursts into hoppers. Debris
 * adds an impact score to a running total in OnCollide, and Think calls Die once that total, its
 * health or a 13-second age limit is passed. Die picks the particle effect and sound cue from
 * breaktype. HopperEgg wakes when hit or when a player comes within 300 units. It then plays a
 * burst animation for 1.7 seconds, gibs itself and adds four Hopper entities around its position.
 * Both classes add themselves to engine.EntitiesToRemove instead of removing themselves directly.
 */
using System;
using System.Linq;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using PeldaTix.XNA;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;

namespace PeldaTix.Capsized.Entities
{
    /// <summary>
    /// Small breakable fragment. breaktype picks the break effect: 0 uses WoodBreak, 1 uses
    /// WoodObjectBreak with a rotated line emitter, 2 uses VinesObjectBreak, and any other value
    /// uses MetalBreak.
    /// </summary>
    class Debris : Entity
    {
        /// <summary>
        /// Alpha byte that Think writes into Color on every call; it starts at full 255.
        /// </summary>
        float alpha;
        CapsizedGame game;
        float FadeSpeed;
        /// <summary>
        /// Running sum of the impact scores from OnCollide. Nothing resets it, so it counts every
        /// contact over the fragment's whole life until Think's 70000 limit ends it.
        /// </summary>
        float TotalForce;
        /// <summary>
        /// Despite the name, this holds the engine time at construction. Think compares it with the
        /// current time to expire the fragment 13 seconds later.
        /// </summary>
        double lifetime;
        int breaktype;
        /// <summary>
        /// When set, OnCollide drops every contact with a body whose Tag is an entity, so the
        /// fragment only collides with untagged bodies.
        /// </summary>
        public bool noEntCollision;
        /// <summary>
        /// Think sets this before an age-based Die, so that break shows its particles but plays no
        /// cue.
        /// </summary>
        bool silent;
        /// <summary>
        /// The texture is loaded at once and the shape is a fixed 20x20 rectangle. FromTexture is
        /// passed straight into texturegeom.
        /// </summary>
        public Debris(Engine engine, string TextureName, Vector2 Position, float FadeSpeed, float mass, bool FromTexture, int breaktype)
        {

            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            this.breaktype = breaktype;
            Classname = "Debris";
            DefaultTextureName = TextureName;
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            width = 20;
            height = 20;
            RestitutionCoefficient = 0.3f;
            MOI_Ratio = 2;
            texturegeom = FromTexture;
            RectangleGeom = true;
            allowrotation = true;

            alpha = 255;
            health = 20;
            this.FadeSpeed = FadeSpeed;
            this.mass = mass;
            Hookable = true;
            HookableGrav = true;
            lifetime = engine.TotalSeconds;
        }

        #region Entity methods
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Casting a null Tag to Entity gives null, so this only tests whether the other body
            // carries a tag.
            if (noEntCollision && (Entity)geom2.Body.Tag!=null)
                return false;
            // A separation below -20 means the two shapes overlap deeply. If the body has not been
            // updated yet, it was created inside the other shape, so the pair is set to ignore
            // each other for good instead of being resolved.
            if(contactList[0].Separation<-20 && !Body.UpdatedOnce)
            {
                geom1.IgnoreCollisionWith(geom2);
                return false;
            }

            // Hitting static geometry faster than 1000 destroys the fragment at once. The method
            // still goes on to add the impact score and keep the contact.
            if (geom2.Body.IsStatic && Body.LinearVelocity.Length() > 1000)
            {
                Die();
            }
            // Impact score is both bodies' speeds plus the magnitude of the other body's force
            // divided by its mass. For example, speeds 200 and 100 with a force/mass of 50 give
            // 350.
            float t = geom1.Body.LinearVelocity.Length() + geom2.Body.LinearVelocity.Length() + (geom2.Body.Force / geom2.Body.Mass).Length();
            if (!geom2.Body.IsStatic && (Entity)geom2.Body.Tag != null && engine.Enemies.Contains((Entity)geom2.Body.Tag))
            {
                // Contact with a member of engine.Enemies triples the score, so 350 becomes 1050
                // and fragments hit by enemies reach the 70000 limit sooner.
                t *= 3;
            }
            TotalForce += t;
            return true;
        }
        /// <summary>
        /// Triggers the break particles at the body position, picks a cue from a uniform random
        /// draw unless silent is set, and then queues the fragment for removal.
        /// </summary>
        public override void Die()
        {
            Random random = new Random();
            double nextfloat = random.NextDouble();
            if (breaktype == 0)
            {
                game.WoodBreak.Trigger(Body.Position);
                if (!silent)
                {
                    random = new Random();
                    nextfloat = random.NextDouble();
                    // Three bands: below 0.3 (30%), 0.3 to 0.6 (30%), and 0.6 and above (40%).
                    if (nextfloat < .3)
                    {
                        engine.PlayCue("Wood Moves Breaks Small 1", engine.listener, emitter);
                    }
                    else
                    {
                        if (nextfloat < .6)
                        {
                            engine.PlayCue("Wood Moves Breaks Small 2", engine.listener, emitter);
                        }
                        else
                        {
                            engine.PlayCue("Wood Moves Breaks Small 3", engine.listener, emitter);
                        }
                    }
                }
            }
            else if (breaktype == 1)
            {
                // Needs WoodObjectBreak to hold a LineEmitter keyed "stick2_line". Its angle is
                // set to the body rotation before the trigger, so the line of particles matches
                // the fragment's orientation.
                LineEmitter e = ((EmitterCollection)game.WoodObjectBreak)["stick2_line"] as LineEmitter;
                e.Angle = Body.Rotation;
                game.WoodObjectBreak.Trigger(Body.Position);
                if (!silent)
                {
                    random = new Random();
                    nextfloat = random.NextDouble();
                    if (nextfloat < .3)
                    {
                        engine.PlayCue("Wood Moves Breaks Small 1", engine.listener, emitter);
                    }
                    else
                    {
                        if (nextfloat < .6)
                        {
                            engine.PlayCue("Wood Moves Breaks Small 2", engine.listener, emitter);
                        }
                        else
                        {
                            engine.PlayCue("Wood Moves Breaks Small 3", engine.listener, emitter);
                        }
                    }
                }
            }
            else if (breaktype == 2)
            {
                game.VinesObjectBreak.Trigger(Body.Position);
                if (!silent)
                {
                    random = new Random();
                    nextfloat = random.NextDouble();
                    // Five equal 20% bands. For example, a draw of 0.5 falls in [0.4, 0.6) and
                    // plays "Vine Crunch 3".
                    if (nextfloat < .2)
                    {
                        engine.PlayCue("Vine Crunch 1", engine.listener, emitter);
                    }
                    else
                    {
                        if (nextfloat < .4)
                        {
                            engine.PlayCue("Vine Crunch 2", engine.listener, emitter);
                        }
                        else
                        {
                            if (nextfloat < .6)
                            {
                                engine.PlayCue("Vine Crunch 3", engine.listener, emitter);
                            }
                            else
                            {
                                if (nextfloat < .8)
                                {
                                    engine.PlayCue("Vine Crunch 4", engine.listener, emitter);
                                }
                                else
                                {
                                    engine.PlayCue("Vine Crunch 5", engine.listener, emitter);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached by any breaktype other than 0, 1 or 2.
                game.MetalBreak.Trigger(Body.Position);
                if (!silent)
                {
                    random = new Random();
                    nextfloat = random.NextDouble();
                    // Uneven bands: 20%, then 25%, then four bands of 10% up to 0.85, and 15% for
                    // the last cue. For example, a draw of 0.7 is below 0.75 and plays the "-07"
                    // cue.
                    if (nextfloat < .2)
                    {
                        engine.PlayCue("metal crate destruction_01-01-long", engine.listener, emitter);
                    }
                    else
                    {
                        if (nextfloat < .45)
                        {
                            engine.PlayCue("metal crate destruction_01-19-long", engine.listener, emitter);
                        }
                        else
                        {
                            if (nextfloat < .55)
                            {
                                engine.PlayCue("metal crate destruction_01-03", engine.listener, emitter);
                            }
                            else
                            {
                                if (nextfloat < .65)
                                {
                                    engine.PlayCue("metal crate destruction_01-05", engine.listener, emitter);
                                }
                                else
                                {
                                    if (nextfloat < .75)
                                    {
                                        engine.PlayCue("metal crate destruction_01-07", engine.listener, emitter);
                                    }
                                    else
                                    {
                                        if (nextfloat < .85)
                                        {
                                            engine.PlayCue("metal crate destruction_01-11", engine.listener, emitter);
                                        }
                                        else
                                        {
                                            engine.PlayCue("metal crate destruction_01-13", engine.listener, emitter);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The fragment stays in the world until the engine processes EntitiesToRemove.
            engine.EntitiesToRemove.Add(this);
        }
        /// <summary>
        /// Health always drops, but nextparticle limits the hit particle to one every 0.5 seconds.
        /// </summary>
        public override void Pain(Vector2 Location, float amount)
        {
            if (nextparticle < engine.TotalSeconds)
            {
                game.ObjectHit.Trigger(Location);
                nextparticle = engine.TotalSeconds + 0.5;
            }
            health -= amount;
        }
        /// <summary>
        /// The three checks are independent, so more than one of them can call Die in the same
        /// Think.
        /// </summary>
        public override void Think()
        {
            // Age expiry sets silent before calling Die, so fragments that time out break without
            // a sound cue.
            if (lifetime + 13 < engine.TotalSeconds)//makes the ones covered by mud go away after a bit
            {
                silent = true;
                Die();
            }

            // 70000 is the total impact score collected by OnCollide, roughly 200 contacts that
            // each score 350.
            if (TotalForce > 70000)//prevents lag when it gets split up too much
            {
                Die();
            }
            if (health <= 0)
            {
                Die();
            }

            // Rebuilds Color with the current alpha byte on every call.
            Color = new Color(Color, (byte)alpha);
        }
        #endregion
    }

    /// <summary>
    /// Enemy egg that is usually static until woken. A nearby player starts a 1.7-second burst that
    /// ends in gibs and four hoppers. Damage alone only kills it through health, with gibs and no
    /// hoppers.
    /// </summary>
    public class HopperEgg : Entity
    {
        #region setup
        CapsizedGame game;
        AnimatedTexture MainAnim;
        AnimatedTexture BurstAnim;
        /// <summary>
        /// Engine time at which the burst countdown ends; Think sets it 1.7 seconds ahead when
        /// dying begins.
        /// </summary>
        public double DieTime;
        /// <summary>
        /// Steam emission point 75 units from the centre against the rotated +Y axis. At rotation 0
        /// it works out to (0, -75) from the body position.
        /// </summary>
        Vector2 projPosition;
        /// <summary>
        /// Set when the proximity trigger fires and never cleared. It switches Draw to the burst
        /// animation and Think to the countdown branch.
        /// </summary>
        bool dying;

        /// <summary>
        /// The four gib textures are loaded here, but the results are not stored.
        /// </summary>
        public HopperEgg(Engine engine, Vector2 Position, string type, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            startRotation = rotation;
            this.type = type;
            Classname = "Egg";
            DefaultTextureName = @"Misc\egg";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            engine.Content.Load<Texture2D>(@"Gibs\egg_gib1");
            engine.Content.Load<Texture2D>(@"Gibs\egg_gib2");
            engine.Content.Load<Texture2D>(@"Gibs\egg_gib3");
            engine.Content.Load<Texture2D>(@"Gibs\egg_gib4");
            MainAnim = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1f);
            MainAnim.Load(engine.Content, @"Misc\egg_idle", 8, 15);
            BurstAnim = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1f);
            BurstAnim.Load(engine.Content, @"Misc\egg_burst", 8, 15);

            width = 167;
            height = 138;
            mass = 99;
            health = 50;
            enemysight = 500;
            // Only type "2" starts as a dynamic body. Every other type stays static until Pain or
            // the proximity trigger clears IsStatic.
            if (type != "2")
            {
                IsStatic = true;
            }
            texturegeom = true;
            Hookable = true;
            HookableGrav = true;
            allowrotation = true;

        }
        #endregion
        #region Entity methods
        /// <summary>
        /// Any damage wakes a static egg. Force, impulse and torque are cleared first, so nothing
        /// left over is applied when the body becomes dynamic.
        /// </summary>
        public override void Pain(Vector2 Location, float amount)
        {
            if (Body.IsStatic)
            {
                Body.ClearForce();
                Body.ClearImpulse();
                Body.ClearTorque();
                Body.IsStatic = false;
            }

            health -= amount;
            game.GreenBlood.Trigger(Location);
        }
        /// <summary>
        /// Two damage tiers. A body over 150 mass moving faster than 500 deals its own mass as
        /// damage, so a 200-mass body kills the 50-health egg in one hit. Otherwise, a body over 50
        /// mass moving faster than 1000 deals a flat 25. The contact is kept in every case.
        /// </summary>
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (geom2.Body.Mass > 150 && geom2.Body.LinearVelocity.Length() > 500)
            {
                Pain(contactList[0].Position, geom2.Body.Mass);
            }
            else if (geom2.Body.Mass > 50 && geom2.Body.LinearVelocity.Length() > 1000)
            {
                Pain(contactList[0].Position, 25);
            }
            return true;
        }
        /// <summary>
        /// Exactly one animation is drawn, chosen by dying. Both share the body's draw position,
        /// rotation and sprite effects.
        /// </summary>
        public override void Draw(SpriteBatch SpriteBatch)
        {

            if (dying)
            {
                SpriteBatch.Draw(BurstAnim.Texture, Body.DrawPosition, BurstAnim.sourcerect, Color, Body.DrawRotation, BurstAnim.Origin, BurstAnim.Scale, effects, BurstAnim.Depth);
            }
            else
            {
                SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, Body.DrawRotation, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);
            }

        }
        /// <summary>
        /// Plays one of three burst cues (about a third each). It then adds four Hoppers aimed at
        /// Player1Ent, each offset by a random amount between -50 and 50 on each axis from the egg
        /// centre.
        /// </summary>
        public void ExplodeHoppers()
        {
            Random random = new Random();
            double nextfloat = random.NextDouble();
            if (nextfloat < .33)
            {
                engine.PlayCue("Egg Burst_01", engine.listener, emitter);
            }
            else
            {
                if (nextfloat < .66)
                {
                    engine.PlayCue("Egg Burst_02", engine.listener, emitter);
                }
                else
                {
                    engine.PlayCue("Egg Burst_03", engine.listener, emitter);
                }
            }
            #region Spawnhopper
            engine.AddEntity(new Hopper(engine, game.Player1Ent, Body.Position + new Vector2(Engine.RandomBetween(-50, 50), Engine.RandomBetween(-50, 50))));
            engine.AddEntity(new Hopper(engine, game.Player1Ent, Body.Position + new Vector2(Engine.RandomBetween(-50, 50), Engine.RandomBetween(-50, 50))));
            engine.AddEntity(new Hopper(engine, game.Player1Ent, Body.Position + new Vector2(Engine.RandomBetween(-50, 50), Engine.RandomBetween(-50, 50))));
            engine.AddEntity(new Hopper(engine, game.Player1Ent, Body.Position + new Vector2(Engine.RandomBetween(-50, 50), Engine.RandomBetween(-50, 50))));
#endregion
        }
        public override void Die()
        {
            game.BunchOGibs(this);
            engine.EntitiesToRemove.Add(this);
            engine.PlayCue("gib_splat01", engine.listener, emitter);
            dead = true;
        }
        /// <summary>
        /// The enemy is refreshed from both players on each call. enemydistance keeps its previous
        /// value whenever no enemy is set.
        /// </summary>
        public override void Think()
        {

            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
            {
                enemydistance = enemy.Body.Position - Body.Position;
            }

            projPosition = (Body.Position - 75 * new Vector2((float)Math.Cos(Body.Rotation + MathHelper.PiOver2), (float)Math.Sin(Body.Rotation + MathHelper.PiOver2)));


            if (dying)
            {
                // When the fuse runs out, Die queues removal and gibs, and ExplodeHoppers spawns
                // the hoppers at the same position.
                if (DieTime < engine.TotalSeconds)
                {
                    Die();
                    ExplodeHoppers();
                }
                if (BurstAnim.IsPaused)
                {
                    BurstAnim.Play();
                }
                // Stops advancing at the last frame, so the final burst frame stays on screen
                // until removal.
                if (BurstAnim.Frame < BurstAnim.framecount - 1)
                {
                    BurstAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
                }
            }
            else
            {

                // A zero distance is excluded. Any enemy within 300 units starts the burst, even
                // for an egg that was never damaged.
                if (enemydistance.Length() > 0 && enemydistance.Length() < 300)
                {
                    if (Body.IsStatic)
                    {
                        Body.ClearForce();
                        Body.ClearImpulse();
                        Body.ClearTorque();
                        Body.IsStatic = false;
                    }
                    // 1.7-second fuse measured in engine seconds.
                    DieTime = engine.TotalSeconds + 1.7f;
                    dying = true;

                    Random random = new Random();
                    double nextfloat = random.NextDouble();
                    // Only two cues are in the draw; draws of 0.66 and above play nothing.
                    if (nextfloat < .33)
                    {
                        engine.PlayCue("plategg1", engine.listener, emitter);
                    }
                    else
                    {
                        if (nextfloat < .66)
                        {
                            engine.PlayCue("plategg2", engine.listener, emitter);
                        }
                    }
                }
                else
                {
                    // Health death is only checked while the egg is not dying and no enemy is
                    // within 300 units. Once dying, the egg always ends through the fuse.
                    if (health <= 0)
                    {
                        Die();
                    }
                }
            }
            // Steam is emitted at projPosition at most every 0.25 seconds, in both the idle and
            // dying states.
            if (nextparticle < engine.TotalSeconds)
            {
                game.HopperEggSteam.Trigger(projPosition);
                nextparticle = engine.TotalSeconds + .25;
            }

            if (MainAnim.IsPaused)
            {
                MainAnim.Play();
            }


            // The idle animation keeps advancing even while dying, although Draw shows the burst
            // animation instead.
            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

        }
        #endregion
    }
}
