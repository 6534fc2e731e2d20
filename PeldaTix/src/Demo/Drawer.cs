/*
 * An Entity with the classname "Drawer" that keeps a DemoGame reference and sets its size to 50 by
 * 50 and its mass to 20.
 */
using PeldaTix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PeldaTix.Demo
{
    class Drawer : Entity
    {
        DemoGame Game;
        public Drawer(DemoGame Game, Engine engine)
        {
            this.Game = Game;
            this.engine = engine;
            Classname = "Drawer";
            width = 50;
            height = 50;
            mass = 20;
        }
        /// <summary>
        /// The empty override means this entity draws nothing.
        /// </summary>
        public override void Draw(SpriteBatch SpriteBatch)
        {
            
        }
    }
}
