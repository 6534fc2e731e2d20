/*
 * Drives a hopping enemy that clings to whatever surface it last touched and leaps at its target.
 * Think runs each update: it turns the body so its gravity points "down" in local space, picks the
 * sprite flip, checks line of sight once a second and pushes or jumps toward the focus point.
 * OnCollide sets that per-body gravity from the contact normal, kills the hopper on hard impacts
 * and bites players. NextJump, set in Think, is also read by Draw to choose between the jump
 * animation and the in-air texture. Pain, Landing and Die play randomly chosen cues, each behind
 * its own cooldown timestamp.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using PeldaTix;
using PeldaTix.XNA;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;

namespace PeldaTix.Capsized.Entities
{
    class Hopper : Entity
    {
        Texture2D Inair;
        AnimatedTexture MainAnim;
        CapsizedGame game;

        /// <summary>
        /// Each holds an engine.TotalSeconds value; the next jump, bite or landing sound is allowed
        /// only after that moment passes.
        /// </summary>
        double NextJump;
        double NextAttack;
        double NextNoise;

        /// <summary>
        /// Registers the hopper in engine.Enemies first, then loads its textures and sets its
        /// physics size, mass and health.
        /// </summary>
        public Hopper(Engine engine, Entity enemy, Vector2 Position)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;

            engine.Enemies.Add(this);

            this.Classname = "Hopper";
            DefaultTextureName = "Enemies\\hopper\\main";
            this.enemy = enemy;
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            Inair = engine.Content.Load<Texture2D>("Enemies\\hopper\\inair");

            MainAnim = new AnimatedTexture(Vector2.Zero, 0, 1, 1);
            MainAnim.Load(engine.Content, "Enemies\\hopper\\jump", 6, 10);

            string gib1 = "Gibs\\" + Classname + "_gib1";
            Texture2D Gib1 = engine.Content.Load<Texture2D>(gib1);

            string gib2 = "Gibs\\" + Classname + "_gib2";
            Texture2D Gib2 = engine.Content.Load<Texture2D>(gib2);

            string gib3 = "Gibs\\" + Classname + "_gib3";
            Texture2D Gib3 = engine.Content.Load<Texture2D>(gib3);

            // Starting sight range; Pain raises it to 1500 once the hopper is hurt.
            enemysight = 1000;

            focusOffset = new Vector2(Engine.RandomBetween(-60, 60), 0);
            width = 75;
            height = 75;
            mass = 25;

            health = 25;

            Hookable = true;
            HookableGrav = true;
        }
        public override void Draw(SpriteBatch SpriteBatch)
        {
            // A grounded hopper shows the still main texture, centred on the body by using half
            // the texture size as the origin.
            if (onground == true)
            {
                MainAnim.Stop();
                SpriteBatch.Draw(MainTexture, new Rectangle((int)Body.DrawPosition.X, (int)Body.DrawPosition.Y, MainTexture.Width, MainTexture.Height), null, Color, Body.DrawRotation, new Vector2(MainTexture.Width / 2, MainTexture.Height / 2), effects, 0);
            }
            else
            {
                // While NextJump is still ahead, which covers the 0.4 to 0.9 seconds after a jump
                // set in Think, the jump animation plays; after that the airborne hopper shows the
                // in-air texture.
                if (NextJump > engine.TotalSeconds)
                {
                    if (MainAnim.IsPaused == true)
                    {
                        MainAnim.Play();
                    }
                    SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, Body.DrawRotation, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);
                }
                else
                {
                    MainAnim.Stop();
                    SpriteBatch.Draw(Inair, new Rectangle((int)Body.DrawPosition.X, (int)Body.DrawPosition.Y, Inair.Width, Inair.Height), null, Color, Body.DrawRotation, new Vector2(Inair.Width / 2, Inair.Height / 2), effects, 0);
                }
            }
        }

        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Returning false makes the physics step ignore this contact entirely.
            if (TempNoCollide == geom2)
            {
                return false;
            }
            // Think puts this hopper's own geom in Cat9, so hoppers pass through one another and
            // through any other geom in that category.
            if (geom2.CollisionCategories == CollisionCategory.Cat9)
            {
                return false;
            }
            base.OnCollide(geom1, geom2, contactList);
            if (dead == true)
            {
                return false;
            }
            // Touching untagged static world geometry points this body's gravity into the surface,
            // 1200 along the reversed contact normal, so the hopper sticks to walls and ceilings
            // until Think resets it.
            if (geom2.Body.IsStatic == true && (Entity)geom2.Body.Tag == null)
            {
                Body.gravity = (Vector2.Negate(contactList[0].Normal) * 1200);
            }
            // Untagged bodies are scenery. The hopper dies if it hits one at more than 1400 speed,
            // or if a body heavier than 50 hits it at more than 900; Die ignores repeat calls, so
            // both tests firing is harmless.
            if ((Entity)geom2.Body.Tag == null)
            {
                if (Body.LinearVelocity.Length() > 1400)
                {
                    Die();
                }
                if (geom2.Body.LinearVelocity.Length() > 900 && geom2.Body.Mass > 50)
                {
                    Die();
                }
            }
            else
            {
                // Bites are limited to one per second and apply only to entities whose Classname
                // is "Player".
                if (NextAttack < engine.TotalSeconds)
                {
                    Entity entity = (Entity)geom2.Body.Tag;
                    if (entity.Classname == "Player")
                    {
                        // The player is shoved along the line from hopper to player with eight
                        // times the force the hopper gets shoved back.
                        geom2.Body.ApplyForce(Vector2.Normalize(geom2.Body.Position - geom1.Body.Position) * 4000000);
                        geom1.Body.ApplyForce(Vector2.Normalize(geom1.Body.Position - geom2.Body.Position) * 500000);
                        entity.Pain(geom1.Body.Position, 5);
                        engine.PlayCue("BITE", engine.listener, emitter);
                        NextAttack = engine.TotalSeconds + 1;
                    }
                }
            }


            // True lets the contact be resolved normally.
            return true;
        }
        /// <summary>
        /// Plays one landing cue at most once a second.
        /// </summary>
        public override void Landing(float Amount)
        {
            if (NextNoise < engine.TotalSeconds)
            {
                Random random = new Random();
                double r = random.NextDouble();
                // Each cue covers a 0.2 band of r, so all five are equally likely; NextDouble
                // stays below 1, so one always plays.
                if (r < 0.2)
                {
                    engine.PlayCue("Hoppers land 1", engine.listener, emitter);
                }
                else if (r < 0.4)
                {

                    engine.PlayCue("Hoppers land 2", engine.listener, emitter);
                }
                else if (r < 0.6)
                {

                    engine.PlayCue("Hoppers land 3", engine.listener, emitter);
                }
                else if (r < 0.8)
                {

                    engine.PlayCue("Hoppers land 4", engine.listener, emitter);
                }
                else if (r < 1)
                {

                    engine.PlayCue("Hoppers land 5", engine.listener, emitter);
                }
                NextNoise = engine.TotalSeconds + 1;
            }
        }
        /// <summary>
        /// Damage and blood are applied on every hit, but the pain cue waits on a 3-second
        /// cooldown.
        /// </summary>
        public override void Pain(Vector2 Location, float amount)
        {
            enemysight = 1500;
            health -= amount;
            game.GreenBlood.Trigger(Location);
            if (NextPainNoise < engine.TotalSeconds)
            {
                Random random = new Random();
                double r = random.NextDouble();
                if (r < 0.25)
                {
                    engine.PlayCue("Hopper pain 1", engine.listener, emitter);
                }
                else if (r < 0.5)
                {

                    engine.PlayCue("Hopper pain 2", engine.listener, emitter);
                }
                else if (r < 0.75)
                {

                    engine.PlayCue("Hopper pain 3", engine.listener, emitter);
                }
                else if (r < 1)
                {

                    engine.PlayCue("Hopper pain 4", engine.listener, emitter);
                }
                NextPainNoise = engine.TotalSeconds + 3;
            }

            // Survival score grows by the damage truncated to an int, so a hit of 7.8 from player
            // 1 adds 7 points.
            if (engine.gametype == GameType.SURVIVAL && LastAttacker == game.Player1Ent)
            {
                game.Player1Ent.Score += (int)amount;
            }
        }
        /// <summary>
        /// The dead flag makes this run once: the hopper is queued for removal, gibs and a small
        /// survival item spawn, and a splat cue and a death cue play.
        /// </summary>
        public override void Die()
        {
            if (dead == false)
            {
                engine.EntitiesToRemove.Add(this);
                game.BunchOGibs(this);
                game.SurvivalItemSmall(Body.Position);

                Random random = new Random();
                double r = random.NextDouble();
                // Thresholds 0.3 and 0.65 give the three cues 30, 35 and 35 percent chances.
                if (r < 0.3)
                {
                    engine.PlayCue("gib_splat01", engine.listener, emitter);
                }
                else if (r < 0.65)
                {

                    engine.PlayCue("gib_splat02", engine.listener, emitter);
                }
                else if (r < 1)
                {

                    engine.PlayCue("gib_splat03", engine.listener, emitter);
                }
                random = new Random();
                r = random.NextDouble();
                if (r < 0.3)
                {
                    engine.PlayCue("Hoppers die 1", engine.listener, emitter);
                }
                else if (r < 0.65)
                {

                    engine.PlayCue("Hoppers die 2", engine.listener, emitter);
                }
                else if (r < 1)
                {

                    engine.PlayCue("Hoppers die 3", engine.listener, emitter);
                }
                dead = true;
            }
        }
        /// <summary>
        /// Runs once per update; health is checked before any movement, so a hopper at zero health
        /// dies here even if nothing hit it.
        /// </summary>
        public override void Think()
        {
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
            {
                enemydistance = enemy.Body.Position - Body.Position;
            }

            // Re-applied every update, which keeps the geom in the category OnCollide filters out.
            Geom.CollisionCategories = CollisionCategory.Cat9;

            if (health <= 0)
            {
                Die();
                return;
            }

            // Atan2 takes X first here, so gravity (0, 1200) gives angle 0 and rotation 0, while
            // gravity (1200, 0) toward a right-hand wall gives angle pi/2 and rotation -pi/2.
            float angle = (float)Math.Atan2(Body.gravity.X, Body.gravity.Y);

            Body.Rotation = -angle;
            RelativeFocus = Vector2.Transform(focusdistance, Matrix.CreateRotationZ(-Body.Rotation));
            // Velocity in the hopper's own frame: its Y part is motion along the hopper's up-down
            // axis.
            RelativeLinearVelocity = Vector2.Transform(Body.LinearVelocity, Matrix.CreateRotationZ(-Body.Rotation));

            // Moving faster than 20 along that axis counts as airborne.
            if (Math.Abs(RelativeLinearVelocity.Y) > 20f)
            {
                onground = false;
            }

            // Moving faster than 500 along that axis drops the surface grip and restores gravity
            // (0, 1200) until OnCollide finds a new surface.
            if (Math.Abs(RelativeLinearVelocity.Y) > 500f)
            {
                Body.gravity = new Vector2(0, 1200);
            }

            // Chooses horizontal and vertical flips from the gravity angle and rotation, and faces
            // the sprite by the sign of RelativeFocus.X. With default gravity, angle and rotation
            // are both 0, so the last branch applies and the sprite flips horizontally when the
            // focus lies to the hopper's left.
            effects = SpriteEffects.None;
            if (angle < (-Math.PI / 2) || angle > (Math.PI / 2))
            {
                if (Body.Rotation > (Math.PI / 2) && Body.Rotation < (Math.PI / 2) * 3)
                {
                    if (RelativeFocus.X > 0)
                    {
                        effects = SpriteEffects.FlipHorizontally;
                    }
                    else
                    {
                        effects = SpriteEffects.None;
                    }
                }
                else
                {
                    if (RelativeFocus.X > 0)
                    {
                        effects = SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally;
                    }
                    else
                    {
                        effects = SpriteEffects.FlipVertically;
                    }
                }
            }
            else
            {
                if (Body.Rotation > (Math.PI / 2) && Body.Rotation < (Math.PI / 2) * 3)
                {
                    if (RelativeFocus.X > 0)
                    {
                        effects = SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally;
                    }
                    else
                    {
                        effects = SpriteEffects.FlipVertically;
                    }
                }
                else
                {
                    if (RelativeFocus.X > 0)
                    {
                        effects = SpriteEffects.FlipHorizontally;
                    }
                    else
                    {
                        effects = SpriteEffects.None;
                    }
                }
            }

            if (MainAnim.IsPaused == true)
            {
                MainAnim.Play();
            }

            // Advances the animation by the real elapsed frame time.
            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            if (enemy != null)
            {
                // Angle of the vector pointing from the focus to the hopper, which is what
                // RayCastStatic receives.
                focus_angle = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);

                // The ray cast runs at most once a second; SeesEnemy keeps its last result in
                // between.
                if (NextAICheck < engine.TotalSeconds)
                {
                    if (RayCastStatic(focus_angle) == false)
                    {
                        SeesEnemy = true;
                    }
                    else
                    {
                        SeesEnemy = false;
                    }

                    NextAICheck = engine.TotalSeconds + 1;
                }

                if (SeesEnemy == true)
                {

                    RelativeLinearVelocity = Vector2.Transform(Body.LinearVelocity, Matrix.CreateRotationZ(-Body.Rotation));
                    // Refreshes focusdistance; the rotation step near the top of Think reads this
                    // value on the next update.
                    focusdistance = Body.Position - focus;
                    RelativeFocus = Vector2.Transform(focusdistance, Matrix.CreateRotationZ(-Body.Rotation));

                    // Gives up the chase for this update when the enemy is more than 500 units
                    // lower, that is, at larger Y.
                    if (enemydistance.Y > 500)
                    {
                        return;
                    }

                    // Near-zero world gravity switches to flying: velocity is damped by 2.5
                    // percent each update and a steady 55000 push points at the focus. The return
                    // skips jumping.
                    if (game.WorldGravity.Length() < 10)
                    {
                        Body.LinearVelocity = Body.LinearVelocity * 0.975f;
                        Body.ApplyForce((Vector2.Normalize(focus - Body.Position) * 55000));
                        return;
                    }
                    else
                    {

                        // A 5-unit dead zone around the focus gets no push, and pushing stops once
                        // the local speed toward the focus passes 400. At rotation 0, a focus on
                        // the left gives a force of (-100000, 0).
                        if (RelativeFocus.X > 5 && RelativeLinearVelocity.X > -400)
                        {
                            Body.ApplyForce(new Vector2((float)(Math.Cos(Body.Rotation) * -100000), (float)(Math.Sin(Body.Rotation) * -100000)));
                        }
                        else if (RelativeFocus.X < -5 && RelativeLinearVelocity.X < 400)
                        {
                            Body.ApplyForce(new Vector2((float)(Math.Cos(Body.Rotation) * 100000), (float)(Math.Sin(Body.Rotation) * 100000)));
                        }
                    }
                    if (onground == true)
                    {
                        if (NextJump < engine.TotalSeconds)
                        {
                            // Pushes along the local up axis. At rotation 0 that is (0, -r) with r
                            // between 800000 and 1400000; the X and Y parts draw separate random
                            // magnitudes.
                            Body.ApplyForce(new Vector2((float)(Math.Cos((Body.Rotation + (float)(Math.PI / 2)))) * -Engine.RandomBetween(800000, 1400000), (float)(Math.Sin((Body.Rotation + (float)(Math.PI / 2)))) * -Engine.RandomBetween(800000, 1400000)));
                            // This random delay also sets how long Draw shows the jump animation.
                            NextJump = engine.TotalSeconds + Engine.RandomBetween(0.4f, 0.9f);

                            Random random = new Random();
                            double r = random.NextDouble();
                            if (r < 0.2)
                            {
                                engine.PlayCue("Hoppers jump 1", engine.listener, emitter);
                            }
                            else if (r < 0.4)
                            {

                                engine.PlayCue("Hoppers jump 2", engine.listener, emitter);
                            }
                            else if (r < 0.6)
                            {

                                engine.PlayCue("Hoppers jump 3", engine.listener, emitter);
                            }
                            else if (r < 0.8)
                            {

                                engine.PlayCue("Hoppers jump 4", engine.listener, emitter);
                            }
                            else if (r < 1)
                            {

                                engine.PlayCue("Hoppers jump 5", engine.listener, emitter);
                            }
                        }
                    }
                }
            }
        }
    }
}
