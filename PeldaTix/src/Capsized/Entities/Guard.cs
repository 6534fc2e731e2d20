/*
 * A ranged enemy built on Character that counts toward the level's tribal quota, moves between
 * staypoints and shoots once it can see a player. The constructor registers it in engine.Enemies
 * and game.Tribals and raises tribalsNeeded. Die removes the Tribals entry, counts it in
 * tribalsGot and drops two health pickups and a survival item. Think picks a staypoint near the
 * guard that is no closer to the player than to the guard, and pushes the body toward it along its
 * own X axis. It then sets firingPrimary or firingSecondary by horizontal range. Pain widens
 * sight, and Think swaps the torso texture below 75 health.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using System.Collections.Generic;
using System;
using PeldaTix.Capsized.Weapons;
using System.Xml.Serialization;
using PeldaTix.Properties;

namespace PeldaTix.Capsized.Entities
{
    public class Guard : Character
    {
        /// <summary>
        /// The staypoint the guard is heading for, or null to fall back to approaching the enemy
        /// directly.
        /// </summary>
        private Staypoint UsedStaypoint;
        private float waydistance;
        /// <summary>
        /// Both hold the guard's position minus a staypoint's, rotated into the body's frame;
        /// CurrentRelativeStaypoint is scratch for the scan, while UsedRelativeStaypoint steers
        /// movement.
        /// </summary>
        private Vector2 CurrentRelativeStaypoint, UsedRelativeStaypoint;

        public Microsoft.Xna.Framework.Graphics.Texture2D TorsoPain, TorsoOriginal;

		public Guard(Engine engine,Vector2 Position,float rotation){
            StartPosition = Position;
            startRotation = rotation;
			Classname = "Guard";
            runFrames = 4;
            Initialize(engine,Position);
            engine.Enemies.Add(this);
            game.Tribals.Add(this);
            game.tribalsNeeded += 1;
            // Classname must be set before this line because the pain torso path is built from it.
            TorsoPain = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Characters\\" + Classname + "\\torso_pain");
            // Captured after Initialize so Think can switch back from TorsoPain once health is 75
            // or more.
            TorsoOriginal = MainTexture;

			width = 140f;
            height = 220f;
			mass = 100f;
            health = 210f;
			enemysight = 1000f;
			shotoffset = 18f;
			projoffset = 100f;

			MovementSpeed = 100000f;
			TorsoRotationConstant = 2f;
			HeadRotationConstant = 1.35f;
			WeaponRotationConstant = 1.05f;
			LegShiftConstant = 10f;
			headInfrontOfTorso = true;
            Hookable = true;

			this.Weapons = new Weapon[10];
			this.Weapons [0] = new W_Guard (engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D> ("Characters\\guard\\arm"), engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D> ("Projectiles\\venom"));
			CurrentWeaponIndex = 0;
			CurrentWeapon = this.Weapons[CurrentWeaponIndex];
            Microsoft.Xna.Framework.Graphics.Texture2D g = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Gibs\\" + Classname + "_gib1");
            Microsoft.Xna.Framework.Graphics.Texture2D h = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Gibs\\" + Classname + "_gib2");
            Microsoft.Xna.Framework.Graphics.Texture2D j = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Gibs\\" + Classname + "_gib3");

			focusOffset = new Vector2 (0f, -50f);
		}
        public override void Die() {
            if (dead)
            {
                return;
            }
            engine.EntitiesToRemove.Add(this);
            game.Tribals.Remove(this);
            game.tribalsGot++;
            // Each health pickup lands up to 60 units from the body on each axis.
            engine.AddEntity(new Health(engine,Body.Position + new Vector2(Engine.RandomBetween(-60, 60),Engine.RandomBetween(-60, 60)), "1"));
            engine.AddEntity(new Health(engine, Body.Position + new Vector2(Engine.RandomBetween(-60, 60), Engine.RandomBetween(-60, 60)), "1"));
            engine.PlayCue("gib", engine.listener,emitter);
            TribalDie();
            game.SurvivalItem(Body.Position);
            game.currentKills += 1;
            dead = true;
            game.BunchOGibs(this);
        }
        public override void Pain(Vector2 Location, float amount) {
            // Being hit raises sight range from 1000 to 1500 for the rest of the guard's life.
            enemysight = 1500f;
            health -= amount;
            LastPainLocation = Location;
            LastPainLocationBody = LastPainLocation - Body.Position;
            game.GreenBlood.Trigger(Location);
            // Once health is below zero, the pain animation, pain noise and survival score are
            // skipped; a hit leaving exactly zero still passes.
            if (health < 0f) {
                return;
            }
            // The window is only set after the previous one ends, so rapid hits do not keep
            // extending it.
            if (PainAnimTime < engine.TotalSeconds) {
                PainAnimTime = engine.TotalSeconds + 0.5;
            }
            if (NextPainNoise < engine.TotalSeconds) {
                TribalPain();
                NextPainNoise = engine.TotalSeconds + 3.0;
            }

            if (engine.gametype == GameType.SURVIVAL && LastAttacker == game.Player1Ent) {
                // The damage is truncated to an int, so a 25.7 hit scores 25.
                game.Player1Ent.Score += (int)amount;
            }
        }
        public override void Crushed(float amount,float mass,Vector2 Velocity)
        {
            // Only a crush with amount over 15, mass over 100 and Velocity.Y over 10 kills
            // outright. Anything else deals a flat 25 pain at height / 2 (110 units) above the
            // body position.
            if (amount > 15 && mass > 100 && Velocity.Y > 10)
            {
                Die();
            }
            else
            {
                Pain(Body.Position - new Vector2(0, height / 2), 25);
            }
        }
        public override void Landing(float Amount)
        {
        }
        public override void Think(){
            base.Think();
			findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
			if (enemy != null) {
				enemydistance = enemy.Body.Position - Body.Position;
			}
            if (health < 75)
            {
                MainTexture = TorsoPain;
            }
            else
            {
                MainTexture = TorsoOriginal;
            }
            if (enemy != null)
            {
                // On level 3, the first guard to newly spot a player pulls that player's focus
                // onto itself for two seconds; the shared flag limits this to once per level.
                if (!game.newLevelEnemySeen && newenemy && game.levelnumber == 3)
                {
                    ((Player)enemy).TempFocus = Body.Position;
                    ((Player)enemy).TempFocusTime = engine.TotalSeconds + 2;
                    game.newLevelEnemySeen = true;
                }
                if (NextTalk < engine.TotalSeconds)
                {
                    TribalTalk();
                    NextTalk = engine.TotalSeconds + 3.0;
                }

                if (UsedStaypoint != null)
                {
                    UsedRelativeStaypoint = CurrentRelativeStaypoint = Vector2.Transform(Body.Position - UsedStaypoint.Body.Position, Matrix.CreateRotationZ(-Body.Rotation));
                    // The current staypoint is dropped when the enemy is nearer than it is, so the
                    // scan below must find another or the guard approaches directly.
                    if (enemydistance.Length() < (Vector2.Distance(Body.Position, UsedStaypoint.Body.Position)))
                    {
                        UsedStaypoint = null;
                    }
                }

                foreach (Staypoint currentStaypoint in game.Staypoints)
                {
                    if (currentStaypoint != UsedStaypoint)
                    {
                        waydistance = Vector2.Distance(Body.Position, currentStaypoint.Body.Position);
                        // A candidate must be within 800 units and at least as far from the enemy
                        // as from the guard. It must also lie within 200 units along the body's
                        // local Y. Among those candidates, the one nearest the enemy wins.
                        if (!(waydistance > 800f))
                        {
                            if (!(Vector2.Distance(currentStaypoint.Body.Position, enemy.Body.Position) < waydistance))
                            {
                                CurrentRelativeStaypoint = Vector2.Transform(Body.Position - currentStaypoint.Body.Position, Matrix.CreateRotationZ(-Body.Rotation));
                                if (!(Math.Abs(CurrentRelativeStaypoint.Y) > 200f))
                                {
                                    if (UsedStaypoint == null || Vector2.Distance(currentStaypoint.Body.Position, enemy.Body.Position) < Vector2.Distance(UsedStaypoint.Body.Position, enemy.Body.Position))
                                    {
                                        UsedStaypoint = currentStaypoint;
                                    }
                                }
                            }
                        }
                    }
                }
                if (UsedStaypoint != null)
                {
                    // A negative relative X means the target lies along the body's positive X
                    // axis, so the force points along (cos r, sin r). For example, at rotation 0
                    // with the guard at x = 0 and the staypoint at x = 100, X is -100 and the push
                    // is toward +X. Within ±5 no force is applied, and pushing stops at 300
                    // relative speed.
                    if (UsedRelativeStaypoint.X < -5)
                    {
                        if (RelativeLinearVelocity.X < 300f)
                        {
                            Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * MovementSpeed, (float)Math.Sin(Body.Rotation) * MovementSpeed));
                        }
                    }
                    else if (UsedRelativeStaypoint.X > 5)
                    {
                        if (RelativeLinearVelocity.X > -300f)
                        {
                            Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * -MovementSpeed, (float)Math.Sin(Body.Rotation) * -MovementSpeed));
                        }
                    }
                }
                else if (enemydistance.Length() > 300)
                {
                    if (RelativeFocus.X < -5)
                    {
                        if (RelativeLinearVelocity.X < 300f)
                        {
                            Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * MovementSpeed, (float)Math.Sin(Body.Rotation) * MovementSpeed));
                        }
                    }
                    else if (RelativeFocus.X > 5)
                    {
                        if (RelativeLinearVelocity.X > -300f)
                        {
                            Body.ApplyForce(new Vector2((float)Math.Cos(Body.Rotation) * -MovementSpeed, (float)Math.Sin(Body.Rotation) * -MovementSpeed));
                        }
                    }
                }
                
                // Beyond 100 units the guard needs a clear raycast to fire; closer than that it
                // fires without checking.
                if (enemydistance.Length() > 100)
                {
                    RayCast();
                    if (!SeesEnemy)
                    {
                        return;
                    }
                }
                if (!Body.IsStatic)
                {
                    // Horizontal separation over 700 selects primary fire; otherwise secondary
                    // fire is used.
                    if (Math.Abs(enemydistance.X) > 700)
                    {
                        firingPrimary = true;
                    }
                    else
                    {
                        firingSecondary = true;
                    }
                }
            }
            else
            {
                // With no enemy, the guard looks toward where it was last hit.
                focus = LastPainLocation;
            }
        }
    }
}
