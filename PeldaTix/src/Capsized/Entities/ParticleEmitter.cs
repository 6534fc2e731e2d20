/*
 * Stands at a fixed level position as a static, additive-blended entity that ignores gravity and
 * collisions and is flagged debug-only, and each Think call runs ParticleËmitter to emit
 * particles. Emission is skipped while the game's NoLevelParticles flag is set. For any type other
 * than "Rain", emission is also skipped when the players it checks are all more than 1000 units
 * away.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using PeldaTix.Capsized.Weapons;

namespace PeldaTix.Capsized.Entities
{
    public class ParticleEmitter : Entity
    {
        CapsizedGame game;

        public ParticleEmitter(Engine engine,Vector2 Position, string type)
        {
            this.engine = engine;
            // The cast throws if the engine's Gamecode is not a CapsizedGame.
            game = (CapsizedGame)engine.Gamecode;
            this.type = type;

            StartPosition = Position;
            Classname = "ParticleEmitter";
            DefaultTextureName = "Misc\\particleemitter";
            MainTexture = engine.Content.Load<Texture2D>(DefaultTextureName);
            width = 50;
            height = 50;
            mass = 50;

            IsStatic = true;
            onlyDebug = true;
            additive = true;
            IgnoreGravity = true;
            IgnoreCollisions = true;
        }

        public override void Think()
        {
            if (game.NoLevelParticles == true)
            {
                return;
            }
            // Rain emitters skip the distance test and emit wherever the players are.
            if (type == "Rain")
            {
            }
            else
            {
                if (engine.ScreenCount == 1)
                {
                    if (Vector2.Distance(Body.Position, game.Player1Ent.Body.Position) > 1000)
                    {
                        return;
                    }
                }
                else
                {
                    // With more than one screen but no second player entity, no distance test
                    // runs, so the emitter emits every Think.
                    if (game.Player2Ent != null)
                    {
                        // Returns only when both players are beyond 1000 units; one nearby player
                        // is enough to keep emitting.
                        if ((Body.Position - game.Player2Ent.Body.Position).Length() > 1000 && Vector2.Distance(Body.Position, game.Player1Ent.Body.Position) > 1000)
                        {
                            return;
                        }
                    }
                }
            }
            ParticleËmitter();
        }
    }
}
