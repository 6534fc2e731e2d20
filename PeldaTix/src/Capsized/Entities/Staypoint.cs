/*
 * Places a static 40x40 marker entity with collisions ignored and onlyDebug set, loads its
 * texture, and adds it to the game's Staypoints list as soon as it is constructed.
 */
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using FarseerGames.FarseerPhysics.Collisions;

namespace PeldaTix.Capsized.Entities
{
	public class Staypoint : Entity
	{
		CapsizedGame game;
		public Staypoint(Engine engine, Vector2 Position)
		{
			this.engine = engine;
			game = (CapsizedGame)engine.Gamecode;

			this.StartPosition = Position;
			// Registration happens in the constructor, so every Staypoint built is listed, and
			// nothing in this class removes it again.
			game.Staypoints.Add(this);
			Classname = "Staypoint";

			DefaultTextureName = "Misc\\Staypoint";
			MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

			width = 40;
			height = 40;
			onlyDebug = true;
			this.IsStatic = true;
			this.IgnoreCollisions = true;
			mass = 40;
		}
	}
}
