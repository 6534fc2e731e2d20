/*
 * Defines a static, collision-ignoring 40×40 map point that adds itself to the game's Gravpoints
 * list when built and carries an integer Force, 1 unless the spawn's type string gives another
 * value.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace PeldaTix.Capsized.Entities
{
    /// <summary>
    /// A gravity point with a configurable force
    /// </summary>
    public class Gravpoint : Entity
    {
        public int Force = 1;

        CapsizedGame game;
        public Gravpoint(Engine engine, Vector2 Position, string type) 
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;

            this.StartPosition = Position;

            game.Gravpoints.Add(this);

            // An empty type keeps Force at 1; other text must be an integer, or Int32.Parse throws
            // after the point is already in Gravpoints.
            if (type != "")
                Force = Int32.Parse(type);

            //General
            this.Classname = "Gravpoint";
            DefaultTextureName = @"Misc\gravpoint";
            this.MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            this.width = 40;
            this.height = 40;

            this.onlyDebug = true;

            this.IsStatic = true;
            this.IgnoreCollisions = true;
            this.mass = 10f;
        }
    }
}
