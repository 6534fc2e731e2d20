/*
 * A fixed plant enemy that watches both players. When one comes within 200 units it plays a fire
 * animation, and one second later it sets off a gas explosion centred on itself, followed by a
 * four-second cooldown. Think drives all of this: it updates the enemy vector, schedules the blast
 * through NextFire and NextAnim, emits steam and advances both animations. Draw reads NextFire to
 * choose between the animated fire sprite and the still fire_idle texture. Pain only lowers
 * health, and the death check runs in Think.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using System;
using PeldaTix.XNA;
using PeldaTix.Capsized;
using System.Xml.Serialization;
using PeldaTix.Properties;

namespace PeldaTix.Capsized.Entities
{
    class EvilPlant : Entity
    {
        private CapsizedGame game;

        private AnimatedTexture IdleAnim;
        private AnimatedTexture Fire;
        Texture2D fire_idle;

        private Vector2 projPosition;
        private FireType gasbagexplosion;
        /// <summary>
        /// NextFire is the time the pending blast goes off, with 0 meaning none is pending;
        /// NextAnim is the earliest time a new attack may start.
        /// </summary>
        private double NextAnim, NextFire;

        public EvilPlant(Engine engine,Vector2 Position,float Rotation){
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            startRotation = Rotation;
            Classname = "EvilPlant";
            DefaultTextureName = "Enemies\\evilplant\\main";
            MainTexture = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(DefaultTextureName);
            fire_idle = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Enemies\\evilplant\\fire_idle");
            Microsoft.Xna.Framework.Graphics.Texture2D g = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Gibs\\evilplant_gib1");
            Microsoft.Xna.Framework.Graphics.Texture2D h = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Gibs\\evilplant_gib2");
            Microsoft.Xna.Framework.Graphics.Texture2D j = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Gibs\\evilplant_gib3");
            IdleAnim = new AnimatedTexture(Microsoft.Xna.Framework.Vector2.Zero, 0, 1, 1);
            IdleAnim.Load(engine.Content, "Enemies\\evilplant\\idle", 5, 15);
            Fire = new AnimatedTexture(Microsoft.Xna.Framework.Vector2.Zero, 0, 1, 1);
            Fire.Load(engine.Content, "Enemies\\evilplant\\fire", 5, 15);
            IsStatic = true;
            MOI_Ratio = 5;
            width = 154;
            height = 45;
            mass = 100f;
            health = 50f;
            enemysight = 400;
            // Explosion parameters passed to ProjectileExplode when a scheduled blast fires.
            gasbagexplosion.expforce = 50000;
            gasbagexplosion.expsize = 200;
            gasbagexplosion.expdamage = 70;
        }

        /// <summary>
        /// Returns false for every contact, without inspecting either geometry.
        /// </summary>
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList) {
            return false;
        }

        public override void Draw(SpriteBatch SpriteBatch){
            // While a blast is pending the fire animation is drawn; otherwise the still fire_idle
            // frame is drawn, stretched to MainTexture's size and centred on its middle.
            if (NextFire > engine.TotalSeconds){
                SpriteBatch.Draw(Fire.Texture, Body.DrawPosition, new Rectangle?(Fire.sourcerect), Color, Body.DrawRotation, Fire.Origin, Fire.Scale, effects, Fire.Depth);
            }else{
                SpriteBatch.Draw(fire_idle, new Rectangle((int)Body.DrawPosition.X, (int)Body.DrawPosition.Y, MainTexture.Width, MainTexture.Height), null, Color, Body.DrawRotation, new Vector2(MainTexture.Width / 2, MainTexture.Height / 2), effects, 0);
            }
            SpriteBatch.Draw(IdleAnim.Texture, Body.DrawPosition, new Rectangle?(IdleAnim.sourcerect),
                    Color, Body.DrawRotation, IdleAnim.Origin, IdleAnim.Scale, effects,IdleAnim.Depth);
        }
        /// <summary>
        /// Health may reach zero or below here; Die is only called from Think.
        /// </summary>
        public override void Pain(Vector2 Location, float amount){
            health -= amount;
            game.GreenBlood.Trigger(Location);
        }
        public override void Die(){
            // Think keeps calling Die while the entity waits in EntitiesToRemove, so the dead flag
            // keeps the kill counted once.
            if (dead){
                return;
            }
            game.currentKills += 1;
            game.BunchOGibs(this);

            engine.EntitiesToRemove.Add(this);
            engine.PlayCue("gib", engine.listener, emitter);

            dead = true;
        }
        public override void Think(){
            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            if (enemy != null) {
                    enemydistance = enemy.Body.Position - Body.Position;
                }
            if(health <= 0){
                Die();
            }
            // Steam spawn point, 75 units against the body's rotated local Y axis; at rotation 0
            // this is Position minus (0, 75).
            projPosition = Body.Position - 75f * new Vector2((float)Math.Cos(Body.Rotation + (float)Math.PI/2), (float)Math.Sin(Body.Rotation + (float)Math.PI / 2));
            // The NextFire != 0 test stops the idle state from exploding every tick, since 0 is
            // always below TotalSeconds; resetting to 0 afterwards makes each blast fire once.
            if (NextFire != 0 && NextFire < engine.TotalSeconds){
                game.GasBagExplosion_small.Trigger(Body.Position);
                game.ProjectileExplode(this, this, this.Body, null, gasbagexplosion);
                NextFire = 0;
                engine.PlayCue("gasbag_small", engine.listener, emitter);
            }

            if (nextparticle < engine.TotalSeconds){
                game.EvilPlantSteam.Trigger(projPosition);
                nextparticle = engine.TotalSeconds + 0.01f;
            }

            // Example: a player 150 units away at t = 10 sets NextFire = 11 and NextAnim = 14, so
            // the blast goes off near t = 11 and the next attack can start from t = 14.
            if (enemy != null && enemydistance.Length() > 0 && enemydistance.Length() < 200 && NextAnim < engine.TotalSeconds){
                Fire.Reset();
                NextFire = engine.TotalSeconds+1;
                NextAnim = engine.TotalSeconds + 4;
            }

            if (IdleAnim.IsPaused)
            {
                IdleAnim.Play();
            }
            // The fire animation is only restarted while a blast is pending.
            if (Fire.IsPaused)
            {
                if (NextFire > engine.TotalSeconds) { Fire.Play(); }
                
            }
            IdleAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
            Fire.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
        }
    }
}
