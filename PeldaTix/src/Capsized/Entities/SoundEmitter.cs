/*
 * Static marker entity with onlyDebug set and collisions and gravity ignored. It runs its sound
 * only while a player is near. Each Think returns early when every checked player is more than
 * 1000 units away, and for SlimePit and Drips it also stops and drops MainSound immediately.
 * Otherwise it calls the inherited SoundEmitter().
 */
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using PeldaTix.XNA;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;

namespace PeldaTix.Capsized.Entities
{
    public class SoundEmitter : Entity
    {
        #region setup
        CapsizedGame game;
        public SoundEmitter(Engine engine, Vector2 Position,string type)
        {
            this.engine = engine;
            game = (CapsizedGame)engine.Gamecode;
            this.type = type;
            StartPosition = Position;
            Classname = "SoundEmitter";
            DefaultTextureName = @"Misc\particleemitter";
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
        #endregion
        #region Entity methods

        public override void Think()
        {
                // With one screen only Player1 counts. Otherwise both players must be more than
                // 1000 units away to skip.
                if (engine.ScreenCount == 1)
                {
                    if ((Body.Position-game.Player1Ent.Body.Position).Length() > 1000)
                    {
                        if (type == "SlimePit" || type == "Drips")
                        {
                            if (MainSound != null)
                            {
                                MainSound.Stop(AudioStopOptions.Immediate);
                                // Setting MainSound to null after stopping it means the null check
                                // skips it on later out-of-range calls. Other types keep their
                                // sound object while out of range.
                                MainSound = null;
                            }

                        }
                        return;
                    }
                }
                else
                {
                    // With more than one screen and a null Player2Ent, no distance check is made
                    // and SoundEmitter() always runs.
                    if (game.Player2Ent != null)
                    {
                        if ((Body.Position - game.Player2Ent.Body.Position).Length() > 1000 && ( Body.Position- game.Player1Ent.Body.Position).Length() > 1000)
                        {
                            if (type == "SlimePit" || type == "Drips")
                            {
                                if (MainSound != null)
                                {
                                    MainSound.Stop(AudioStopOptions.Immediate);
                                    MainSound = null;

                                }

                            }
                            return;
                        }
                    }
                }
                SoundEmitter();
        }
        #endregion
    }
}
