/*
 * Shield entity that takes part in no contacts and is not drawn. The constructor registers it in
 * engine.Enemies and makes it static, hidden and projectile-bouncing. OnCollide rejects every
 * contact, and Think sets the geom's collision category to Cat29 on each tick.
 */
namespace PeldaTix.Capsized.Entities
{
    #region Using Statements
    using Capsized;
    using FarseerGames.FarseerPhysics;
    using FarseerGames.FarseerPhysics.Collisions;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    #endregion

    public class Shield : Entity
    {
        //Gameplay First
        private CapsizedGame game;

        // Other
        public double nexttrail = 0;
        public bool Enabled;

        public Shield(Engine engine, Vector2 Position)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            StartPosition = Position;

            // The shield joins the engine's enemy list before any of its other fields are set.
            engine.Enemies.Add(this);

            Classname = "Shield";
            DefaultTextureName = "Misc\\energy_shield";
            enemy = enemy;
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);

            // Game Vars
            Enabled = false;
            // The entity is static and hidden with nodraw, yet it still loads a texture and is
            // flagged to bounce projectiles.
            IsStatic = true;
            nodraw = true;
            bounceProjectiles = true;

            width = 140;
            height = 370;
            mass = 1;
            health = 1;
        }

        public override bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Every contact returns false, whatever the other geom is.
            return false;
        }

        public override void Think()
        {
            // Because this is assigned on every Think, any other category set on the geom is
            // replaced on the next tick.
            Geom.CollisionCategories = CollisionCategory.Cat29;
        }
    }
}
