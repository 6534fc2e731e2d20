/*
 * A level exit marker. It registers itself as the game's PortalEnt, never collides, ignores
 * gravity, and draws full-bright. Each Think pulses its scale between about 0.8 and 1.2 while
 * spinning. On levels 5 and 10 it marks ship mates or ship parts within 100 units as delivered. It
 * completes the main-game level when player 1 comes within 100 units, if that level's rules allow.
 * Type "2" uses the exit texture and lines up with gravity; type "3" is not drawn.
 */
using System;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PeldaTix.Capsized.Entities
{
	public class Portal : Entity
	{
        CapsizedGame game;

		public Portal(Engine engine, Vector2 Position, string type)
		{
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;
            this.type = type;
            // Each new portal overwrites PortalEnt, so the last one built is the one the game
            // keeps.
            game.PortalEnt = this;
            Classname = "Portal";

            if (type == "2")
                DefaultTextureName = "Misc\\exit";
            else if (type == "3")
            {
                DefaultTextureName = "Misc\\portal";
                nodraw = true;
            }
            else DefaultTextureName = "Misc\\portal";

			MainTexture = engine.Content.Load<Texture2D>(@DefaultTextureName );

            // Set aaaaaaaaaalllll necessary variables.
            width = 126f;
            height = 122f;
            mass = 50f;
            IsStatic = true;
            IgnoreGravity = true;
            scale = 1.0f;
            // The pulse starts growing slowly at 0.002 per tick, about 100 ticks from 1.0 to 1.2.
            // After that it moves at 0.01 per tick between the bounds in Think.
            scaleIncrease = 0.002f;
            IgnoreCollisions = true;

            fullbright = true;
		}

        // called once per logic cycle
        public override void Think()
        {
            if (type == "2")
                Body.Rotation = (float)Math.Atan2(Body.gravity.Y, Body.gravity.X) + (float)Math.PI + (float)Math.PI/2;

            Body.ApplyTorque(0.1f);

            if (game.levelnumber == 5)
                foreach (ShipMate shipmate in game.ShipMates)
                    if (!shipmate.atPortal)
                        if (Vector2.Distance(shipmate.Body.Position, Body.Position) < 100)
                        {
                            // Marks the item as delivered and makes player 1 let go of the hook,
                            // so it is not dragged away.
                            shipmate.atPortal = true;
                            game.Player1Ent.releaseHook();
                        }

            if (game.levelnumber == 10)
                foreach (ShipPart shippart in game.ShipParts)
                    if (!shippart.atPortal)
                        if (Vector2.Distance(shippart.Body.Position, Body.Position) < 100)
                        {
                            shippart.atPortal = true;
                            game.Player1Ent.releaseHook();
                        }

            if (engine.gametype == GameType.MAIN)
                if (Vector2.Distance(game.Player1Ent.Body.Position, Body.Position) < 100)
                    if (game.levelnumber == 3 || game.levelnumber == 11)
                    {
                        // Levels 3 and 11 complete only once every brain is collected. Levels 4,
                        // 5, 7, 9, 10 and 12 never complete from the portal. Every other level
                        // completes on contact.
                        if (game.brainsNeeded == game.brainsGot)
                            game.CompletedLevel();
                    }
                    else if (game.levelnumber != 4 && game.levelnumber != 5 && game.levelnumber != 7 && game.levelnumber != 9 && game.levelnumber != 10 && game.levelnumber != 12)
                        game.CompletedLevel();

                        
            scale += scaleIncrease;

            if (scale <= 0.8)
                scaleIncrease = 0.01f;

            if (scale >= 1.2)
                scaleIncrease = -0.01f;

            // The spin follows the pulse direction: ±0.05 radians per tick, reversing whenever the
            // scale turns around.
            Body.Rotation += scaleIncrease*5.0f;
        }
    }
}
