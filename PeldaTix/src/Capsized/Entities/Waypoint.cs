/*
 * Implements a navigation waypoint: a static, collision-ignoring marker that adds itself to the
 * game's Waypoints list. FindOtherWaypoints rebuilds SeenWaypoints with every other waypoint
 * within 1100 units whose straight path WayRayCast finds free of static, untagged geometry. Draw
 * renders the marker and a line to each waypoint it can see. WayRayCast reads the inherited focus
 * field, so FindOtherWaypoints must set focus before calling it.
 */
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using PeldaTix.Debug;
using PeldaTix.Debug.Drawing;

namespace PeldaTix.Capsized.Entities
{
	public class Waypoint : Entity
	{
		CapsizedGame game;
		public double DisableTime = 0;
		/// <summary>
		/// Holds the result of the last FindOtherWaypoints call; it starts empty, so Draw shows no
		/// links until that method runs.
		/// </summary>
		public List<Waypoint> SeenWaypoints;
		public Waypoint Parent = null;
		LineBrush Hookline;
		public Waypoint(Engine engine, Vector2 Position)
		{
			this.engine = engine;
			game = (CapsizedGame)engine.Gamecode;

			this.StartPosition = Position;
			game.Waypoints.Add(this);
			Classname = "Waypoint";

			DefaultTextureName = "Misc\\Staypoint";
			MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

			width = 40;
			height = 40;
			onlyDebug = true;
			this.IsStatic = true;
			this.IgnoreCollisions = true;
			mass = 40;

			// Half-transparent white line, 5 wide, used by Draw to link this waypoint to each one
			// it can see.
			Hookline = new LineBrush(5, new Color(new Vector4(1, 1, 1, 0.5f)));
			Hookline.Load(engine.ScreenManager.GraphicsDevice);

			SeenWaypoints = new List<Waypoint>();
		}
        public override void Draw(SpriteBatch SpriteBatch)
        {
            SpriteBatch.Draw(MainTexture, Body.DrawPosition, null, Color, Body.DrawRotation, new Vector2(MainTexture.Width / 2, MainTexture.Height / 2), scale, effects, 0f);
            foreach (Waypoint waypoint in SeenWaypoints)
            { 
                Hookline.Draw(SpriteBatch, Body.Position, waypoint.Body.Position);
            }
        }
		/// <summary>
		/// The list is cleared first, so each call replaces the old result; a waypoint is skipped
		/// if it is this one or lies 1100 units or more away.
		/// </summary>
		public void FindOtherWaypoints()
		{
			SeenWaypoints.Clear();
			foreach (Waypoint WP in game.Waypoints)
			{
				if (WP != this && Vector2.Distance(WP.Body.Position, Body.Position) < 1100f)
				{
					focus = WP.Body.Position;
					// The angle points from the other waypoint towards this one; WayRayCast
					// subtracts along it, so its samples step towards the other waypoint.
					float Rotation = (float)Math.Atan2(Body.Position.Y - focus.Y, Body.Position.X - focus.X);
					bool Raycast = WayRayCast(Rotation);
					if (!Raycast)
					{
						SeenWaypoints.Add(WP);
					}

				}
			}
		}
		/// <summary>
		/// Returns true when a sample point hits static geometry with no Tag, which means the line
		/// is blocked. Samples start 100 units out and step by 50 until the step reaches the
		/// distance to focus, e.g. at distance 300 it tests 100, 150, 200 and 250. Being a
		/// do-while, it always tests the 100 point, even when focus is nearer.
		/// </summary>
		public bool WayRayCast(float Rotation)
		{
			Geom raycastout;
			float MainLength;
			Vector2 direction;
			int i = 100;
			do
			{
				Vector2 RayFocus = Body.Position - ((float)i * new Vector2((float)Math.Cos(Rotation), (float)Math.Sin(Rotation)));
				raycastout = engine.Physics.Collide(RayFocus);
				if (raycastout != null && raycastout.Body.IsStatic && raycastout.Body.Tag == null)
				{
					return true;
				}
				i += 50;
				MainLength = (float)i;
				direction = Body.Position - focus;
			}
			while (MainLength < direction.Length());
			return false;
		}
	}
}
