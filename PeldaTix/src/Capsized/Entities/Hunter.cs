/*
 * A wall-walking melee enemy. Collisions with untagged static geometry re-aim its personal gravity
 * along the contact normal, so it clings to floors, walls and ceilings, and Think turns the body
 * to match that gravity. Once it has seen an enemy, it pushes along its own X axis toward the
 * focus and leaps at it. A player it touches is pushed away and damaged, at most once per second.
 * Pain stores a clamped hit offset where Think emits bleed particles while the pain-noise timer
 * runs, and Die queues removal, spawns gibs and a survival item. Draw picks idle, run or in-air
 * art from onground and speed.
 */
using System;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PeldaTix.XNA;

namespace PeldaTix.Capsized.Entities
{
    class Hunter : Entity
    {
        /// <summary>
        /// Game code cast from the engine; it supplies the players, blood emitters, gibs, kill
        /// count and survival drops.
        /// </summary>
        CapsizedGame game;
        /// <summary>
        /// Game time in seconds before which contact attacks are skipped; set one second ahead
        /// after each hit on a player.
        /// </summary>
        double NextAttack;
        AnimatedTexture MainAnim;
        Texture2D Inair;
        double NextJump;
        /// <summary>
        /// Number of the last footstep cue played; it cycles 1, 2, 3 and then resets to 0, so the
        /// next step plays cue 1 again.
        /// </summary>
        int CurrentFootStep;
        double NextFootStep;
        /// <summary>
        /// Set once the alert cue has played and never cleared here, so each Hunter plays it at
        /// most once.
        /// </summary>
        bool alerted;
        /// <summary>
        /// CurrentNormal is the surface normal gravity is aimed along; OldNormal is the one before
        /// it, which OnCollide compares new contacts against.
        /// </summary>
        Vector2 CurrentNormal;
        Vector2 OldNormal;

        public Hunter(Engine engine, Vector2 Position, float rotation): base()
        {
            this.engine = engine;

            game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;
            startRotation = rotation;
            Classname = "Hunter";
            DefaultTextureName = "Enemies\\hunter\\idle";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            // Hunters register in engine.Enemies, the list Urchin checks before damaging an
            // entity.
            engine.Enemies.Add(this);

            MainAnim = new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);
            MainAnim.Load(engine.Content, "Enemies\\hunter\\run", 8, 15);
            Inair = engine.Content.Load<Texture2D>("Enemies\\hunter\\inair");

            // The results are discarded: these loads only put the gib textures into the content
            // manager's cache before gibs are spawned.
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib1");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib2");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib3");
            
            allowrotation = false;
            PersonalGravity = true;
            Hookable = true;

            MOI_Ratio = 4f;

            // type is read from the base class at construction; "2" gives a short 300 sight range,
            // anything else 1000.
            if (type == "2") enemysight = 300f;
            else enemysight = 1000f;

            focusOffset = new Vector2(0f, 50);
            width = 90f;
            height = 90f;
            mass = 300f;
            health = 150f;
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            // The standing texture is used on the ground below 100 units/s, the run animation on
            // the ground at higher speed, and the in-air texture otherwise. The static textures
            // use a destination rectangle at the draw position with a half-size origin, so they
            // are centred on the body like the animation.
            if (onground)
            {
                if (Body.LinearVelocity.Length() < 100f)
                {
                    // Think calls Play whenever the animation is paused, so the run cycle picks up
                    // again once ground speed rises.
                    MainAnim.Stop();
                    SpriteBatch.Draw(MainTexture, new Rectangle((int)Body.DrawPosition.X, (int)Body.DrawPosition.Y, MainTexture.Width, MainTexture.Height), null, Color,
                Body.DrawRotation, new Vector2(MainTexture.Width / 2, MainTexture.Height / 2), effects, 0f);
                }
                else
                {
                    if (MainAnim.IsPaused) MainAnim.Play();

                    SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, Body.DrawRotation,
                    MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);
                }
            }
            else
            {
                MainAnim.Stop();
                SpriteBatch.Draw(Inair, new Rectangle((int)Body.DrawPosition.X, (int)Body.DrawPosition.Y, Inair.Width, Inair.Height), null, Color,
                 Body.DrawRotation, new Vector2(Inair.Width / 2, Inair.Height / 2), effects, 0f);
            }
        }

        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Returning false drops the contact, so a dead Hunter no longer collides.
            if (dead) return false;
            // Geometry in collision category 256 is ignored before any base handling.
            if ((int)geom2.CollisionCategories == 256) return false;

            base.OnCollide(geom1, geom2, contactList);

            // A single contact with an untagged static body re-aims gravity to 1200 along the
            // contact normal (negated in survival games), making the Hunter stick to that surface.
            // The test compares against OldNormal, not CurrentNormal. Think snaps gravity back to
            // (0, 1200) when the body moves fast across the surface.
            if (geom2.Body.IsStatic && geom2.Body.Tag == null && contactList.Count == 1 && OldNormal != contactList[0].Normal)
            {
                if (engine.gametype == GameType.SURVIVAL)
                {
                    OldNormal = CurrentNormal;
                    CurrentNormal = Vector2.Negate(contactList[0].Normal);
                }
                else
                {
                    OldNormal = CurrentNormal;
                    CurrentNormal = contactList[0].Normal;
                }
                Body.gravity = 1200 * CurrentNormal;
            }

            // The cooldown is only set when the target is a player, so contacts with other
            // entities leave NextAttack unchanged.
            if (geom2.Body.Tag != null && NextAttack < engine.TotalSeconds)
            {
                // Any non-null body tag reaching this point must be an Entity, or the cast throws.
                Entity Ent = (Entity)geom2.Body.Tag;

                if (Ent.Classname == "Player")
                {
                    // Pushes the player with a force of 7,000,000 along the direction from the
                    // Hunter to the player, then deals 10 damage at the first contact point.
                    geom2.Body.ApplyForce(Vector2.Normalize(geom2.Body.Position - geom1.Body.Position) * 7000000);
                    Ent.Pain(contactList[0].Position, 10f);
                    NextAttack = engine.TotalSeconds + 1;

                    Random r = new Random();
                    double rand = r.NextDouble();

                    // NextDouble is below 1, so the second test always passes and each snap cue
                    // gets about half the hits.
                    if (rand < (1f / 2f))
                        engine.PlayCue("hunter_snap1", engine.listener, emitter);
                    else if (rand < (2f / 2f))
                        engine.PlayCue("hunter_snap2", engine.listener, emitter);
                }

            }


            // True keeps the contact, so the physics response still happens after an attack.
            return true;
        }

        public override void Pain(Vector2 Location, float amount)
        {
            // Being hurt widens sight to 1500 so a distant attacker can be noticed; Think drops it
            // back to 1000 once an enemy has been seen.
            enemysight = 1500f;
            health -= amount;
            game.GreenBlood.Trigger(Location);

            LastPainLocation = Location;
            // The hit point is stored relative to the body centre and clamped to a third of the
            // box on each axis: with width 90, an offset of (50, -10) becomes (30, -10).
            LastPainLocationBody = Location - Body.Position;

            if (LastPainLocationBody.X > width / 3f) LastPainLocationBody.X = width / 3f;
            else if (LastPainLocationBody.X < -width / 3f) LastPainLocationBody.X = -width / 3f;

            if (LastPainLocationBody.Y > height / 3f) LastPainLocationBody.Y = height / 3f;
            else if (LastPainLocationBody.Y < -height / 3f) LastPainLocationBody.Y = -height / 3f;

            // Pain cues play at most once every three seconds, and the same timer bounds how long
            // Think keeps bleeding.
            if (NextPainNoise < engine.TotalSeconds)
            {
                Random r = new Random();
                double rand = r.NextDouble();

                // About 30% pain1, 30% pain2 and 40% pain3; the last test always passes.
                if (rand < 0.3)
                    engine.PlayCue("hunter_pain1", engine.listener, emitter);
                else if (rand < 0.6)
                    engine.PlayCue("hunter_pain2", engine.listener, emitter);
                else if (rand < 1.0)
                    engine.PlayCue("hunter_pain3", engine.listener, emitter);

                NextPainNoise = engine.TotalSeconds + 3;
            }

            // In survival, damage dealt by player one is added to that player's score, truncated:
            // 7.8 damage adds 7.
            if (engine.gametype == GameType.SURVIVAL && LastAttacker == game.Player1Ent)
            {
                game.Player1Ent.Score += (int)amount;
            }
        }

        public override void Crushed(float amount, float mass, Vector2 Velocity)
        {
            // The crush arguments are ignored: every crush deals a flat 25 damage at a point half
            // the height toward -Y from the centre.
            Pain(Body.Position - new Vector2(0f, height / 2f), 25f);
        }

        public override void Die()
        {
            // The guard keeps kills, gibs and drops from being counted twice, since Think calls
            // Die on every frame while health stays at or below zero.
            if (dead) return;
            game.currentKills++;
            engine.EntitiesToRemove.Add(this);
            engine.PlayCue("gib", engine.listener, emitter);
            game.BunchOGibs(this);
            dead = true;

            game.SurvivalItem(Body.Position);

            Random r = new Random();
            double rand = r.NextDouble();

            if (rand < (1f / 2f))
                engine.PlayCue("hunter_die1", engine.listener, emitter);
            else if (rand < (2f / 2f))
                engine.PlayCue("hunter_die2", engine.listener, emitter);
        }

        public override void Think()
        {
            // findenemy runs for both players; the base class decides which one ends up in enemy.
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);

            if (enemy != null) enemydistance = enemy.Body.Position - Body.Position;

            // Die does not end this frame's update; the rest of Think still runs.
            if (health <= 0f) Die();
            // Bleeds at the clamped hit offset while the pain-noise timer set in Pain has not yet
            // expired.
            if (LastPainLocationBody != Vector2.Zero && NextPainNoise > engine.TotalSeconds)
            {
                if (nextbloodparticle < engine.TotalSeconds) game.GreenBlood_bleed.Trigger(Body.Position + LastPainLocationBody);
                nextbloodparticle += 0.05f;
            }

            Body.AngularVelocity *= 0.95f;
            if (MainAnim.IsPaused) MainAnim.Play();
            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            // Rotation follows gravity: gravity (0, 1200) gives angle 0 and rotation 0, (1200, 0)
            // gives angle π/2 and rotation -π/2, and (0, -1200) gives angle π and rotation -π.
            float angle = (float)Math.Atan2((float)Body.gravity.X, (float)Body.gravity.Y);
            Body.Rotation = -angle;

            // The focus offset and the velocity are rotated into the body frame, where X runs
            // along the surface and Y across it.
            RelativeFocus = Vector2.Transform(focusdistance, Matrix.CreateRotationZ(-Body.Rotation));
            RelativeLinearVelocity = Vector2.Transform(Body.LinearVelocity, Matrix.CreateRotationZ(-Body.Rotation));

            // Moving faster than 250 across the surface counts as leaving it: gravity returns to
            // straight down until the next static contact re-aims it.
            if (Math.Abs(RelativeLinearVelocity.Y) > 250f)
            {
                onground = false;
                Body.gravity = new Vector2(0, 1200);
            }

            effects = SpriteEffects.None;

            // The horizontal flip follows the focus side (RelativeFocus.X > 0). Whether a vertical
            // flip is added depends on the gravity angle and on the rotation band (π/2, 3π/2),
            // where 4.712388981 is 3π/2.
            if (angle < -MathHelper.PiOver2 || angle > MathHelper.PiOver2)
            {
                if (Body.Rotation > MathHelper.PiOver2 && Body.Rotation < 4.712388981f)
                {
                    if (RelativeFocus.X > 0) effects = SpriteEffects.FlipHorizontally;
                    else effects = SpriteEffects.None;
                }
                else
                {
                    if (RelativeFocus.X > 0) effects = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                    else effects = SpriteEffects.None | SpriteEffects.FlipVertically;
                }
            }
            else
            {
                if (Body.Rotation > MathHelper.PiOver2 && Body.Rotation < 4.712388981f)
                {
                    if (RelativeFocus.X > 0) effects = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                    else effects = SpriteEffects.None | SpriteEffects.FlipVertically;
                }
                else
                {
                    if (RelativeFocus.X > 0) effects = SpriteEffects.FlipHorizontally;
                    else effects = SpriteEffects.None;
                }
            }



            if (enemy != null)
            {
                if (!seenEnemy)
                {
                    // Until the enemy is seen, a static ray cast toward the focus runs every half
                    // second, and a false result marks the enemy seen. The early return skips all
                    // movement, so an unseen Hunter only turns and animates.
                    if (NextAICheck < engine.TotalSeconds)
                    {
                        focus_angle = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);

                        if (!RayCastStatic(focus_angle)) seenEnemy = true;

                        NextAICheck = engine.TotalSeconds + 0.5d;
                    }
                    return;
                }
                else
                {
                    enemysight = 1000;
                    // The alert cue needs the enemy within 600 units as well as seen.
                    if (!alerted && enemydistance.Length() < 600)
                    {
                        engine.PlayCue("hunter_alerted", engine.listener, emitter);
                        alerted = true;
                    }

                    // Footsteps need world X speed above 300 on the ground, with half a second
                    // between cues.
                    if (Math.Abs(Body.LinearVelocity.X) > 300 && onground && NextFootStep < engine.TotalSeconds)
                    {
                        CurrentFootStep++;
                        engine.PlayCue("hunter_run" + CurrentFootStep.ToString(), engine.listener, emitter);
                        NextFootStep = engine.TotalSeconds + 0.5;

                        if (CurrentFootStep == 3) CurrentFootStep = 0;
                    }

                    // (cos, sin) of the rotation is the body's +X axis in world space, so the
                    // Hunter pushes along the surface toward the focus. Force stops at 500
                    // relative speed, and inside the ±5 dead band the first branch wins unless its
                    // speed cap blocks it.
                    if (RelativeFocus.X < 5f && RelativeLinearVelocity.X > -500f)
                    {
                        Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * -360000f, (float)Math.Sin(Body.Rotation) * -360000f));
                    }
                    else if (RelativeFocus.X > -5f && RelativeLinearVelocity.X < 500f)
                    {
                        Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * 360000f, (float)Math.Sin(Body.Rotation) * 360000f));
                    }
                    
                    // A jump needs the focus within 300 along and 500 across the body frame. It
                    // uses a random force between 9,000,000 and 16,000,000 aimed straight at the
                    // focus, followed by a 1.5 to 3 second cooldown.
                    if (Math.Abs(RelativeFocus.X) < 300f && Math.Abs(RelativeFocus.Y) < 500f && onground && NextJump < engine.TotalSeconds)
                    {
                        Body.ApplyForce(Engine.RandomBetween(9000000f, 16000000f) * Vector2.Normalize(focus - Body.Position));
                        NextJump = engine.TotalSeconds + Engine.RandomBetween(1.5f, 3f);

                        Random r = new Random();
                        double rand = r.NextDouble();

                        // About 30% bite1, 30% bite2 and 40% bite3.
                        if (rand < 0.3)
                            engine.PlayCue("hunter_bite1", engine.listener, emitter);
                        else if (rand < 0.6)
                            engine.PlayCue("hunter_bite2", engine.listener, emitter);
                        else if (rand < 1.0)
                            engine.PlayCue("hunter_bite3", engine.listener, emitter);
                    }
                }
            }
        }
    }
}
