/*
 * Drives an explosive physics prop that detonates when it is hit hard or destroyed. The
 * constructor fills in a FireType describing the explosion, and both OnCollide and Die pass it to
 * game.ProjectileExplode. OnCollide's blast sets no dead flag, so every hard hit can detonate
 * again once the 0.2-second nextexplosion cooldown expires. Think emits trail particles only
 * outside that cooldown and keeps a looping hum positioned in 3D.
 */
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
    public class Reactor : Entity
    {
        FireType gasbagexplosion;
        CapsizedGame game;

        /// <summary>
        /// engine.TotalSeconds before which no new collision blast or trail particle is produced.
        /// </summary>
        public double nextexplosion = 0;

        public Reactor(Engine engine, Vector2 Position, string type, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            StartPosition = Position;
            this.startRotation = rotation;

            this.Classname = "Reactor";
            DefaultTextureName = "Misc\\reactor";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            width = 90;
            height = 120;
            mass = 70;
            health = 200;

            this.allowrotation = true;
            Hookable = true;
            HookableGrav = true;

            NoPlayerCollide = true;

            // FireType is a struct, so these assignments fill this reactor's own copy field by
            // field.
            gasbagexplosion.ExplodeSound = "mortarimpact";
            gasbagexplosion.explosiontype = 11;
            gasbagexplosion.expforce = 6000000;
            gasbagexplosion.expsize = 230;
            gasbagexplosion.expdamage = 200;
            gasbagexplosion.noplayerhurt = true;
        }
        /// <summary>
        /// Only subtracts health; the reactor is destroyed only when something else calls Die.
        /// </summary>
        public override void Pain(Vector2 Location, float amount)
        {
            health -= amount;
        }
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (TempNoCollide == geom2)
            {
                return false;
            }
            // Geoms in Cat30 pass straight through.
            if (geom2.CollisionCategories == CollisionCategory.Cat30)
            {
                return false;
            }
            // A blast fires when the reactor is moving faster than 800 or carries more than
            // 1000000 of force.
            if (Body.LinearVelocity.Length() > 800 || Body.Force.Length() > 1000000)
            {
                if (nextexplosion < engine.TotalSeconds)
                {
                    game.ProjectileExplode(this, this, Body, null, gasbagexplosion);
                    nextexplosion = engine.TotalSeconds + 0.2f;
                    // After a blast the touched entity takes the full explosion damage directly.
                    // Players are spared, and an entity at exactly 0 health has the contact
                    // ignored.
                    if ((Entity)geom2.Body.Tag != null)
                    {
                        Entity entity = (Entity)geom2.Body.Tag;
                        if (entity.health == 0)
                        {
                            return false;
                        }
                        if (entity.Classname == "Player")
                        {
                            return false;
                        }
                        entity.Pain(contactList[0].Position, gasbagexplosion.expdamage);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// The dead flag makes the final blast, sound stop and removal happen only once.
        /// </summary>
        public override void Die()
        {
            if (dead == false)
            {
                game.ProjectileExplode(this, this, Body, null, gasbagexplosion);
                if (MainSound.IsPlaying == true)
                {
                    MainSound.Stop(AudioStopOptions.Immediate);
                }
                engine.EntitiesToRemove.Add(this);
                dead = true;
            }
        }
        public override void Think()
        {
            // Trail particles come every 0.05 seconds, but none appear for 0.2 seconds after a
            // blast.
            if (nextexplosion < engine.TotalSeconds && nextparticle < engine.TotalSeconds)
            {
                game.ReactorTrail.Trigger(Body.Position);
                nextparticle = engine.TotalSeconds + 0.05f;
            }
            Geom.CollisionCategories = CollisionCategory.Cat29;

            // The hum cue is created on the first update and re-positioned in 3D on every later
            // one.
            if (MainSound == null)
            {
                MainSound = engine.Sound.GetCue("reactor");
                MainSound.Apply3D(engine.listener, emitter);
                MainSound.Play();
            }
            else
            {
                MainSound.Apply3D(engine.listener, emitter);
            }
        }
    }
}
