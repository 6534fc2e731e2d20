/*
 * Invisible helper tied to a player. It flies with gravity and world collisions switched off
 * toward the nearest target within 1000 units of its creator. With no target, it returns to the
 * creator once it has strayed more than 300 units. In deathmatch it targets other players;
 * otherwise it targets engine.Enemies and kills any Wasp within 40 units of the creator. It deals
 * 10 damage with a 500000 push at most once per second, and removes itself when its creator is
 * null or dead.
 */
using System;
using System.Linq;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PeldaTix.XNA;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;
namespace PeldaTix.Capsized.Entities
{
    public class Nanobot : Entity
    {
        #region setup
        CapsizedGame game;
        double nexttrail;
        Player Creator;
        /// <summary>
        /// Until this engine time, OnCollide drops every contact.
        /// </summary>
        double NextAttack;
        public Nanobot(Engine engine, Player Creator, Vector2 Position)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            this.Creator = Creator;
            #region defaults
            Classname = "NanoBot";
            IgnoreGravity = true;
            IgnoreWorldCollisions = true;
            enemysight = 1500;
            width = 20;
            height = 20;
            mass = 20;
            // Pain is empty, so this health never changes and the bot ends only through Die.
            health = 1000;
            #endregion
        }
        #endregion
        #region Entity methods
        public override void Draw(SpriteBatch SpriteBatch)
        {
        }
        /// <summary>
        /// Returns true only for a hit that deals damage. During the cooldown, for untagged bodies
        /// and for invalid targets, the contact is dropped and the bot passes through.
        /// </summary>
        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (NextAttack < engine.TotalSeconds && geom2.Body.Tag != null)
            {
                Entity ent = (Entity)geom2.Body.Tag;
                if (ent == Creator)
                    return false;
                if (ent.dead || ent.health == 0)
                    return false; //Causes lock if we try to pain
                // In deathmatch, only entities whose Classname is "Player" are valid targets; in
                // other modes, only members of engine.Enemies.
                if (engine.gametype == GameType.DEATHMATCH)
                {
                    if (ent.Classname != "Player")
                        return false;
                }
                else if (!engine.Enemies.Contains(ent))
                        return false;

                ent.Pain(contactList[0].Position, 10);
                geom2.Body.ApplyForce(Vector2.Normalize(geom2.Body.Position - geom1.Body.Position) * 500000);
                NextAttack = engine.TotalSeconds + 1;
                engine.PlayCue("bodyimpact1", engine.listener, emitter);
                return true;
            }
            return false;
        }
        public override void Pain(Vector2 Location, float amount)
        {
        }
        public override void Die()
        {
            if (dead)
                return;
            engine.EntitiesToRemove.Add(this);
            dead = true;
        }
        public override void Think()
        {
            // Trail particles are limited to one trigger per 0.001 seconds of engine time.
            if (nexttrail < engine.TotalSeconds)
            {
                game.HagarTrail.Trigger(Body.Position);
                nexttrail = engine.TotalSeconds + 0.001;
            }


            if (Creator == null || Creator.dead)
            {
                Die();
            }

            
            // Each velocity component is clamped to ±800 on its own, so diagonal speed can reach
            // about 1131 (800 × √2).
            if (Body.LinearVelocity.X > 800)
            {
                Body.LinearVelocity.X = 800;
            }
            if (Body.LinearVelocity.Y > 800)
            {
                Body.LinearVelocity.Y = 800;
            }
            if (Body.LinearVelocity.X < -800)
            {
                Body.LinearVelocity.X = -800;
            }
            if (Body.LinearVelocity.Y < -800)
            {
                Body.LinearVelocity.Y = -800;
            }

            // focus stays Vector2.Zero when nothing qualifies, and the check below reads that as
            // having no target.
            focus = Vector2.Zero;
            float distance;
            float smallestdistance = float.PositiveInfinity;
            if (engine.gametype == GameType.DEATHMATCH)
            {
                foreach (Entity e in game.Players)
                {
                    if (e != Creator)
                    {
                        // Distances are measured from the creator, not from the bot, so only
                        // targets near the player are chosen.
                        distance = Vector2.Distance(Creator.Body.Position, e.Body.Position);
                        if (distance < 1000 && distance < smallestdistance)
                        {
                            smallestdistance = distance;
                            focus = e.Body.Position;
                        }
                    }


                }
            }
            else
            {
                foreach (Entity e in engine.Enemies)
                {
                    distance = Vector2.Distance(Creator.Body.Position, e.Body.Position);
                    if (distance < 1000 && distance < smallestdistance)
                    {
                        smallestdistance = distance;
                        focus = e.Body.Position;
                    }
                    if (e.Classname == "Wasp" && distance < 40)
                    {
                        e.Die();
                    }
                }
            }
            if (focus == Vector2.Zero)
            {
                if (Vector2.Distance(Creator.Body.Position, Body.Position) > 300)
                {
                    Body.ApplyForce(160000 * Vector2.Normalize(Creator.Body.Position - Body.Position));
                }
            }
            else
            {
                // Constant 160000 force toward the target; the clamp above limits the speed that
                // results from it.
                Body.ApplyForce(160000 * Vector2.Normalize(focus - Body.Position));
            }
        }
        #endregion
    }

}
