/*
 * Implements a shipmate that adds itself to the game's ShipMates list when built and counts toward
 * finishing the level. Each Think keeps the animation playing and slows the body's motion. While
 * the shipmate is static and near player one, Think also alternates between a latch-on hint and
 * gagged yelling. Once atPortal is true, the shipmate fades out, leaves the list and raises
 * shipmatesGot. It then either completes the level or plays a capture cue.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PeldaTix.XNA;
using PeldaTix.Properties;



namespace PeldaTix.Capsized.Entities
{
    public class ShipMate : Entity
    {
        CapsizedGame game;
        public bool atPortal;
        /// <summary>
        /// Draw renders this animation's current frame instead of MainTexture.
        /// </summary>
        PeldaTix.XNA.AnimatedTexture MainAnim;
        double nextuse = 0;

        public ShipMate(Engine engine, Vector2 Position, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            startRotation = rotation;

            // The game's ShipMates list sees this entity from construction onward.
            game.ShipMates.Add(this);

            Classname = "ShipMate";

            Random rand = new Random();
            rand.NextDouble();

            DefaultTextureName = @"Misc\shipmate";

            MainAnim = new PeldaTix.XNA.AnimatedTexture(Vector2.Zero, 0, 1, 1f);
            MainAnim.Load(engine.Content, @"Misc\shipmate-animation", 6, 15);

            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName); ;
            
            width = 180;
            height = 210;
            mass = 50;

            allowrotation = true;
            texturegeom = true;
            IsStatic = true;
            Hookable = true;

            InForeground = true;
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            // Drawing with the entity's Color lets the portal fade in Think show on screen.
            SpriteBatch.Draw(MainAnim.Texture, Body.DrawPosition, MainAnim.sourcerect, Color, Body.DrawRotation, MainAnim.Origin, MainAnim.Scale, effects, MainAnim.Depth);
        }

        /// <summary>
        /// The empty body means calling Die does nothing. In this class, removal happens only in
        /// the portal branch of Think.
        /// </summary>
        public override void Die()
        {
            
        }

        public override void Think()
        {
            // Once counted and queued for removal, dead stops any later Think from fading or
            // counting this shipmate again.
            if (dead)
                return;

            // Only player one is checked, against a 200-unit radius.
            if (Body.IsStatic && Vector2.Distance(game.Player1Ent.Body.Position, Body.Position) < 200)
            {
                // nextuse spaces the latch-on hint 10 seconds apart. Between hints, NextTalk lets
                // the yelling play at most every 4 seconds.
                if (nextuse < engine.TotalSeconds)
                {
                    game.Player1Ent.Hud.ConsoleNotify(Resources.LatchOn);
                    nextuse = engine.TotalSeconds + 10;
                }
                else if (NextTalk < engine.TotalSeconds)
                {

                    Random rand = new Random();

                    // The two cues have an even chance of playing.
                    double r = rand.NextDouble();

                    if (r < .5)
                        engine.PlayCue("yelling gagged 1", engine.listener, emitter);
                    else
                        engine.PlayCue("yelling gagged 2", engine.listener, emitter);

                    NextTalk = engine.TotalSeconds + 4;
                }


            }
            
            if(MainAnim.IsPaused)
                MainAnim.Play();

            MainAnim.UpdateFrame((float)engine.gameTime.ElapsedGameTime.TotalSeconds);

            // Damping per call: after 10 calls the linear velocity is about 0.95^10 ≈ 0.60 of its
            // start, and the angular velocity about 0.9^10 ≈ 0.35.
            Body.LinearVelocity = Body.LinearVelocity * .95f;
            Body.AngularVelocity = Body.AngularVelocity * .9f;

            if (atPortal)
            {
                Body.LinearVelocity = Vector2.Zero;
                // Color.A is a byte that drops by 4 per call; starting from 255, it reaches 3
                // after 63 calls, the first value at or below 6.
                Color.A -= 4;

                if (Color.A <= 6)
                {
                    engine.EntitiesToRemove.Add(this);
                    // Removing from ShipMates at the same moment as queuing engine removal keeps
                    // the game's list limited to shipmates still in play.
                    game.ShipMates.Remove(this);
                    dead = true;
                    game.shipmatesGot++;
                    // The message reads as got, the OutOf text, needed, then the CapturedShip
                    // text, for example "2 … 3 …".
                    game.Player1Ent.Hud.ConsoleNotify(game.shipmatesGot.ToString() + " " + Resources.OutOf + " " + game.shipmatesNeeded.ToString() + " " + Resources.CapturedShip);

                    // For example, with shipmatesNeeded 3, the third shipmate completes the level
                    // and the capture cue is skipped.
                    if (game.shipmatesGot == game.shipmatesNeeded)
                    {
                        game.CompletedLevel();
                    }
                    else
                        engine.PlayCue("capture", engine.listener, emitter);
                }
            }
        }
    }
}
