/*
 * A ground enemy that starts pinned as a static body. It is released into a dynamic body by a
 * tagged contact past its attack cooldown, by taking pain, or by an enemy passing directly below
 * it. While an enemy is tracked, Think walks it with horizontal forces toward a wandering goal
 * near its spawn when it is roughly upright, and otherwise applies torque to roll it. Contacts
 * with players and engine enemies deal damage and a push at most once per second. Draw layers the
 * idle body animation over either idle legs or the walk animation.
 */
using System;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PeldaTix.XNA;

namespace PeldaTix.Capsized.Entities
{
    class Urchin : Entity
    {
        CapsizedGame game;
        double NextAttack;

        AnimatedTexture WalkAnim;
        AnimatedTexture IdleAnim;

        Texture2D LegsIdle;

        /// <summary>
        /// The wander target sits at the spawn Y, with X within 500 of the spawn X; it is picked in
        /// the constructor and again every 1 to 3 seconds in Think.
        /// </summary>
        Vector2 nextGoal;
        Vector2 goalDistance = new Vector2();

        public Urchin(Engine engine, Vector2 Position, float rotation): base()
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;
            startRotation = rotation;
            Classname = "Urchin";
            DefaultTextureName = "Enemies\\urchin\\main";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            WalkAnim = new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);
            WalkAnim.Load(engine.Content, "Enemies\\urchin\\walk", 6, 15);

            IdleAnim = new AnimatedTexture(Vector2.Zero, 0f, 1f, 1f);
            IdleAnim.Load(engine.Content, "Enemies\\urchin\\idle", 6, 10);

            LegsIdle = engine.Content.Load<Texture2D>("Enemies\\urchin\\legs-idle");

            allowrotation = true;

            MOI_Ratio = 4f;

            enemysight = 1200f;
            width = 154f;
            height = 105f;
            mass = 60f;
            health = 100f;

            // Every release path clears forces, impulses and torque before switching IsStatic off,
            // so nothing queued while pinned is applied at release.
            IsStatic = true;
            NoPlayerCollide = true;
            Hookable = true;
            HookableGrav = true;

            nextGoal.Y = StartPosition.Y;
            nextGoal.X = StartPosition.X + Engine.RandomBetween(-500f, 500f);

            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib1");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib2");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib3");
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            // Below 100 units/s the legs-idle texture is sized and centred using MainTexture's
            // dimensions rather than its own. In both branches the idle animation is drawn after
            // the legs or the walk animation.
            if (Body.LinearVelocity.Length() < 100f)
            {
                WalkAnim.Stop();
                SpriteBatch.Draw(LegsIdle, new Rectangle((int)Body.DrawPosition.X, (int)Body.DrawPosition.Y, MainTexture.Width, MainTexture.Height), null, Color,
                Body.DrawRotation, new Vector2(MainTexture.Width / 2, MainTexture.Height / 2), effects, 0f);
                
                SpriteBatch.Draw(IdleAnim.Texture, Body.DrawPosition, IdleAnim.sourcerect, Color, Body.DrawRotation, 
                IdleAnim.Origin, IdleAnim.Scale, effects, IdleAnim.Depth);
            }
            else
            {
                SpriteBatch.Draw(WalkAnim.Texture, Body.DrawPosition, WalkAnim.sourcerect, Color, Body.DrawRotation,
                WalkAnim.Origin, WalkAnim.Scale, effects, WalkAnim.Depth);

                SpriteBatch.Draw(IdleAnim.Texture, Body.DrawPosition, IdleAnim.sourcerect, Color, Body.DrawRotation,
                IdleAnim.Origin, IdleAnim.Scale, effects, IdleAnim.Depth);
            }
        }

        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // A geometry held in TempNoCollide is skipped entirely.
            if (TempNoCollide == geom2) return false;
            if (dead) return false;
            
            if (NextAttack < engine.TotalSeconds && geom2.Body.Tag != null)
            {
                Entity Ent = (Entity)geom2.Body.Tag;

                // Only a health of exactly 0 drops the contact; negative health passes on to the
                // attack.
                if (Ent.health == 0) return false;

                if (Body.IsStatic)
                {
                    Body.ClearForce();
                    Body.ClearImpulse();
                    Body.ClearTorque();
                    Body.IsStatic = false;
                }

                // Tagged entities that are neither players nor in engine.Enemies collide normally,
                // take no damage and leave the cooldown unset. Hunters add themselves to that
                // list, so Urchins can damage them.
                if (!engine.Enemies.Contains(Ent) && Ent.Classname != "Player") return true;
                
                // Deals 5 damage, pushes the target away with a force of 4,000,000 and starts a
                // one-second cooldown.
                Ent.Pain(contactList[0].Position, 5f);
                geom2.Body.ApplyForce(Vector2.Normalize(geom2.Body.Position - geom1.Body.Position) * 4000000);
                NextAttack = engine.TotalSeconds + 1;
                return true;
            }

            return true;
        }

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

        public override void Die()
        {
            // The guard keeps a repeated Die call from Think from counting the kill or spawning
            // gibs twice.
            if (dead) return;
            game.currentKills++;
            engine.EntitiesToRemove.Add(this);
            engine.PlayCue("gib", engine.listener, emitter);
            game.BunchOGibs(this);
            dead = true;
        }

        public override void Think() 
        {
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);

            if (enemy != null) enemydistance = enemy.Body.Position - Body.Position;

            if (health <= 0f) Die();

            // onground is re-derived each frame from world-space vertical speed; above 100 in
            // either direction counts as airborne, which blocks the righting torque.
            onground = true;

            if (Math.Abs(Body.LinearVelocity.Y) > 100) onground = false;

            // Both animations advance every frame, and Draw shows whichever one matches the
            // current speed.
            if (WalkAnim.IsPaused) WalkAnim.Play();
            WalkAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            if (IdleAnim.IsPaused) IdleAnim.Play();
            IdleAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            if (nextMovement < engine.TotalSeconds)
            {
                nextGoal.Y = StartPosition.Y;
                nextGoal.X = StartPosition.X + Engine.RandomBetween(-500f, 500f);

                nextMovement = engine.TotalSeconds + Engine.RandomBetween(1f, 3f);
            }

            goalDistance = nextGoal - Body.Position;

            // All movement and the release below need a tracked enemy; without one the Urchin
            // neither walks nor rights itself.
            if (enemy != null)
            {
                // Positive Y is down, so an enemy below and within 10 units horizontally releases
                // the body.
                if (enemydistance.Y > 0 && enemydistance.X < 10 && enemydistance.X > -10 && Body.IsStatic)
                {
                    Body.ClearForce();
                    Body.ClearImpulse();
                    Body.ClearTorque();
                    Body.IsStatic = false;
                }

                // The upright band is rotation in (0, 0.6) or above 5.683185283 (2π − 0.6). For
                // example, 0.3 rad walks while 3.0 rad gets torque if on the ground; exactly 0
                // falls outside both tests.
                if ((Body.Rotation > 0f && Body.Rotation < 0.6f) || (Body.Rotation > 5.683185283337728))
                {
                    Body.AngularVelocity *= 0.9f;

                    // Walks in world X toward the goal, up to 200 units/s; inside the ±5 dead band
                    // the first branch wins unless its speed cap blocks it.
                    if (goalDistance.X < 5f && Body.LinearVelocity.X > -200f)
                    {
                        Body.ApplyForce(new Vector2(-80000f, 0f));
                    }
                    else if (goalDistance.X > -5f && Body.LinearVelocity.X < 200f)
                    {
                        Body.ApplyForce(new Vector2(80000f, 0f));
                    }
                }
                else if (onground)
                {
                    // The torque is always positive, so the Urchin rolls one way until it
                    // re-enters the upright band.
                    Body.ApplyTorque(7500000f);
                }
            }
            
        }

    }
}
