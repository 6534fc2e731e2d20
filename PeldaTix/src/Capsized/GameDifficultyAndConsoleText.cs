/*
 * Declares a three-level difficulty enumeration and a value type holding one console text line
 * with a time and an italic flag.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
using PeldaTix.XNA;
using PeldaTix;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;
using PeldaTix.NewMenu;

namespace PeldaTix.Capsized
{
    /// <summary>
    /// Members take the default values 0, 1 and 2 in declaration order.
    /// </summary>
    public enum GameDifficulty
    {
        EASY,
        MEDIUM,
        HARD
    }
    public struct ConsoleText
    {
        public string Text;
        public double Time;
        public bool italic;
    }
}
