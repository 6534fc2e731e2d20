using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PeldaTix.Capsized.Weapons;

namespace PeldaTix.Capsized.Entities
{
    /// <summary>
    /// A figure in the player's likeness that no one controls. It stands where the level puts it
    /// with the player's blaster, turns to face player 1 and never fires. It is not one of the
    /// game's Players, so nothing targets it, and the default Pain leaves it unhurt.
    /// </summary>
    public class NPCPlayer : Character
    {
        public NPCPlayer(Engine engine, Vector2 Position)
        {
            StartPosition = Position;

            // Initialize loads the textures from Characters\<Classname>\, so the class takes the
            // player's name for it and its own name afterwards.
            Classname = "Player";
            runFrames = 8;
            Initialize(engine, Position);
            Classname = "NPCPlayer";

            width = 91;
            height = 110;
            mass = 100;
            health = 100;

            shotoffset = -5;
            projoffset = 50;
            LegShiftConstant = 5;

            TorsoRotationConstant = 1.8f;
            HeadRotationConstant = 1.4f;
            WeaponRotationConstant = 1.25f;

            RedBlood = true;
            facingright = true;
            NPCThink = true;

            Weapons[1] = new Blaster(engine.Content.Load<Texture2D>("Characters\\Player\\blaster"),
                engine.Content.Load<Texture2D>("Projectiles\\blaster"),
                engine.Content.Load<Texture2D>("Projectiles\\blaster_large"));
            CurrentWeaponIndex = 1;
            CurrentWeapon = Weapons[CurrentWeaponIndex];
        }

        public override void Think()
        {
            // The aim follows player 1, which turns the torso, head and arm toward the player.
            if (game.Player1Ent != null)
            {
                focus = game.Player1Ent.Body.Position;
            }

            base.Think();
        }
    }
}
