/*
 * Runs one physics-driven game character. Initialize loads its sprites and weapon slots, Think
 * turns the aim point (focus) into body-part angles, muzzle points and firing, and Draw layers the
 * sprites using the values Think left behind. Callers set firingPrimary, firingSecondary,
 * firingHook and firingAirBurst before Think; Think reads them and clears them at its end, so each
 * flag lasts for a single Think. Shots go through FireWeapon, which takes projectiles from the
 * game's free lists and places them at the projPosition and smokePosition worked out earlier in
 * the same Think; NoAmmo switches weapons when ammo runs short. findenemy picks the target and
 * moves focus, with RayCastFindEnemy checking line of sight, and both ray casts share the
 * NextRayCastTime throttle.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using PeldaTix;
using PeldaTix.Debug.Drawing;
using PeldaTix.Properties;
using PeldaTix.XNA;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;

namespace PeldaTix.Capsized.Entities
{
    /// <summary>
    /// Think, Draw and FireWeapon read runFrames, the four *Constant divisors, projoffset and
    /// shotoffset, but nothing in this class assigns them. They need values before use, and
    /// runFrames in particular before Initialize, which reads it.
    /// </summary>
    public abstract class Character : Entity
    {
        /// <summary>
        /// Holds the engine's Gamecode cast to CapsizedGame in Initialize. Think and FireWeapon use
        /// it for particle effects, the projectile pools and the player entities.
        /// </summary>
        public CapsizedGame game;
        public Hud Hud;
        public AnimatedTexture RunAnim;
        public Texture2D LegsIdle;
        public Texture2D LegsIdle_wall;
        public Texture2D Arm2;
        public Texture2D Inair;
        public Texture2D Head;
        public Texture2D Torso_Shoulders;
        public Texture2D Shield_back;
        public Texture2D Shield_front;
        public Texture2D Shield_deploy;
        public Texture2D Totem;
        /// <summary>
        /// Think sets this to true when the focus lies on the body's positive local X side
        /// (RelativeFocus.X &lt; 0, because RelativeFocus is body minus focus).
        /// </summary>
        public bool facingright;
        public bool shield;
        /// <summary>
        /// A timestamp in engine.TotalSeconds. Draw shows the deploy sprite while this is more than
        /// 1.9 s ahead of the clock and the front shield sprite after that.
        /// </summary>
        public double shieldtime;
        /// <summary>
        /// Draw shows Shield_back on the torso while this is above zero and shield is false.
        /// </summary>
        public float shieldhealth;
        public int runFrames;
        /// <summary>
        /// The angle of the vector from focus to body, not from body to focus. Emitters therefore
        /// add π to it, projectiles are pushed along its negative direction, and recoil goes along
        /// its positive direction.
        /// </summary>
        public float WeaponRotation;
        public double TorsoRotation;
        public double HeadRotation;
        public double WeaponSpriteRotation;
        public SpriteEffects WeaponEffects;
        public Vector2 WeaponOffset;
        public Vector2 JetPackOffset;
        public Vector2 projPosition;
        public Vector2 smokePosition;
        public Vector2 smokePositionBack;
        public Vector2 hookPosition;
        public Vector2 hookPosition_fixed;
        public Vector2 gamepadcrosshair;
        public Vector2 LegsOffset;
        public Vector2 ArmsOffset;
        public Vector2 TorsoOffset;
        /// <summary>
        /// Think places WeaponOffset shotoffset units down the body's local Y axis. It sits at ±5
        /// on X depending on facing.
        /// </summary>
        public float shotoffset;
        /// <summary>
        /// The distance from the weapon offset, toward the focus, at which projPosition and
        /// smokePosition are placed.
        /// </summary>
        public float projoffset;
        public bool headInfrontOfTorso;
        public bool legsInfrontOfTorso;
        public bool shoulders;
        /// <summary>
        /// A short sway angle added to the torso, head, arm and leg placement. Pain and shooting
        /// set it, and it scales with the time they have left.
        /// </summary>
        public float rotationoffset;
        public int currentburstfire;
        /// <summary>
        /// Four divisors. They scale how far the torso, head and weapon sprite turn, and how far
        /// the legs shift, for a given aim angle. A zero divisor makes these rotations infinite or
        /// NaN.
        /// </summary>
        public float TorsoRotationConstant;
        public float HeadRotationConstant;
        public float WeaponRotationConstant;
        public float LegShiftConstant;
        /// <summary>
        /// Ten slots. NoAmmo only searches indices 7 down to 0 when it picks a replacement.
        /// </summary>
        public Weapon[] Weapons;
        public Weapon CurrentWeapon;
        public Weapon HookWeapon;
        public Weapon AirBurstWeapon;
        public FireType FireTypeFired;
        public int CurrentWeaponIndex;
        public Projectile LastProjectile;
        public Projectile LastHook;
        /// <summary>
        /// The Next* fields are engine.TotalSeconds timestamps. Each action is allowed once the
        /// clock has passed its timestamp.
        /// </summary>
        public double NextFire;
        public double NextHook;
        public double NextAirBurst;
        public double NextNotify;
        public double NextBurstFire;
        public double NextFireSound;
        public double NextJump;
        public double NextJetPackSound;
        public double NextJetPackRecharge;
        public double NextFootStep;
        public double NextGroundCheck;
        public int CurrentFootStep;
        public int CurrentJump;
        public int CurrentLanding;
        public double WeaponSwitchTime;
        /// <summary>
        /// PainAnimTime and ShootAnimTime are end times for the sway in rotationoffset. Think makes
        /// the sway shrink linearly toward zero as the clock nears them.
        /// </summary>
        public double PainAnimTime;
        public double ShootAnimTime;
        public bool JetpackActive;
        public bool JetpackRecharge;
        public bool JetpackUnlimited;
        public Cue jetpackcue;
        public Cue weaponcue;
        public Cue hookcue;
        public Cue jetscue;
        public Spring Hook;
        public LinearSpring Hook_main;
        public FixedLinearSpring Hook_fixed;
        public LineBrush Hookline;
        public LineBrush Hookline2;
        public int HookDrawCount;
        public List<Brush> NoCollisionBrushes;
        public int shotsfired;
        /// <summary>
        /// One-shot requests, cleared at the end of every Think.
        /// </summary>
        public bool firingPrimary;
        public bool firingSecondary;
        public bool firingHook;
        public bool firingAirBurst;
        public float ScrollWheelChange;
        public float jetpackfuel;
        /// <summary>
        /// Charge levels from 0 up to at least 1, built up one Think at a time while charged fire
        /// is held. They reset to 0 in any Think with neither primary nor secondary fire.
        /// </summary>
        public float CurrentCharge1;
        public float CurrentCharge2;
        public Light FlashLight;
        public bool BotThink;
        public bool NPCThink;
        public Body CurrentGround;

        /// <summary>
        /// Sprite paths follow Characters\&lt;Classname&gt;\&lt;part&gt;. The shield textures are
        /// loaded only for ShieldGuard, and type "2" Tribals load a second head.
        /// </summary>
        public override void Initialize(Engine engine, Vector2 Position)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;

            DefaultTextureName = "Characters\\" + Classname + "\\torso";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            Head = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\head");
            LegsIdle = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\idle");
            Arm2 = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\arm2");
            Inair = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\inAir");

            // Other classes leave Shield_back, Shield_front and Shield_deploy null. Draw only
            // reaches them when shieldhealth > 0 or shield is set.
            if (Classname == "ShieldGuard")
            {
                Shield_back = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\shield_back");
                Shield_front = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\shield_front");
                Shield_deploy = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\shield_deploy");
            }
            if (Classname == "Tribal" && type == "2")
            {
                Head = engine.Content.Load<Texture2D>("Characters\\" + Classname + "\\head_2");
            }

            // The run strip is cut into runFrames frames, so runFrames has to be set before this
            // call.
            RunAnim = new AnimatedTexture(Vector2.Zero, 0, 1, 1);
            RunAnim.Load(engine.Content, "Characters\\" + Classname + "\\run", runFrames, 15);

            PersonalGravity = true;
            isCharacter = true;
            Weapons = new Weapon[10];
            // Adds a three-second start delay to every fire path that checks NextFire. Hook and
            // air burst use their own timers and are not affected.
            NextFire = (engine.TotalSeconds + 3);

        }

        /// <summary>
        /// Does nothing here. Draw calls it first so that a hook line drawn by an override sits
        /// under every body sprite.
        /// </summary>
        public virtual void DrawHook(SpriteBatch SpriteBatch)
        {

        }

        /// <summary>
        /// Later sprites cover earlier ones. The order is hook, totem, torso/head when legs go in
        /// front, legs, back arm, torso/head when legs go behind, weapon, shoulders with head, then
        /// shield. Head and torso are drawn at the torso texture's size and centre, so the head
        /// texture is stretched to that frame. The positions and angles all come from the last
        /// Think.
        /// </summary>
        public override void Draw(SpriteBatch SpriteBatch)
        {
            DrawHook(SpriteBatch);

            if (Totem != null)
            {
                SpriteBatch.Draw(Totem, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)TorsoRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
            }

            // Drawing torso and head before the legs here lets the legs cover them. The
            // !legsInfrontOfTorso block below draws the same pair after the legs instead.
            if (legsInfrontOfTorso)
            {
                // headInfrontOfTorso decides which of the pair is drawn second and so appears on
                // top.
                if (headInfrontOfTorso)
                {
                    SpriteBatch.Draw(MainTexture, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)TorsoRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
                    SpriteBatch.Draw(Head, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)HeadRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
                }
                else
                {
                    SpriteBatch.Draw(Head, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)HeadRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
                    SpriteBatch.Draw(MainTexture, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)TorsoRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
                }
            }
            // Leg sprite choice: standing idle or wall-idle below 100 units/s of world speed, the
            // run animation above that, and the in-air sprite when not on the ground.
            if (onground)
            {
                if (Body.LinearVelocity.Length() < 100)
                {
                    // Wall legs skip LegsOffset and follow the wall side instead of the facing.
                    // They are unflipped on a left wall and flipped on a right wall, and drawn at
                    // LegsIdle's size.
                    if (onwall_left)
                    {

                        SpriteBatch.Draw(LegsIdle_wall, new Rectangle((int)Body.DrawPosition.X, (int)Body.DrawPosition.Y, LegsIdle.Width, LegsIdle.Height), null, Color, Body.DrawRotation, new Vector2((LegsIdle.Width / 2), (LegsIdle.Height / 2)), SpriteEffects.None, 0);
                    }
                    else if (onwall_right)
                    {

                        SpriteBatch.Draw(LegsIdle_wall, new Rectangle((int)Body.DrawPosition.X, (int)Body.DrawPosition.Y, LegsIdle.Width, LegsIdle.Height), null, Color, Body.DrawRotation, new Vector2((LegsIdle.Width / 2), (LegsIdle.Height / 2)), SpriteEffects.FlipHorizontally, 0);
                    }
                    else
                    {

                        SpriteBatch.Draw(LegsIdle, new Rectangle((int)Body.DrawPosition.X + (int)LegsOffset.X, (int)Body.DrawPosition.Y + (int)LegsOffset.Y, LegsIdle.Width, LegsIdle.Height), null, Color, Body.DrawRotation, new Vector2((LegsIdle.Width / 2), (LegsIdle.Height / 2)), effects, 0);
                    }
                }
                else
                {
                    // Unlike the rectangle draws, this overload scales by RunAnim.Scale around the
                    // animation's own origin.
                    SpriteBatch.Draw(RunAnim.Texture, Body.DrawPosition + LegsOffset, RunAnim.sourcerect, Color, Body.DrawRotation, RunAnim.Origin, RunAnim.Scale, effects, 0f);
                }
            }
            else
            {
                SpriteBatch.Draw(Inair, new Rectangle((int)Body.DrawPosition.X + (int)LegsOffset.X, (int)Body.DrawPosition.Y + (int)LegsOffset.Y, Inair.Width, Inair.Height), null, Color, Body.DrawRotation, new Vector2((Inair.Width / 2), (Inair.Height / 2)), effects, 0);
            }

            // The arm and weapon use 1.4 times rotationoffset, so their sway is larger than the
            // torso's.
            SpriteBatch.Draw(Arm2, new Rectangle((int)Body.DrawPosition.X + (int)TorsoOffset.X, (int)Body.DrawPosition.Y + (int)TorsoOffset.Y, Arm2.Width, Arm2.Height), null, Color, (float)WeaponSpriteRotation + rotationoffset * 1.4f, new Vector2((Arm2.Width / 2), (Arm2.Height / 2)), WeaponEffects, 0);


            if (!legsInfrontOfTorso)
            {
                if (headInfrontOfTorso)
                {
                    // The back shield only shows while the shield is stowed and has health left.
                    // While shield is set, the front or deploy sprite is drawn at the end instead.
                    if (shieldhealth > 0 && !shield)
                    {
                        SpriteBatch.Draw(Shield_back, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)TorsoRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
                    }

                    SpriteBatch.Draw(MainTexture, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)TorsoRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
                    SpriteBatch.Draw(Head, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)HeadRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
                }
                else
                {
                    SpriteBatch.Draw(Head, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)HeadRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
                    SpriteBatch.Draw(MainTexture, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)TorsoRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
                }
            }

            // Reads CurrentWeapon.Texture with no null check, so a weapon must be equipped before
            // Draw runs.
            SpriteBatch.Draw(CurrentWeapon.Texture, new Rectangle((int)Body.DrawPosition.X + (int)TorsoOffset.X + (int)ArmsOffset.X, (int)Body.DrawPosition.Y + (int)TorsoOffset.Y + (int)ArmsOffset.Y, CurrentWeapon.Texture.Width, CurrentWeapon.Texture.Height), null, Color, (float)WeaponSpriteRotation + rotationoffset * 1.4f, new Vector2((CurrentWeapon.Texture.Width / 2), (CurrentWeapon.Texture.Height / 2)), WeaponEffects, 0);
            // For characters with shoulders, the head is drawn a second time here so it stays
            // above the shoulder sprite.
            if (shoulders)
            {
                SpriteBatch.Draw(Torso_Shoulders, new Rectangle((int)Body.DrawPosition.X + (int)TorsoOffset.X + (int)ArmsOffset.X, (int)Body.DrawPosition.Y + (int)TorsoOffset.Y + (int)ArmsOffset.Y, Torso_Shoulders.Width, Torso_Shoulders.Height), null, Color, (float)WeaponSpriteRotation + rotationoffset, new Vector2((Torso_Shoulders.Width / 2), (Torso_Shoulders.Height / 2)), WeaponEffects, 0);
                SpriteBatch.Draw(Head, new Rectangle((int)Body.DrawPosition.X + (int)TorsoOffset.X, (int)Body.DrawPosition.Y + (int)TorsoOffset.Y, MainTexture.Width, MainTexture.Height), null, Color, (float)HeadRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
            }

            if (shield)
            {
                // A value of shieldtime more than 1.9 s in the future selects the deploy frame.
                if (shieldtime > engine.TotalSeconds + 1.9f)
                {
                    SpriteBatch.Draw(Shield_deploy, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)TorsoRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
                }
                else
                {
                    SpriteBatch.Draw(Shield_front, new Rectangle(((int)Body.DrawPosition.X + (int)TorsoOffset.X), ((int)Body.DrawPosition.Y + (int)TorsoOffset.Y), MainTexture.Width, MainTexture.Height), null, Color, (float)TorsoRotation + rotationoffset, new Vector2((MainTexture.Width / 2), (MainTexture.Height / 2)), WeaponEffects, 0);
                }
            }
        }

        /// <summary>
        /// Order matters. The aim angles and muzzle points come first so that the firing code later
        /// in the same call uses this frame's positions. facingright and the offsets that depend on
        /// facing are only refreshed halfway through, so the shot angle and run direction above
        /// that point use the previous Think's facing. Body.Rotation is then set from gravity and
        /// used from the next Think on.
        /// </summary>
        public override void Think()
        {

            //Linear & Rotation Velocity's

            RelativeLinearVelocity = Vector2.Transform(Body.LinearVelocity, Matrix.CreateRotationZ(-Body.Rotation));

            //focus

            focusdistance = (Body.Position - focus);

            //relative focus.

            RelativeFocus = Vector2.Transform(focusdistance, Matrix.CreateRotationZ(-Body.Rotation));

            // Before this, velocity and focus are rotated by -Body.Rotation into the body's frame,
            // so the angle here is relative to the body's upright. Atan2 returns a value in (-π,
            // π]. For example, a focus directly on the body's negative X side gives 0.
            WeaponRotation = (float)Math.Atan2(RelativeFocus.Y, RelativeFocus.X);

            // Four cases by quadrant of the local aim. Exact values 0, ±π/2 and π fail the first
            // three strict tests and take the last branch.
            if (WeaponRotation < 0 && WeaponRotation > -MathHelper.PiOver2)
            {


                // On the right half the parts turn by a fraction of the angle from 0. With a
                // WeaponRotation of -0.6 and a TorsoRotationConstant of 3, the torso turns -0.2.
                TorsoRotation = WeaponRotation / TorsoRotationConstant;
                HeadRotation = WeaponRotation / HeadRotationConstant;
                WeaponSpriteRotation = WeaponRotation / WeaponRotationConstant;

                // The legs slide sideways by the aim angle plus 1.6 times the sway, scaled by
                // LegShiftConstant. The arms drop 5 units per radian.
                LegsOffset = new Vector2((WeaponRotation + rotationoffset * 1.6f) * -LegShiftConstant, 0);
                ArmsOffset = new Vector2(0, WeaponRotation * 5);
            }
            else if (WeaponRotation < MathHelper.PiOver2 && WeaponRotation > 0)
            {

                TorsoRotation = WeaponRotation / TorsoRotationConstant;
                HeadRotation = WeaponRotation / HeadRotationConstant;
                WeaponSpriteRotation = WeaponRotation / WeaponRotationConstant;

                LegsOffset = new Vector2((WeaponRotation + rotationoffset * 1.6f) * -LegShiftConstant, 0);
                ArmsOffset = new Vector2(0, WeaponRotation * -5);
            }
            else if (WeaponRotation < MathHelper.Pi && WeaponRotation > MathHelper.PiOver2)
            {

                // On the left half the deviation is measured from π. With 2.8 and a divisor of 2,
                // the result is π - (π - 2.8)/2 ≈ 2.97, so the torso leans less than the weapon.
                TorsoRotation = MathHelper.Pi - (MathHelper.Pi - WeaponRotation) / TorsoRotationConstant;
                HeadRotation = MathHelper.Pi - (MathHelper.Pi - WeaponRotation) / HeadRotationConstant;
                WeaponSpriteRotation = MathHelper.Pi - (MathHelper.Pi - WeaponRotation) / WeaponRotationConstant;

                LegsOffset = new Vector2((MathHelper.Pi - (WeaponRotation + rotationoffset * 1.6f)) * LegShiftConstant, 0);
                ArmsOffset = new Vector2(0, (MathHelper.Pi - WeaponRotation) * -5);
            }
            else
            {
                // This mirrors the previous case for angles in (-π, -π/2]. With -2.8 and a divisor
                // of 2, the result is -π + 0.34/2 ≈ -2.97.
                TorsoRotation = (-MathHelper.Pi + (MathHelper.Pi + WeaponRotation) / TorsoRotationConstant);
                HeadRotation = (-MathHelper.Pi + (MathHelper.Pi + WeaponRotation) / HeadRotationConstant);
                WeaponSpriteRotation = (-MathHelper.Pi + (MathHelper.Pi + WeaponRotation) / WeaponRotationConstant);

                LegsOffset = new Vector2((MathHelper.Pi + (WeaponRotation + rotationoffset * 1.6f)) * -LegShiftConstant, 0);
                ArmsOffset = new Vector2(0, (MathHelper.Pi + WeaponRotation) * -5);


            }

            // Adding the body rotation turns the local angles back into world angles for drawing
            // and firing.
            WeaponRotation += Body.Rotation;
            HeadRotation += Body.Rotation;
            TorsoRotation += Body.Rotation;
            WeaponSpriteRotation += Body.Rotation;

            // The smoke point is turned by the weapon's ShotOffset angle, with its sign flipped
            // when facing right to match the mirrored sprite.
            float shotangle;
            if (CurrentWeapon != null) //Compenstation for weapon offset
            {
                shotangle = CurrentWeapon.Primary.ShotOffset;
                if (facingright)
                {
                    shotangle = shotangle * -1;
                }
            }
            else
            {
                shotangle = 0;
            }
            // Subtracting along WeaponRotation moves toward the focus. The muzzle therefore sits
            // projoffset units in front of the weapon offset. With WeaponRotation 0 and projoffset
            // 40, it is at Body.Position + WeaponOffset - (40, 0).
            projPosition = Body.Position + WeaponOffset - projoffset * new Vector2((float)Math.Cos(WeaponRotation), (float)Math.Sin(WeaponRotation));

            smokePosition = Body.Position + WeaponOffset - projoffset * new Vector2((float)Math.Cos(WeaponRotation + shotangle), (float)Math.Sin(WeaponRotation + shotangle));

            // This is the muzzle point reflected through the body centre, which puts it behind the
            // character. The mortar back-blast uses it.
            smokePositionBack = Body.Position - (WeaponOffset - projoffset * new Vector2((float)Math.Cos(WeaponRotation), (float)Math.Sin(WeaponRotation)));

            // Two points on the aim line, 20 and 180 units toward the focus from the weapon
            // offset.
            hookPosition = Body.Position + WeaponOffset - 20 * new Vector2((float)Math.Cos(WeaponRotation), (float)Math.Sin(WeaponRotation));

            hookPosition_fixed = Body.Position + WeaponOffset - 180 * new Vector2((float)Math.Cos(WeaponRotation), (float)Math.Sin(WeaponRotation));

            //Animations

            if ((Math.Abs(RelativeLinearVelocity.X) < 100) || !onground)
            {
                // Below 100 units/s of body-frame sideways speed, or while airborne, the run cycle
                // is parked on its first frame.
                RunAnim.Frame = 0;
            }
            else
            {
                if (RunAnim.IsPaused)
                {
                    RunAnim.Play();
                }
                // Running opposite to the facing plays the run cycle backwards. This compares with
                // facingright from the previous Think.
                if (RelativeLinearVelocity.X < -100 && facingright)
                {
                    RunAnim.Backwards = true;
                }
                else if (RelativeLinearVelocity.X > 100 && !facingright)
                {
                    RunAnim.Backwards = true;
                }
                else
                {
                    RunAnim.Backwards = false;
                }
            }
            // Advances the animation by real frame time, so the run speed does not depend on frame
            // rate.
            RunAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);
            if (ContactList != null)
            {
                // Fast vertical motion, or hanging from the hook with no contacts, stops the run
                // animation.
                if (Math.Abs(RelativeLinearVelocity.Y) > 250 || (Hook != null && ContactList.Count == 0))
                {
                    RunAnim.Stop();
                }
            }

            if (onground)
            {
                // Torso bob. During the first half of each game-time second on the ground, the
                // offset grows by 0.5 per Think when moving faster than 100 and by 0.15 otherwise.
                // The decay below pulls it back.
                if (engine.gameTime.TotalGameTime.Milliseconds < 500)
                {
                    if (Math.Abs(Body.LinearVelocity.X) > 100)
                    {
                        TorsoOffset += new Vector2(0, 0.5f); ;
                    }
                    else
                    {
                        TorsoOffset += new Vector2(0, 0.15f);
                    }
                }
            }
            // Removes 1/20 of the offset per Think while its length exceeds 1, so the bob eases
            // back toward the body instead of snapping.
            if (TorsoOffset.Length() > 1)
            {
                TorsoOffset -= TorsoOffset / 20;
            }


            // Legs and upper body flip in opposite ways, so both sprite sets must be authored
            // facing opposite directions. WeaponOffset and JetPackOffset also swap sides.
            if (RelativeFocus.X < 0) //Compensation for for upper body rotaion
            {
                facingright = true;
                effects = SpriteEffects.None;
                WeaponEffects = SpriteEffects.FlipHorizontally;
                WeaponOffset = new Vector2(5, shotoffset);
                JetPackOffset = new Vector2(-22, 0);
            }
            else
            {
                facingright = false;
                effects = SpriteEffects.FlipHorizontally;
                WeaponEffects = SpriteEffects.None;
                WeaponOffset = new Vector2(-5, shotoffset);
                JetPackOffset = new Vector2(22, 0);
            }

            // All five offsets are turned by the body rotation. WeaponOffset, JetPackOffset,
            // ArmsOffset and LegsOffset were rebuilt earlier in this call, but TorsoOffset carries
            // over from earlier calls.
            WeaponOffset = Vector2.Transform(WeaponOffset, Matrix.CreateRotationZ(Body.Rotation));
            JetPackOffset = Vector2.Transform(JetPackOffset, Matrix.CreateRotationZ(Body.Rotation));
            ArmsOffset = Vector2.Transform(ArmsOffset, Matrix.CreateRotationZ(Body.Rotation));
            LegsOffset = Vector2.Transform(LegsOffset, Matrix.CreateRotationZ(Body.Rotation));
            TorsoOffset = Vector2.Transform(TorsoOffset, Matrix.CreateRotationZ(Body.Rotation));

            // A NaN offset would make every torso-based sprite vanish, so it is reset to zero.
            if (float.IsNaN(TorsoOffset.X))
            {
                TorsoOffset = Vector2.Zero;
            }

            // Falling faster than 300 units/s along the body's down axis resets this character's
            // own gravity to the world gravity.
            if (RelativeLinearVelocity.Y > 300)
            {
                Body.gravity = game.WorldGravity;
            }

            // Points the feet along gravity. Gravity (0, +g) gives π/2 + 3π/2 = 2π, which is
            // upright. Gravity (-g, 0) gives π + 3π/2, equivalent to π/2, a quarter turn that puts
            // the feet to the left.
            Body.Rotation = (float)(Math.Atan2(Body.gravity.Y, Body.gravity.X) + MathHelper.Pi + MathHelper.PiOver2);


            if (PainAnimTime > engine.TotalSeconds)
            {
                // Pain sway is 0.7 rad per second of pain time left, so 0.5 s left gives 0.35 rad.
                // It leans away from the side the hit came from. Shooting sway runs only when no
                // pain sway is active, and otherwise rotationoffset keeps its last value.
                rotationoffset = (float)(PainAnimTime - engine.TotalSeconds) * 0.7f;
                if (LastPainLocation.X > Body.Position.X)
                {
                    rotationoffset = rotationoffset * -1;
                }
            }
            else if (ShootAnimTime > engine.TotalSeconds)
            {
                rotationoffset = (float)(ShootAnimTime - engine.TotalSeconds) * 0.7f;
                if (facingright)
                {
                    rotationoffset = rotationoffset * -1;
                }
            }

            //Controls

            if (JetpackUnlimited)
            {
                // Unlimited mode refills fuel to 100 on every Think.
                jetpackfuel = 100;
            }

            // Recharge runs per Think, and only while recharging is enabled, the delay has passed,
            // the jetpack is off and fuel is under 100.
            if ((JetpackRecharge) && NextJetPackRecharge < engine.TotalSeconds && !JetpackActive && jetpackfuel < 100)
            {
                if (engine.gametype == GameType.DEATHMATCH)
                {
                    // Deathmatch refills more slowly, at 0.2 per Think against 0.5.
                    jetpackfuel += 0.2f;
                }
                else
                {
                    jetpackfuel += .5f;
                }
            }

            //Shoulders guard targets ent
            if (Classname == "HeavyGuard")
            {
                // HeavyGuard aims from a point 140 units above its body. Its shots leave at right
                // angles to the torso, on the side given by facing, and not from the weapon
                // muzzle.
                WeaponRotation = (float)Math.Atan2(Body.Position.Y - 140 - focus.Y, Body.Position.X - focus.X);

                if (facingright)
                {
                    projPosition = Body.Position - projoffset * new Vector2((float)Math.Cos(TorsoRotation - MathHelper.PiOver2), (float)Math.Sin(TorsoRotation - MathHelper.PiOver2));
                    smokePosition = Body.Position - projoffset * new Vector2((float)Math.Cos(TorsoRotation - MathHelper.PiOver2), (float)Math.Sin(TorsoRotation - MathHelper.PiOver2));
                }
                else
                {
                    projPosition = Body.Position - projoffset * new Vector2((float)Math.Cos(TorsoRotation + MathHelper.PiOver2), (float)Math.Sin(TorsoRotation + MathHelper.PiOver2));
                    smokePosition = Body.Position - projoffset * new Vector2((float)Math.Cos(TorsoRotation + MathHelper.PiOver2), (float)Math.Sin(TorsoRotation + MathHelper.PiOver2));
                }

                // While HeavyGuard's cooldown is running, the primary request is dropped. If
                // secondary is also off, the charge then resets in the else branch below.
                if (firingPrimary == true && NextFire > engine.TotalSeconds)
                {
                    firingPrimary = false;
                }

            }

            if (firingPrimary || firingSecondary)
            {
                if (firingPrimary)
                {
                    // Primary wins when both are requested. FireTypeFired stays as whichever is
                    // chosen for the rest of this Think.
                    FireTypeFired = CurrentWeapon.Primary;
                }
                else
                {
                    FireTypeFired = CurrentWeapon.Secondary;
                }

                // Looping fire sound. A stopped cue is replaced with a fresh cue for the selected
                // fire type, and a playing one only has its 3D position refreshed.
                if (FireTypeFired.WeaponCue != null && FireTypeFired.WeaponCue != "")
                {
                    if (weaponcue.IsStopped)
                    {
                        if (firingPrimary)
                        {
                            weaponcue = engine.Sound.GetCue(CurrentWeapon.Primary.WeaponCue);
                        }
                        else
                        {
                            weaponcue = engine.Sound.GetCue(CurrentWeapon.Secondary.WeaponCue);
                        }
                        weaponcue.Apply3D(engine.listener, emitter);
                        weaponcue.Play();
                    }
                    else
                    {
                        weaponcue.Apply3D(engine.listener, emitter);
                    }

                }

                // Set once primary fire gets past its cooldown check. It keeps the secondary logic
                // from also running in the same Think.
                bool primaryHandled = false;

                if (firingPrimary) //weapon must have a special hack for the heavyguard (It's a constantly firing ion cannon,)
                {
                    // Semi-auto primaries on non-bots skip the cooldown test here. FireWeapon
                    // still sets NextFire after a shot.
                    if (NextFire < engine.TotalSeconds || (CurrentWeapon.Primary.semiauto && !BotThink))
                    {
                        primaryHandled = true;
                        // HeavyGuard charge gains 0.01 per Think, showing the charge effect each
                        // time. It fires once the charge reaches 1, so the shot comes after about
                        // 100 Thinks of held fire, and the charge then resets.
                        if (FireTypeFired.Charged && Classname == "HeavyGuard")
                        {
                            if (CurrentCharge1 < 1)
                            {
                                game.HeavyGuardCharge.Trigger(projPosition);
                                CurrentCharge1 += 0.01f;
                            }
                            else
                            {
                                FireWeapon();
                                NextFire = engine.TotalSeconds + FireTypeFired.NextFire;
                                CurrentCharge1 = 0;
                            }
                        }
                        else if (FireTypeFired.Charged)
                        {
                            // While a one-at-a-time projectile from this weapon is still alive, no
                            // charge builds.
                            if (FireTypeFired.onlyone == true && LastProjectile != null && CurrentWeapon.Equals(LastProjectile.WeaponType) && !LastProjectile.dead)
                            {
                            }
                            else
                            {
                                // Regular charge gains 0.024 per Think and reaches 1 after 42
                                // Thinks. The charging effect starts after 9 Thinks (0.216).
                                // Nothing here fires the charged shot; at full charge only the
                                // charged effect plays.
                                if (CurrentCharge1 < 1)
                                {
                                    CurrentCharge1 += 0.024f;
                                    if (CurrentCharge1 > 0.2)
                                    {
                                        if (FireTypeFired.isBFG)
                                        {
                                            game.BlackHole_charging.Trigger(projPosition);
                                        }
                                        else
                                        {
                                            game.BlasterChargedUp.Trigger(projPosition);
                                        }
                                    }
                                }
                                else
                                {
                                    if (FireTypeFired.isBFG)
                                    {
                                        game.BlackHole_charged.Trigger(projPosition);
                                    }
                                    else
                                    {
                                        // The full-charge blaster effect is gated by nextparticle,
                                        // which moves forward 0.01 each time it fires.
                                        if (nextparticle < engine.TotalSeconds)
                                        {
                                            game.BlasterCharged.Trigger(projPosition);
                                            nextparticle += 0.01f;
                                        }
                                    }
                                }
                            }
                        }
                        else if (FireTypeFired.burstfire > 0)
                        {
                            // Burst timing. When the burst window has passed, this Think only
                            // opens a new window NextBurst seconds long. In each later Think that
                            // passes the NextFire check, one shot fires until burstfire shots are
                            // done; with burstfire 3 that is three shots per window.
                            if (NextBurstFire < engine.TotalSeconds)
                            {
                                currentburstfire = 0;
                                NextBurstFire = engine.TotalSeconds + FireTypeFired.NextBurst;
                            }
                            else
                            {
                                if (currentburstfire < FireTypeFired.burstfire)
                                {
                                    currentburstfire++;
                                    FireWeapon();
                                }
                            }
                        }
                        else
                        {
                            FireWeapon();
                        }
                    }
                }

                if (firingSecondary && !primaryHandled)
                {

                    // Shield secondary. It charges mintofire ammo once per NextFire interval and
                    // does nothing but call NoAmmo when ammo is below that.
                    if (FireTypeFired.isShield)
                    {
                        if (CurrentWeapon.Ammo < FireTypeFired.mintofire)
                        {
                            NoAmmo();
                        }
                        else
                        {

                            if (NextFire < engine.TotalSeconds)
                            {
                                NextFire = engine.TotalSeconds + FireTypeFired.NextFire;
                                if (!FireTypeFired.noammo)
                                {
                                    CurrentWeapon.Ammo -= FireTypeFired.mintofire;
                                }
                            }

                            ((ConeEmitter)((EmitterCollection)this.game.FlamerShield)["Emitter93"]).Direction = (WeaponRotation + MathHelper.Pi);

                            // The flame effect and the push below run on every Think that reaches
                            // this point, not only when ammo is charged.
                            this.game.FlamerShield.Trigger(projPosition);
                            // Pushes every projectile within 100 units of the muzzle directly
                            // away, except hooks, projectiles marked noShielding and projectiles
                            // with no weapon type.
                            for (int i = 0; i < game.Projectiles.Count; i++)
                            {
                                Vector2 DistanceBetween = game.Projectiles[i].Body.Position - projPosition;
                                float distancelength = DistanceBetween.Length();
                                if (distancelength < 100 && game.Projectiles[i].WeaponType != null && !game.Projectiles[i].firetype.isHook && !game.Projectiles[i].firetype.noShielding)
                                {

                                    // Force falls off as 1 - distance/1000. Projectiles under mass
                                    // 10 get 50000 as the base and heavier ones 200000, so a light
                                    // round 50 units away receives 47500.
                                    if (game.Projectiles[i].Body.Mass < 10)
                                    {
                                        game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(game.Projectiles[i].Body.Position - projPosition) * (50000 * (1 - distancelength / 1000)));
                                    }
                                    else
                                    {
                                        game.Projectiles[i].Body.ApplyForce(Vector2.Normalize(game.Projectiles[i].Body.Position - projPosition) * (200000 * (1 - distancelength / 1000)));
                                    }
                                }
                            }

                            // Enemies within 300 units are also pushed away. At 200 units that is
                            // 150000 × 0.8 = 120000.
                            for (int i = 0; i < engine.Enemies.Count; i++)
                            {
                                float flamerrange = (engine.Enemies[i].Body.Position - projPosition).Length();
                                if (flamerrange < 300)
                                {
                                    engine.Enemies[i].Body.ApplyForce(Vector2.Normalize(engine.Enemies[i].Body.Position - projPosition) * (150000 * (1 - flamerrange / 1000)));
                                }
                            }
                        }

                    }
                    else if (FireTypeFired.Charged)
                    {
                        // Secondary charge follows the same rules as primary charge but gains 0.02
                        // per Think, reaching 1 after 50. The full-charge effect has no extra gate
                        // here.
                        if (FireTypeFired.onlyone == false || LastProjectile == null || !CurrentWeapon.Equals(LastProjectile.WeaponType) || LastProjectile.dead)
                        {
                            if (CurrentCharge2 < 1)
                            {
                                CurrentCharge2 += 0.02f;
                                if (CurrentCharge2 > 0.2)
                                {
                                    if (FireTypeFired.isBFG)
                                    {
                                        game.BlackHole_charging.Trigger(projPosition);
                                    }
                                    else
                                    {
                                        game.BlasterChargedUp.Trigger(projPosition);
                                    }
                                }
                            }
                            else
                            {
                                if (FireTypeFired.isBFG)
                                {
                                    game.BlackHole_charged.Trigger(projPosition);
                                }
                                else
                                {
                                    game.BlasterCharged.Trigger(projPosition);
                                }
                            }
                        }
                    }
                    else if (FireTypeFired.burstfire > 0 && NextFire < engine.TotalSeconds)
                    {
                        if (NextBurstFire < engine.TotalSeconds)
                        {
                            currentburstfire = 0;
                            NextBurstFire = engine.TotalSeconds + FireTypeFired.NextBurst;
                        }
                        else
                        {
                            if (currentburstfire < FireTypeFired.burstfire)
                            {
                                currentburstfire++;
                                FireWeapon();
                            }
                        }
                    }
                    else if (NextFire < engine.TotalSeconds)
                    {
                        FireWeapon();
                    }
                }
            }
            else
            {
                CurrentCharge1 = 0;
                CurrentCharge2 = 0;
            }

            // The hook fires only while no hook spring exists, on its own NextHook timer. This
            // replaces FireTypeFired for the FireWeapon call.
            if (Hook == null && firingHook && NextHook < engine.TotalSeconds)
            {
                FireTypeFired = HookWeapon.Primary;
                FireWeapon();
            }
            // Air burst fires independently of the other weapons, using AirBurstWeapon.Primary and
            // NextAirBurst.
            if (firingAirBurst && NextAirBurst < engine.TotalSeconds)
            {
                FireTypeFired = AirBurstWeapon.Primary;
                FireWeapon();
            }

            // The looping cue stops at once when a charge is nearly full (above 0.99), when
            // nothing is being fired, or when its name no longer matches the selected fire type's
            // cue, for example after a weapon switch.
            if (weaponcue != null)
            {
                if (weaponcue.IsStopped == false)
                {
                    if (CurrentCharge1 > 0.99)
                    {
                        weaponcue.Stop(AudioStopOptions.Immediate);
                    }
                    else if (CurrentCharge2 > 0.99)
                    {
                        weaponcue.Stop(AudioStopOptions.Immediate);
                    }

                    if (!firingPrimary && !firingSecondary)
                    {
                        weaponcue.Stop(AudioStopOptions.Immediate);
                    }
                    else if (firingPrimary && !(weaponcue.Name == CurrentWeapon.Primary.WeaponCue))
                    {
                        weaponcue.Stop(AudioStopOptions.Immediate);
                    }
                    else if (firingSecondary && !(weaponcue.Name == CurrentWeapon.Secondary.WeaponCue))
                    {
                        weaponcue.Stop(AudioStopOptions.Immediate);
                    }

                }
            }

            // Clearing the requests here means input or AI code has to set them again before each
            // Think to keep firing.
            firingPrimary = false;
            firingSecondary = false;
            firingHook = false;
            firingAirBurst = false;

            // While a recent hit is still bleeding, the hit point relative to the body is clamped
            // to the middle third of the body's width and height. The blood therefore appears on
            // the character. For example, width 60 limits X to ±20.
            if (LastPainLocationBody != Vector2.Zero && NextPainNoise > engine.TotalSeconds)
            {
                if (LastPainLocationBody.X > width / 3)
                {
                    LastPainLocationBody.X = width / 3;
                }
                else if (LastPainLocationBody.X < -width / 3)
                {
                    LastPainLocationBody.X = -width / 3;
                }
                if (LastPainLocationBody.Y > height / 3)
                {
                    LastPainLocationBody.Y = height / 3;
                }
                else if (LastPainLocationBody.Y < -height / 3)
                {
                    LastPainLocationBody.Y = -height / 3;
                }
                // Player bleeds red on every Think here. Others bleed green, gated by
                // nextbloodparticle, which advances by 1/20 on each pass through this branch.
                if (Classname == "Player")
                {
                    game.RedBlood_bleed.Trigger(Body.Position + LastPainLocationBody);
                }
                else
                {
                    if (nextbloodparticle < engine.TotalSeconds)
                    {
                        game.GreenBlood_bleed.Trigger(Body.Position + LastPainLocationBody);
                    }
                    nextbloodparticle += 1f / 20f;
                }
            }

            // Die is called from every Think in which health is at or below zero.
            if (health <= 0)
            {
                Die();
            }

            // Every 0.2 s the ground, wall and vine flags are cleared. They stay true only if
            // something sets them again between resets, and Draw and the animation code read them
            // in the meantime.
            if (NextGroundCheck < engine.TotalSeconds)
            {
                onground = false;
                onwall_left = false;
                onwall_right = false;
                invines = false;
                NextGroundCheck = engine.TotalSeconds + .2f;
            }

        }

        /// <summary>
        /// Runs on every failed shot but does its work at most once per 0.8 s. Without a Hud there
        /// is no message or sound, but the weapon switch still happens.
        /// </summary>
        public void NoAmmo()
        {
            if (engine.TotalSeconds > NextNotify)
            {
                NextNotify = engine.TotalSeconds + 0.8f;
                if(this.Hud != null)
                {
                    // The message depends on the primary fire cost, even when the failed shot was
                    // secondary fire.
                    if (CurrentWeapon.Ammo < CurrentWeapon.Primary.mintofire)
                    {
                        Hud.ConsoleNotify(Resources.NoAmmo);
                    }
                    else
                    {
                        Hud.ConsoleNotify(Resources.NotEnoughAmmo);
                    }
                    engine.PlayCue("unavailable", engine.listener, emitter);
                }
                // With auto-switch turned off, both player entities keep their empty weapon. Other
                // characters switch regardless.
                if (engine.ScreenManager.LoadSaveConfig.GameCfg.NoAutoWeaponSwitch)
                {
                    if ((this == game.Player1Ent || this == game.Player2Ent))
                    {
                        return;
                    }
                }

                // Scans from slot 7 down for the first slot holding a weapon with enough ammo for
                // its primary fire. For example, slot 7 empty, slot 6 short of ammo and slot 5
                // stocked ends on slot 5 with CurrentWeaponIndex 5. The loop only ends when a slot
                // qualifies, so one of slots 7 to 0 has to.
                int i = 7;
                CurrentWeapon = null;
                do
                {
                    CurrentWeapon = Weapons[i];
                    CurrentWeaponIndex = i;
                    if (CurrentWeapon != null && CurrentWeapon.Ammo < CurrentWeapon.Primary.mintofire)
                    {
                        CurrentWeapon = null;
                    }
                    i--;
                } while (CurrentWeapon == null);

                engine.PlayCue("weapon_switch", engine.listener, emitter);
                WeaponSwitchTime = engine.TotalSeconds + 0.25;
            }
        }

        /// <summary>
        /// Fires one volley of FireTypeFired, which the caller sets beforehand. It reads the muzzle
        /// points and WeaponRotation from the current Think. Early returns happen when a one-only
        /// projectile or the hook is still alive, or when ammo is short (through NoAmmo).
        /// </summary>
        public void FireWeapon()
        {
            // A one-only fire type refuses while its previous projectile is alive. This check
            // matches on fire type, while Think's charge check matches on weapon.
            if (FireTypeFired.onlyone == true && LastProjectile != null && FireTypeFired.Equals(LastProjectile.firetype) && !LastProjectile.dead)
            {
                return;
            }
            if (FireTypeFired.isHook && LastHook != null && !LastHook.dead)
            {
                return;
            }

            // The ammo check and the cost both use mintofire, once per call, however many
            // projectiles the volley holds.
            if (FireTypeFired.noammo == false && CurrentWeapon.Ammo < FireTypeFired.mintofire)
            {
                NoAmmo();
                return;
            }

            // Moving the sound emitter to the muzzle makes every cue below play from there.
            emitter.Position = new Vector3(smokePosition, 0);

            if (FireTypeFired.noammo == false)
            {
                CurrentWeapon.Ammo -= FireTypeFired.mintofire;
            }
            // Fire sounds are limited to one per 0.1 s. With three variants the odds are 0.3, 0.3
            // and 0.4, and with two they are even. NextDouble is below 1, so the last test always
            // passes.
            if (FireTypeFired.FireSound != null && NextFireSound < engine.TotalSeconds)
            {
                if (FireTypeFired.FireSound2 != null && FireTypeFired.FireSound3 != null)
                {

                    Random rand = new Random();
                    double chance = rand.NextDouble();
                    if (chance < 0.3)
                    {
                        engine.PlayCue(FireTypeFired.FireSound, engine.listener, emitter);
                    }
                    else if (chance < 0.6)
                    {
                        engine.PlayCue(FireTypeFired.FireSound2, engine.listener, emitter);
                    }
                    else if (chance < 1)
                    {
                        engine.PlayCue(FireTypeFired.FireSound3, engine.listener, emitter);
                    }
                }
                else if (FireTypeFired.FireSound2 != null)
                {
                    Random rand = new Random();
                    double chance = rand.NextDouble();
                    if (chance < 0.5)
                    {
                        engine.PlayCue(FireTypeFired.FireSound, engine.listener, emitter);
                    }
                    else if (chance < 1)
                    {
                        engine.PlayCue(FireTypeFired.FireSound2, engine.listener, emitter);
                    }
                }
                else
                {
                    engine.PlayCue(FireTypeFired.FireSound, engine.listener, emitter);
                }
                NextFireSound = engine.TotalSeconds + 0.1f;
            }
            shotsfired++;
            // Each muzzle-flash type steers its shared effect toward the focus with WeaponRotation
            // + π and then triggers it at the smoke point.
            if (FireTypeFired.muzzleflashtype == 1) //Blaster
            {
                Emitter Flash = ((EmitterCollection)game.BlasterMuzzle)["flash"];
                Flash.ReleaseRotation = (float)(WeaponRotation + Math.PI); //used for flash
                Emitter Copy = ((EmitterCollection)game.BlasterMuzzle)["Copy of flash"];
                Copy.ReleaseRotation = (float)(WeaponRotation + Math.PI);

                this.game.BlasterMuzzle.Trigger(smokePosition);
            }

            if (FireTypeFired.muzzleflashtype == 2) //Mortar
            {
                ((ConeEmitter)((EmitterCollection)this.game.MortarMuzzle)["Emitter20"]).Direction = (WeaponRotation + MathHelper.Pi);
                Emitter Flash = ((EmitterCollection)game.MortarMuzzle)["Emitter22"];
                Flash.ReleaseRotation = (float)(WeaponRotation + Math.PI); //used for flash
                this.game.MortarMuzzle.Trigger(smokePosition);
                ((ConeEmitter)((EmitterCollection)this.game.MortarMuzzleBack)["Copy of Emitter20"]).Direction = (WeaponRotation);
                // The mortar back-blast points the other way (plain WeaponRotation) and fires from
                // the point behind the character.
                this.game.MortarMuzzleBack.Trigger(smokePositionBack);
            }

            if (FireTypeFired.muzzleflashtype == 3) //Flamer
            {
                ((ConeEmitter)((EmitterCollection)this.game.FlamerFlame)["flames"]).Direction = (WeaponRotation + MathHelper.Pi);
                ((ConeEmitter)((EmitterCollection)this.game.FlamerFlame)["Copy of flames"]).Direction = (WeaponRotation + MathHelper.Pi);
                this.game.FlamerFlame.Trigger(smokePosition);
            }

            if (FireTypeFired.muzzleflashtype == 4) //Flamer Acid
            {
                Emitter smoke = ((EmitterCollection)game.FlamerAcid)["smoke"];
                smoke.ReleaseRotation = (float)(WeaponRotation + Math.PI); //used for flash
                ((ConeEmitter)((EmitterCollection)this.game.FlamerAcid)["flames"]).Direction = (WeaponRotation + MathHelper.Pi);
                ((ConeEmitter)((EmitterCollection)this.game.FlamerAcid)["Copy of flames"]).Direction = (WeaponRotation + MathHelper.Pi);
                this.game.FlamerAcid.Trigger(smokePosition);
            }
            if (FireTypeFired.muzzleflashtype == 5) //Hagar
            {
                Emitter flash = ((EmitterCollection)game.HagarMuzzle)["flash"];
                flash.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                Emitter smoke = ((EmitterCollection)game.HagarMuzzle)["smoke"];
                smoke.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                Emitter flash2 = ((EmitterCollection)game.HagarMuzzle)["flash2"];
                flash2.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                Emitter flash3 = ((EmitterCollection)game.HagarMuzzle)["flash3"];
                flash3.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                this.game.HagarMuzzle.Trigger(smokePosition);
            }
            // The emitters are shared, so each trigger offset is rotated to the aim for this one
            // trigger. The saved values are put back afterwards; without that, the offsets would
            // be rotated again on every shot.
            if (FireTypeFired.muzzleflashtype == 6) //Railgun
            {
                Emitter flash = ((EmitterCollection)game.RailgunMuzzle)["flash"];
                flash.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                Vector2 offset = flash.TriggerOffset;
                flash.TriggerOffset = Vector2.Transform(flash.TriggerOffset, Matrix.CreateRotationZ((float)flash.ReleaseRotation));
                Emitter smoke = ((EmitterCollection)game.RailgunMuzzle)["smoke"];
                smoke.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                Vector2 offset2 = smoke.TriggerOffset;
                smoke.TriggerOffset = Vector2.Transform(smoke.TriggerOffset, Matrix.CreateRotationZ((float)smoke.ReleaseRotation));
                Emitter flash2 = ((EmitterCollection)game.RailgunMuzzle)["flash2"];
                flash2.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                Vector2 offset3 = flash2.TriggerOffset;
                flash2.TriggerOffset = Vector2.Transform(flash2.TriggerOffset, Matrix.CreateRotationZ((float)flash2.ReleaseRotation));
                Emitter flash3 = ((EmitterCollection)game.RailgunMuzzle)["flash3"];
                flash3.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                Vector2 offset4 = flash3.TriggerOffset;
                flash3.TriggerOffset = Vector2.Transform(flash3.TriggerOffset, Matrix.CreateRotationZ((float)flash3.ReleaseRotation));
                Emitter shock1 = ((EmitterCollection)game.RailgunMuzzle)["shock1"];
                shock1.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                Vector2 offset5 = shock1.TriggerOffset;
                shock1.TriggerOffset = Vector2.Transform(shock1.TriggerOffset, Matrix.CreateRotationZ((float)shock1.ReleaseRotation));
                Emitter shock2 = ((EmitterCollection)game.RailgunMuzzle)["shock2"];
                shock2.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                Vector2 offset6 = shock2.TriggerOffset;
                shock2.TriggerOffset = Vector2.Transform(shock2.TriggerOffset, Matrix.CreateRotationZ((float)shock2.ReleaseRotation));
                this.game.RailgunMuzzle.Trigger(smokePosition);

                // Restores the unrotated offsets saved before the trigger.
                flash.TriggerOffset = offset;
                smoke.TriggerOffset = offset2;
                flash2.TriggerOffset = offset3;
                flash3.TriggerOffset = offset4;
                shock1.TriggerOffset = offset5;
                shock2.TriggerOffset = offset6;
            }
            // Same save, rotate, trigger and restore pattern as the railgun, for two emitters.
            if (FireTypeFired.muzzleflashtype == 7) //Tribal
            {
                Emitter flash = ((EmitterCollection)game.TribalMuzzle)["flash"];
                flash.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                Vector2 offset = flash.TriggerOffset;
                flash.TriggerOffset = Vector2.Transform(flash.TriggerOffset, Matrix.CreateRotationZ((float)flash.ReleaseRotation));
                Emitter copyflash = ((EmitterCollection)game.TribalMuzzle)["Copy of flash"];
                copyflash.ReleaseRotation = (float)(WeaponRotation + Math.PI);
                Vector2 copy = copyflash.TriggerOffset;
                copyflash.TriggerOffset = Vector2.Transform(copyflash.TriggerOffset, Matrix.CreateRotationZ((float)copyflash.ReleaseRotation));
                this.game.TribalMuzzle.Trigger(smokePosition);
                flash.TriggerOffset = offset;
                copyflash.TriggerOffset = copy;
            }
            //******Beam emitters*******

            if (FireTypeFired.trailtype == 5) //Railgun
            {
                // Beam trail emitters take the aim angle directly. They are set before the
                // projectile's RailGunFire call below, which passes the same trailtype.
                LineEmitter lightning = ((LineEmitter)((EmitterCollection)game.Railgun)["lightning"]);
                lightning.Angle = WeaponRotation;
                LineEmitter smoke = ((LineEmitter)((EmitterCollection)game.Railgun)["smoke"]);
                smoke.Angle = WeaponRotation;
                LineEmitter core = ((LineEmitter)((EmitterCollection)game.Railgun)["core"]);
                core.Angle = WeaponRotation;
            }
            // HeavyGuard's rail and laser lines are aligned the same way for trail type 7.
            if (FireTypeFired.trailtype == 7) //Heavyguard
            {
                LineEmitter rail = ((LineEmitter)((EmitterCollection)game.HeavyGuardRail)["rail"]);
                rail.Angle = WeaponRotation;
                LineEmitter laser = ((LineEmitter)((EmitterCollection)game.HeavyGuardRail)["laser"]);
                laser.Angle = WeaponRotation;
            }


            //***************************
            for (int i = 1; i <= FireTypeFired.numberof; i++)
            {

                // Projectiles that die on impact come from FreeProjectiles and the others from
                // FreeProjectilesGeom. The first entry of the list is taken each time.
                if (FireTypeFired.dieonimpact == true)
                {
                    // An empty pool ends the volley: NextFire is pushed back and the method
                    // returns. The flying sound, shoot sway and cooldown timers below are skipped,
                    // but ammo has already been charged.
                    if (game.FreeProjectiles.Count == 0)
                    {
                        NextFire = engine.gameTime.TotalGameTime.TotalSeconds + FireTypeFired.NextFire;
                        return;
                    }
                    else
                    {
                        LastProjectile = game.FreeProjectiles[0];
                    }
                }
                else
                {
                    if (game.FreeProjectilesGeom.Count == 0)
                    {
                        NextFire = engine.gameTime.TotalGameTime.TotalSeconds + FireTypeFired.NextFire;
                        return;
                    }
                    else
                    {
                        LastProjectile = game.FreeProjectilesGeom[0];
                    }
                }

                // A recycled object may still be referenced as the last hook. Clearing it stops
                // the hook checks from treating a reused projectile as the live hook.
                if ((Object)LastHook == (Object)LastProjectile)
                {
                    LastHook = null;
                }
                // Every projectile in the volley starts from projPosition, not the smoke point.
                LastProjectile.Initialize(CurrentWeapon, FireTypeFired, this, projPosition);

                if (FireTypeFired.isHook)
                {
                    LastHook = LastProjectile;
                }

                // Each projectile gets its own random spread within ±spread. It is pushed toward
                // the focus, which is the negative direction because WeaponRotation points away
                // from it.
                LastProjectile.Body.Rotation = (WeaponRotation + Engine.RandomBetween(-FireTypeFired.spread, FireTypeFired.spread));
                LastProjectile.Body.ApplyForce(new Vector2((float)Math.Cos(LastProjectile.Body.Rotation) * -FireTypeFired.fireforce, (float)Math.Sin(LastProjectile.Body.Rotation) * -FireTypeFired.fireforce));
                // Recoil is applied once per projectile along WeaponRotation, away from the focus.
                // Five pellets with recoilmultiplier 0.5 add 5 × 100000.
                Body.ApplyForce(new Vector2((float)Math.Cos(WeaponRotation) * (200000f * FireTypeFired.recoilmultiplier), (float)Math.Sin(WeaponRotation) * (200000f * FireTypeFired.recoilmultiplier)));
            }
            // Only the last projectile of a multi-projectile volley gets the flying sound.
            if (FireTypeFired.FlyingSound != null && FireTypeFired.FlyingSound != "")
            {
                LastProjectile.FlyingSound = engine.Sound.GetCue(FireTypeFired.FlyingSound);
                LastProjectile.FlyingSound.Apply3D(engine.listener, emitter);
                LastProjectile.FlyingSound.Play();
            }
            if (FireTypeFired.railgunfire == true)
            {
                LastProjectile.RailGunFire(FireTypeFired.trailtype);
            }
            // The 0.2 s shoot sway restarts only after the previous one has ended, so holding fire
            // does not keep extending it.
            if (ShootAnimTime < engine.TotalSeconds)
            {
                ShootAnimTime = engine.TotalSeconds + .2;
            }
            // Hooks run on their own cooldown, so firing the hook does not delay the main weapon,
            // and the reverse holds too. The air burst likewise runs on NextAirBurst.
            if (FireTypeFired.isHook)
            {
                NextHook = engine.TotalSeconds + FireTypeFired.NextFire;
            }
            else if (AirBurstWeapon != null && FireTypeFired.Equals(AirBurstWeapon.Primary))
            {
                NextAirBurst = engine.TotalSeconds + FireTypeFired.NextFire;
            }
            else
            {
                NextFire = engine.TotalSeconds + FireTypeFired.NextFire;
            }
            // Only Player1's shots are counted, and fire types marked dontcount are left out.
            if (this == game.Player1Ent && FireTypeFired.dontcount == false)
            {
                game.Player1Shots++;
            }
        }

        /// <summary>
        /// Called with one candidate at a time. It keeps or replaces the current enemy and moves
        /// focus to the chosen enemy plus focusOffset.
        /// </summary>
        public override void findenemy(Entity Enem)
        {

            //The nearest enemys information.

            if (Enem == null)
            {
                return;
            }
            // newenemy is true when nothing is targeted yet. Only a new target has to pass the
            // line-of-sight check.
            if (enemy == null) //If you've selected a new enemy, update information.
            {
                newenemy = true;
            }
            else
            {
                newenemy = false;
            }

            Vector2 EnemyDistance = Enem.Body.Position - Body.Position;


            // Survival targets any candidate with no range, visibility or nearest check, unless
            // no-target mode is on.
            if (engine.gametype == GameType.SURVIVAL)
            {
                if (engine.Gamecode.NoTargetMode)
                {
                    return;
                }
                enemy = Enem;
                focus = (enemy.Body.Position + focusOffset);
                return;
            }
            else
            {
                // The range is read before enemysight is raised to 1500. A character that already
                // has an enemy therefore gets the longer range from its next call onward.
                Double fieldofview = enemysight;
                if (!newenemy) //Atlease show your focusing on him, if you gotten kinda lost
                {
                    enemysight = 1500;
                }

                // The candidate has to be in range, not static, not dead, and targeting must be
                // allowed.
                if (Math.Abs(EnemyDistance.Length()) < fieldofview && !Enem.Body.IsStatic && !Enem.dead && !engine.Gamecode.NoTargetMode) //if enemy is currently in sight
                {
                    // Keeps the previous enemy so it can be restored if the new candidate turns
                    // out to be farther away.
                    Entity hold = null;
                    if (enemy != null && enemy != Enem)
                    {
                        hold = enemy;
                    }
                    enemy = Enem;
                    // Focus is set before the ray cast because RayCastFindEnemy traces from the
                    // body to focus. If the cast is skipped because of the throttle, SeesEnemy
                    // keeps its earlier value.
                    focus = (enemy.Body.Position + focusOffset);
                    if (newenemy)
                    {
                        RayCastFindEnemy();
                        if (!SeesEnemy)
                        {
                            if (enemy == Enem)
                            {
                                enemy = null;
                            }
                            return;
                        }
                    }
                    // Of the old and new enemy, the nearer one stays targeted.
                    if (hold != null)
                    {
                        if (EnemyDistance.Length() > Vector2.Distance(Body.Position, hold.Body.Position))
                        {
                            enemy = hold;
                            focus = (hold.Body.Position + focusOffset);
                            return;
                        }
                    }
                }
                else
                {
                    // An unusable candidate only clears the target if it is the current enemy.
                    if (enemy == Enem)
                    {
                        enemy = null;
                    }
                    return;
                }
            }

            // Stores focus minus body, the opposite sign to the value Think recomputes as body
            // minus focus.
            focusdistance = (focus - Body.Position); //Update focusdistance

        }

        /// <summary>
        /// Walks a line from the body toward focus in 50-unit steps, starting 100 units out. The
        /// first geometry found decides SeesEnemy: true only if it is the enemy's geom. If nothing
        /// is found before the focus distance, SeesEnemy stays true. The loop body runs at least
        /// once, so a focus 320 away is probed at 100, 150, 200, 250 and 300.
        /// </summary>
        public void RayCast()
        {
            // Shares NextRayCastTime with RayCastFindEnemy, so a call to either one can postpone
            // the other.
            if (NextRayCastTime > engine.TotalSeconds)
            {
                return;
            }
            // Non-players cast at most every 0.25 s. Players are not throttled here.
            if (Classname != "Player")
            {
                NextRayCastTime = engine.TotalSeconds + 0.25f;
            }

            SeesEnemy = true;
            int i = 100;
            Geom geom;
            Vector2 rayCastTarget;
            // A focus at the body's own position gives a zero-length vector here, so the two need
            // to differ.
            Vector2 normal = Vector2.Normalize(Body.Position - focus);
            do
            {
                rayCastTarget = Body.Position - i * normal;
                geom = engine.Physics.Collide(rayCastTarget);
                // The character's own geom and geoms in categories 29 and 30 are skipped as if
                // empty.
                if (geom != null && geom != Geom && geom.CollisionCategories != CollisionCategory.Cat30 && geom.CollisionCategories != CollisionCategory.Cat29)
                {
                    // Moving objects that are temporarily set not to collide are also stepped
                    // past. The code assumes a geom's Tag holds a Brush and a body's Tag holds an
                    // Entity.
                    if (!geom.Body.IsStatic)
                    {
                        if (geom.Tag != null && ((Brush)geom.Tag).TempNoCollide != null)
                        {
                            i += 50;
                            continue;
                        }
                        else if (geom.Body.Tag != null && ((Entity)geom.Body.Tag).TempNoCollide != null)
                        {
                            i += 50;
                            continue;
                        }
                    }
                    // The first geom that counts ends the cast. It sees the enemy only if that
                    // geom belongs to the enemy.
                    if (enemy != null && geom == enemy.Geom)
                    {
                        SeesEnemy = true;
                        return;
                    }
                    else
                    {
                        SeesEnemy = false;
                        return;
                    }
                }
                else
                {
                    i += 50;
                }

            } while (i < (Body.Position - focus).Length());

        }

        /// <summary>
        /// A coarser check used when choosing a new enemy. Every caller is limited to once per 0.5
        /// s, and only static geometry along the line hides the target; moving bodies, including
        /// other characters, do not block it.
        /// </summary>
        public void RayCastFindEnemy()
        {
            if (NextRayCastTime > engine.TotalSeconds)
            {
                return;
            }
            NextRayCastTime = engine.TotalSeconds + 0.5f;
            SeesEnemy = true;
            int i = 100;
            Geom geom;
            Vector2 rayCastTarget;
            Vector2 normal = Vector2.Normalize(Body.Position - focus);
            do
            {
                rayCastTarget = Body.Position - i * normal;
                geom = engine.Physics.Collide(rayCastTarget);
                // Any static geom at a probe point blocks the view and ends the cast at once.
                if (geom != null && geom.Body.IsStatic)
                {
                    SeesEnemy = false;
                    return;
                }
                i += 50;
            } while (i < (Body.Position - focus).Length());

        }
    }
}
