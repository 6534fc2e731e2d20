/*
 * A homing projectile: it registers in engine.Enemies, steers toward focus with a constant force,
 * caps its velocity, leaves a trail and plays a flight cue. After 8 s, or once health reaches
 * zero, Think calls Die, which explodes it with the FireType built here. When deactive is set,
 * thrust, trail and sound stop, and touching the EndBoss stuns the boss and detonates the blast.
 * While active, touching a non-player-category body tagged as "Player" detonates it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework.Content;
using PeldaTix.XNA;
using PeldaTix;
using PeldaTix.Capsized;
using PeldaTix.Capsized.Entities;

namespace PeldaTix.Capsized.Entities
{
    class GreenBlast : Entity
    {
        CapsizedGame game;
        FireType gasbagexplosion;

        /// <summary>
        /// Game time of the next trail particle; trail particles are spaced 0.025 s apart.
        /// </summary>
        double nexttrail = 0;
        /// <summary>
        /// When true, Think stops thrust and sound, and OnCollide switches from detonating on
        /// players to stunning the boss.
        /// </summary>
        public bool deactive = false;
        /// <summary>
        /// The absolute game time at which Think self-destructs the blast.
        /// </summary>
        public double dietime = 0;
        public Cue missilefly;

        public GreenBlast(Engine engine, Entity enemy, Vector2 Position)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;
            engine.Enemies.Add(this);
            Classname = "GreenBlast";
            this.DefaultTextureName = "Misc\\deuscrystal-projectile";
            this.enemy = enemy;
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            IgnoreGravity = true;
            this.enemysight = 1500f;
            this.width = 200;
            this.height = 200;
            this.mass = 30;
            this.health = 250;
            dietime = 0;
            texturegeom = true;
            allowrotation = true;
            Hookable = true;
            HookableGrav = true;
            focusOffset = new Vector2(Engine.RandomBetween(-20, 20),
                Engine.RandomBetween(-20, -100));
            this.MOI_Ratio = 10.0f;
            missilefly = engine.Sound.GetCue("deus_weapon_inair");
            missilefly.Apply3D(engine.listener, emitter);
            engine.SoundCues.Add(missilefly);

            // Same sound as the gas bag, but with a far stronger push (20000000), a larger radius
            // and explosion type 14.
            gasbagexplosion = new FireType();
            gasbagexplosion.ExplodeSound = "gasbag_large";
            gasbagexplosion.explosiontype = 14;
            gasbagexplosion.expforce = 20000000;
            gasbagexplosion.expsize = 300;
            gasbagexplosion.expdamage = 50;

            // The blast self-destructs 8 s after it is created.
            dietime = engine.TotalSeconds + 8;
        }
        /// <summary>
        /// Every path returns false; the method matters only for its side effects, detonating on a
        /// player or stunning the boss.
        /// </summary>
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (dead)
            {
                return false;
            }
            // Player-category contacts only count when deactive is set and the tagged entity's
            // Classname is "EndBoss".
            if ((int)geom2.CollisionCategories == (int)FireType.GroupTypes.Player)
            {
                if (deactive)
                {
                    if (geom2.Body.Tag != null)
                    {
                        if (((Entity)geom2.Body.Tag).Classname == "EndBoss")
                        {
                            EndBoss eb = (EndBoss)geom2.Body.Tag;
                            // The stun lasts until a time 1.8 to 3.3 s from now, stored as an
                            // absolute time on the boss.
                            eb.stunnedtime = engine.TotalSeconds + Engine.RandomBetween(1.8f, 3.3f);
                            Die();

                        }
                    }

                    return false;
                }
                else
                {
                    return false;
                }
            }
            
            // Outside the player category, only an active blast reacts, and only to an entity
            // whose Classname is "Player".
            if (geom2.Body.Tag != null)
            {
                if (deactive == false)
                {
                    if (((Entity)geom2.Body.Tag).Classname == "Player")
                    {
                        Die();
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }


            return false;

        }
        
        public override void Pain(Vector2 Location, float amount)
        {

            // Only lowers health; Think checks it and calls Die.
            health -= amount;
        }

        /// <summary>
        /// The dead guard stops a second explosion when both OnCollide and Think reach Die.
        /// </summary>
        public override void Die()
        {
            if (dead)
            {
                return;
            }
            engine.EntitiesToRemove.Add(this);
            game.ProjectileExplode(this, this, Body, null, gasbagexplosion);
            game.DuesCrystalsExplode.Trigger(Body.Position);
            if (missilefly.IsPlaying)
            {
                missilefly.Stop(AudioStopOptions.Immediate);
            }

            game.BunchOGibs(this);

            dead = true;
        }

        public override void Think()
        {
            if (dead)
            {
                return;
            }
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null)
            {
                enemydistance = enemy.Body.Position - Body.Position;
            }
            missilefly.Apply3D(engine.listener, emitter);
            // Spin is damped by 5% per frame, so after 10 frames about 60% of it remains.
            Body.AngularVelocity *= 0.95f;

            // The angle of the vector from focus to the body. It sets the sprite orientation and
            // is used by nothing else here.
            this.focus_angle = (float)Math.Atan2(
                        Body.Position.Y - focus.Y,
                        Body.Position.X - focus.X);


            // Checked after the angle is updated but before any steering, so an expired blast
            // applies no more force.
            if (health <= 0 || dietime < engine.TotalSeconds)
            {
                Die();
                return;
            }

            if (enemy != null)
            {
                // With the enemy to the right, the sprite is mirrored and its rotation becomes π −
                // focus_angle. With focus directly to the right, focus_angle is π, giving a
                // rotation of 0.
                if (Body.Position.X < enemy.Body.Position.X)
                {
                    effects = SpriteEffects.FlipHorizontally;
                    Body.Rotation = -focus_angle;
                    Body.Rotation += (float)Math.PI;
                }
                else
                {
                    effects = SpriteEffects.None;
                    Body.Rotation = focus_angle;
                }

                if (!deactive)
                {

                    if (nexttrail < engine.TotalSeconds)
                    {
                        game.DeusAttackTrail.Trigger(Body.Position);

                        nexttrail = engine.TotalSeconds + 0.025;
                    }

                    // Each axis is clamped to ±550 separately, so diagonal speed can still reach
                    // about 778 (550·√2).
                    if (Body.LinearVelocity.X > 550)
                    {
                        Body.LinearVelocity.X = 550;
                    }
                    if (Body.LinearVelocity.Y > 550)
                    {
                        Body.LinearVelocity.Y = 550;
                    }

                    if (Body.LinearVelocity.X < -550)
                    {
                        Body.LinearVelocity.X = -550;
                    }
                    if (Body.LinearVelocity.Y < -550)
                    {
                        Body.LinearVelocity.Y = -550;
                    }

                    if (!missilefly.IsPlaying)
                    {
                        missilefly = engine.Sound.GetCue(missilefly.Name);
                        missilefly.Apply3D(engine.listener, emitter);
                        missilefly.Play();
                    }

                    // The force has a constant magnitude of 200000, pointed at focus whatever the
                    // distance.
                    Body.ApplyForce(200000 * Vector2.Normalize(focus - Body.Position));
                }
                else
                {
                    // Once deactivated, the blast only stops its flight sound; no force is
                    // applied, so it drifts.
                    if (missilefly.IsPlaying)
                    {
                        missilefly.Stop(AudioStopOptions.Immediate);
                    }
                }
            }
        }
    }
}
