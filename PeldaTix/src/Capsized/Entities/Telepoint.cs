/*
 * Defines a fixed marker that adds itself to the game's Telepoints list when constructed; it is
 * static, ignores collisions and is drawn only in debug.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

using FarseerGames.FarseerPhysics.Mathematics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics.Dynamics.Joints;

namespace PeldaTix.Capsized.Entities
{
    public class Telepoint : Entity
    {
        CapsizedGame game;

        public Telepoint(Engine engine, Vector2 Position, float rotation)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            this.StartPosition = Position;
            this.startRotation = rotation;

            // Registered at construction, so the list holds each Telepoint created.
            game.Telepoints.Add(this);

            Classname = "Waypoint";
            DefaultTextureName = @"Misc\Staypoint";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            width = 40;
            height = 40;

            // Drawn only when debugging; during play it serves only as a position in that list.
            onlyDebug = true;

            this.IsStatic = true;

            IgnoreCollisions = true;

            mass = 40;
        }


    }
}
