using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PeldaTix.Debug.Drawing;

namespace PeldaTix.Debug
{
    /// <summary>
    /// The physics debug view behind F1. Draw works in world space, inside a SpriteBatch begun
    /// with the camera transform: it outlines every geom (green, or black once collisions are off
    /// for it), marks every body's centre (yellow for dynamic bodies, orange for static ones) and
    /// every contact found by the last step (red). DrawPerformancePanel writes the counts in
    /// screen space. LoadContent must run before either.
    /// </summary>
    public class PhysicsSimulatorView
    {
        private PhysicsSimulator physicsSimulator;

        private LineBrush geomLine;
        private LineBrush disabledGeomLine;
        private CircleBrush bodyCircle;
        private CircleBrush staticBodyCircle;
        private CircleBrush contactCircle;
        private SpriteFont font;

        public PhysicsSimulatorView(PhysicsSimulator physicsSimulator)
        {
            this.physicsSimulator = physicsSimulator;
        }

        public void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
            geomLine = new LineBrush(2, Color.Green);
            disabledGeomLine = new LineBrush(2, Color.Black);
            bodyCircle = new CircleBrush(4, Color.Yellow, Color.Black);
            staticBodyCircle = new CircleBrush(4, Color.Orange, Color.Black);
            contactCircle = new CircleBrush(3, Color.Red, Color.Red);

            geomLine.Load(graphicsDevice);
            disabledGeomLine.Load(graphicsDevice);
            bodyCircle.Load(graphicsDevice);
            staticBodyCircle.Load(graphicsDevice);
            contactCircle.Load(graphicsDevice);

            font = content.Load<SpriteFont>("Fonts\\F12");
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < physicsSimulator.GeomList.Count; i++)
            {
                Geom geom = physicsSimulator.GeomList[i];
                LineBrush line = geom.CollisionEnabled ? geomLine : disabledGeomLine;
                Vertices vertices = geom.WorldVertices;
                // Each vertex is joined to the next, and the last one back to the first.
                for (int j = 0; j < vertices.Count; j++)
                {
                    line.Draw(spriteBatch, vertices[j], vertices[(j + 1) % vertices.Count]);
                }
            }

            for (int i = 0; i < physicsSimulator.BodyList.Count; i++)
            {
                Body body = physicsSimulator.BodyList[i];
                if (body.IsStatic)
                {
                    staticBodyCircle.Draw(spriteBatch, body.Position);
                }
                else
                {
                    bodyCircle.Draw(spriteBatch, body.Position);
                }
            }

            for (int i = 0; i < physicsSimulator.Contacts.Count; i++)
            {
                contactCircle.Draw(spriteBatch, physicsSimulator.Contacts[i].Position);
            }
        }

        /// <summary>
        /// Lists the bodies, geoms and contacts in the top-left corner, below the frame rate. The
        /// time of the last step is added when showUpdateTime is set: the engine sets it only while
        /// physics runs on the drawing thread, where the simulator measures each step with
        /// EnableDiagnostics on.
        /// </summary>
        public void DrawPerformancePanel(SpriteBatch spriteBatch, bool showUpdateTime)
        {
            string text = "Bodies: " + physicsSimulator.BodyList.Count.ToString() + "\n"
                + "Geoms: " + physicsSimulator.GeomList.Count.ToString() + "\n"
                + "Contacts: " + physicsSimulator.Contacts.Count.ToString();

            if (showUpdateTime)
            {
                text += "\n" + "Update: " + physicsSimulator.UpdateTime.ToString("0.00") + " ms";
            }

            spriteBatch.DrawString(font, text, new Vector2(11, 41), Color.Black);
            spriteBatch.DrawString(font, text, new Vector2(10, 40), Color.White);
        }
    }
}
