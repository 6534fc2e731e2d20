/*
 * A background creature that paces near where it was placed, ignoring collisions, explosions and
 * gravity; Pain does nothing. Think damps its velocity and picks a new random goal every 5 to 9
 * seconds. The goal lies within 150 units of StartPosition along the body's own X axis. The
 * creature only pushes toward it while an enemy is set. Speed chooses the walk or idle animation
 * and the facing, which Draw reads back.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using System;
using System.Xml.Serialization;
using PeldaTix.Capsized.Weapons;
using PeldaTix.Capsized;
using PeldaTix.Properties;
using PeldaTix.XNA;

namespace PeldaTix.Capsized.Entities
{
    class Stilty : Entity
    {
        private CapsizedGame game;
        AnimatedTexture WalkAnim;
        AnimatedTexture IdleAnim;
        /// <summary>
        /// nextGoal is a world position, nextRelativeGoal its offset before rotation, and
        /// goalDistance the vector from the body to the goal.
        /// </summary>
        private Vector2 nextGoal,nextRelativeGoal,goalDistance;

        public Stilty(Engine engine,Vector2 Position,float rotation){
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            startRotation = rotation;
            Classname = "Stilty";
            DefaultTextureName = "Enemies\\stilty\\base";
            MainTexture = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(DefaultTextureName);
            WalkAnim = new AnimatedTexture(Microsoft.Xna.Framework.Vector2.Zero, 0, 1, 1);
            WalkAnim.Load(engine.Content, "Enemies\\stilty\\walk", 6, 15);
            IdleAnim = new AnimatedTexture(Microsoft.Xna.Framework.Vector2.Zero, 0, 1, 1);
            IdleAnim.Load(engine.Content, "Enemies\\stilty\\idle", 6, 10);
            MOI_Ratio = 5;
            enemysight = 1200f;
            width = 154;
            height = 105;
            mass = 2f;
            health = 100f;
            NoPlayerCollide = true;
            PersonalGravity = true;
            InBackground = true;
            IgnoreCollisions = true;
            IgnoreExplosions = true;
            IgnoreGravity = true;
            // The first goal is up to 500 units left or right of the start, along world X.
            nextGoal.Y = StartPosition.Y;
            nextGoal.X = StartPosition.X + Engine.RandomBetween(-500, 500);
        }

        public override void Draw(SpriteBatch SpriteBatch){
            // Below 40 units/s the idle frame is drawn and the walk animation is stopped; Think
            // uses the same 40 threshold to decide which animation to advance.
            if(Body.LinearVelocity.Length() < 40){
                WalkAnim.Stop();
                SpriteBatch.Draw(IdleAnim.Texture, Body.DrawPosition, new Rectangle?(IdleAnim.sourcerect),
                    Color, Body.DrawRotation, IdleAnim.Origin, IdleAnim.Scale, effects, IdleAnim.Depth);
            }else{
                SpriteBatch.Draw(WalkAnim.Texture, Body.DrawPosition, new Rectangle?(WalkAnim.sourcerect),
                    Color, Body.DrawRotation, WalkAnim.Origin, WalkAnim.Scale, effects, WalkAnim.Depth);
            }
        }
        public override void Pain(Vector2 Location, float amount){
        }
        public override void Die(){
            if (dead){
                return;
            }
            game.currentKills += 1;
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
            if (health <= 0){
                Die();
            }
            // Velocity loses 5% per Think (100 becomes 95, then 90.25), so the creature drifts to
            // a stop once the goal force ends.
            Body.LinearVelocity = Body.LinearVelocity * 0.95f;
            if (Body.LinearVelocity.Length() > 40){
                RelativeLinearVelocity = Vector2.Transform(Body.LinearVelocity, Matrix.CreateRotationZ(-Body.Rotation));
                // Facing only changes when relative X speed is outside ±70, so slow movement keeps
                // the last flip.
                if(RelativeLinearVelocity.X > 70)
                    effects = SpriteEffects.FlipHorizontally;
                else if(RelativeLinearVelocity.X < -70)
                    effects = SpriteEffects.None;

                if (WalkAnim.IsPaused)
                {
                    WalkAnim.Play();
                }
                WalkAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
            }else{
                if (IdleAnim.IsPaused)
                {
                    IdleAnim.Play();
                }
                IdleAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
            }
            RelativeLinearVelocity = Vector2.Transform(Body.LinearVelocity, Matrix.CreateRotationZ(-Body.Rotation));

            if(nextMovement < engine.TotalSeconds){
                nextRelativeGoal = new Vector2(Engine.RandomBetween(-150, 150), 0);
                // The offset is rotated by the body's rotation, so on a tilted body the goal lies
                // along its local X rather than world X.
                nextGoal = StartPosition + Vector2.Transform(nextRelativeGoal, Matrix.CreateRotationZ(Body.Rotation));
                nextMovement = engine.TotalSeconds + Engine.RandomBetween(5, 9);
            }
            goalDistance = nextGoal - Body.Position;
            // A force of 1000 toward the goal applies only while an enemy is set and the goal is
            // more than 50 units away.
            if (enemy != null && goalDistance.Length() > 50)
            {
                Body.ApplyForce(Vector2.Normalize(goalDistance) * 1000);
            }


        }
    }
}
