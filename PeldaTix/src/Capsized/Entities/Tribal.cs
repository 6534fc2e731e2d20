/*
 * A basic tribal enemy. It joins the engine's enemy list and the game's tribal count. Type "2"
 * carries a dart gun and a higher focus offset; other types carry a musket. When it sees a player,
 * it holds position at a nearby staypoint if one fits, or otherwise walks toward a player more
 * than 300 units away. It fires only with line of sight. With no target it picks a new wander
 * focus every few seconds, and being hurt widens its sight range for good.
 */
using System;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using PeldaTix.Capsized.Weapons;


namespace PeldaTix.Capsized.Entities
{
	public class Tribal : Character
	{
        /// <summary>
        /// The staypoint currently held against the enemy. It is dropped once the enemy is closer
        /// than the staypoint.
        /// </summary>
        Staypoint UsedStaypoint;
        float waydistance;
        Vector2 CurrentRelativeStaypoint, UsedRelativeStaypoint;
        Texture2D HeadPain, HeadOriginal;
        Vector2 nextGoal;
        /// <summary>
        /// Counts wander goals picked. It never resets, so after the fourth goal every new goal
        /// starts from the current body position.
        /// </summary>
        int newgoal;
        /// <summary>
        /// True while the focus comes from wandering. Seeing an enemy clears it, so Think falls
        /// back to facing the last pain location.
        /// </summary>
        bool AmbientAI;

        public Tribal(Engine engine, Vector2 Position, string type, float rotation)
		{
            Classname = "Tribal";

            runFrames = 8;

            StartPosition = Position;
            startRotation = rotation;
            this.type = type;

            Initialize(engine, Position);

			// Add this to the gamecode testlevel entity list...
			engine.Enemies.Add(this);
            game.Tribals.Add(this);
            game.tribalsNeeded++;

            width = 114f;
            height = 190f;
            mass = 60f;
            health = 50f;
            enemysight = 1000f;
            shotoffset = 5f;
            projoffset = 25f;

            MovementSpeed = 100000f;
            TorsoRotationConstant = 2f;
            HeadRotationConstant = 1.25f;
            WeaponRotationConstant = 1.25f;
            LegShiftConstant = 10f;

            headInfrontOfTorso = true;

            Hookable = true;

            Weapons = new Weapon[10];
            // Wander goals start at the spawn point.
            nextGoal = StartPosition;
            if (type == "2")
            {
                focusOffset =  new Vector2(0f, -75f);

                Weapons[0] = new W_Tribal_Dartgun(
                    engine.Content.Load<Texture2D>("Characters\\tribal\\musket"),
                    engine.Content.Load<Texture2D>("Projectiles\\dart")
                    );

                HeadPain = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\head_2_pain");
            }
            else
            {
                focusOffset = new Vector2(0f, -50f);

                Weapons[0] = new W_Tribal(
                    engine.Content.Load<Texture2D>("Characters\\tribal\\musket"),
                    engine.Content.Load<Texture2D>("Projectiles\\musket")
                    );

                HeadPain = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\head_pain");
            }

            HeadOriginal = Head;

            CurrentWeaponIndex = 0;
            CurrentWeapon = Weapons[CurrentWeaponIndex];

            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib1");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib2");
            engine.Content.Load<Texture2D>("Gibs\\" + Classname + "_gib3");

		}

		public override void Die()
		{
            if (dead)
                return;

            engine.EntitiesToRemove.Add(this);
            game.Tribals.Remove(this);
            game.tribalsGot++;
            engine.PlayCue("gib", engine.listener, this.emitter);

            TribalDie();

            game.SurvivalItem(Body.Position);
            game.currentKills++;

            dead = true;

            game.BunchOGibs(this);
		}

        public override void Pain(Vector2 Location, float amount)
        {
            // Any hit raises the sight range from 1000 to 1500, and it stays there.
            enemysight = 1500f;
            health -= amount;
            game.GreenBlood.Trigger(Location);

            LastPainLocation = Location;
            LastPainLocationBody = LastPainLocation - Body.Position;

            // A hit that leaves health below zero skips the pain animation, sound and survival
            // score.
            if (health < 0)
                return;

            if (PainAnimTime < engine.TotalSeconds)
                PainAnimTime = engine.TotalSeconds + 0.5;

            if (NextPainNoise < engine.TotalSeconds)
            {
                TribalPain();
                NextPainNoise = engine.TotalSeconds + 3.0;
            }

            if (engine.gametype == GameType.SURVIVAL)
                if (LastAttacker == game.Player1Ent)
                    game.Player1Ent.Score += (int)amount;
        }

        public override void Crushed(float amount, float mass, Vector2 Velocity)
        {
            // It dies instantly when the crush is heavy or hard (amount over 10 or mass over 120)
            // and the crusher moves down faster than 10. Example: mass 150 at Y speed 20 kills. A
            // light crush deals 25 instead, so a 50-health tribal survives only one.
            if (amount > 10.0f || mass > 120.0f)
                if (Velocity.Y > 10.0f)
                {
                    Die();
                    return;
                }

            // The light-crush damage is placed half a height above the center along world Y.
            Pain(Body.Position - new Vector2(0, height / 2.0f), 25f);

        }

        public override void Landing(float Amount)
        {
        }

        // called once per logic cycle
        public override void Think()
	    {
            base.Think();

            findenemy(game.Player1Ent);
            findenemy(game.Player2Ent);
            
            if (enemy != null)
                enemydistance = enemy.Body.Position - Body.Position;

            // Shows the pain head below half of its 50 starting health.
            if (health < 25.0f)
                Head = HeadPain;
            else
                Head = HeadOriginal;

            // if he can see the player...
            if (enemy != null)
            {
                AmbientAI = false;
                nextGoal = enemy.Body.Position;

                // Once per level, on level 2 only, the first sighting pulls the player's view to
                // this tribal for 2 seconds.
                if (!game.newLevelEnemySeen && newenemy && game.levelnumber == 2)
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
                    // UsedRelativeStaypoint is only refreshed here, so a staypoint newly picked by
                    // the scan below steers movement from the next tick on.
                    UsedRelativeStaypoint = CurrentRelativeStaypoint = Vector2.Transform(Body.Position - UsedStaypoint.Body.Position, Matrix.CreateRotationZ(-Body.Rotation));

                    if (enemydistance.Length() < Vector2.Distance(Body.Position, UsedStaypoint.Body.Position))
                        UsedStaypoint = null;
                }

                // Candidates must be within 800 units and no nearer the enemy than to the tribal.
                // They must also be within 200 units vertically in the tribal's rotated frame. Of
                // these, the one nearest the enemy wins.
                foreach (Staypoint staypoint in game.Staypoints)
                    if (staypoint != UsedStaypoint)
                    {
                        waydistance = Vector2.Distance(Body.Position, staypoint.Body.Position);

                        if (waydistance > 800.0f) continue;

                        if (Vector2.Distance(staypoint.Body.Position, enemy.Body.Position) < waydistance) continue;

                        CurrentRelativeStaypoint = Vector2.Transform(Body.Position - staypoint.Body.Position, Matrix.CreateRotationZ(-Body.Rotation));

                        if (Math.Abs(CurrentRelativeStaypoint.Y) > 200) continue;

                        if (UsedStaypoint == null || Vector2.Distance(staypoint.Body.Position, enemy.Body.Position) < Vector2.Distance(UsedStaypoint.Body.Position, enemy.Body.Position))
                            UsedStaypoint = staypoint;
                    }

                if (UsedStaypoint != null)
                {
                    // A negative relative X means the staypoint lies on the body's +X side, so
                    // force is applied that way. The 5-unit dead zone keeps it from jittering once
                    // it arrives.
                    if (UsedRelativeStaypoint.X < -5.0f && RelativeLinearVelocity.X < 300.0f)
                        Body.ApplyForce(new Vector2(
                            (float)Math.Cos(Body.Rotation) * MovementSpeed,
                            (float)Math.Sin(Body.Rotation) * MovementSpeed));
                    else
                        if (UsedRelativeStaypoint.X > 5.0f && RelativeLinearVelocity.X > -300.0f)
                            Body.ApplyForce(new Vector2(
                                (float)Math.Cos(Body.Rotation) * -MovementSpeed,
                                (float)Math.Sin(Body.Rotation) * -MovementSpeed));
                }
                else
                    if (enemydistance.Length() > 300.0f)
                    {
                        if (RelativeFocus.X < -5.0f && RelativeLinearVelocity.X < 300.0f)
                            Body.ApplyForce(new Vector2(
                                (float)Math.Cos(Body.Rotation) * MovementSpeed,
                                (float)Math.Sin(Body.Rotation) * MovementSpeed));
                        else
                            if (RelativeFocus.X > 5.0f && RelativeLinearVelocity.X > -300.0f)
                                Body.ApplyForce(new Vector2(
                                    (float)Math.Cos(Body.Rotation) * -MovementSpeed,
                                    (float)Math.Sin(Body.Rotation) * -MovementSpeed));                    
                    }

                // Beyond 100 units, firing needs a raycast sighting. Closer than that, it fires
                // without a check.
                if (enemydistance.Length() > 100.0f)
                {
                    RayCast();

                    if (SeesEnemy == false)
                        return;
                }

                if (Body.IsStatic == false)
                    firingPrimary = true;
            }
            else // no enemy seen
            {
                // Static tribals do not wander.
                if (Body.IsStatic == true)
                    return;

                if (nextMovement < engine.TotalSeconds)
                {
                    // Each goal is shifted by a random -150 to 50 on Y and ±150 on X, and held for
                    // 4 to 7 seconds. The wander only sets the focus; no force is applied here.
                    if (newgoal > 3) nextGoal = Body.Position + new Vector2(100f, 0f);

                    nextGoal.Y += Engine.RandomBetween(-150.0f, 50.0f);
                    nextGoal.X += Engine.RandomBetween(-150.0f, 150.0f);

                    nextMovement = engine.TotalSeconds + Engine.RandomBetween(4, 7);

                    focus = nextGoal;
                    AmbientAI = true;
                    newgoal++;
                }
                else
                    if (nextMovement > engine.TotalSeconds + 2.0)
                    {
                        if (newgoal % 2 == 0)
                            nextGoal.Y += 1f;
                        else
                            nextGoal.Y -= 1f;

                        focus = nextGoal;
                    }

                if (!AmbientAI)
                    focus = LastPainLocation;
            }
        }

	}
}
