/*
 * Converts between the running engine's level state and LevelData, an XML-serialized record kept
 * as Content\<name>.lvl. LoadLevel reads a level file, or the last in-memory checkpoint, plus an
 * optional collision file. ProcessLevel then builds a Brush for every saved brush and starts a
 * background thread that loads brush textures. It also copies level settings and checkpoint
 * counters into engine.Gamecode and adds entities. SaveLevel goes the other way, collecting
 * Gamecode settings, entity positions and brush properties into a new LevelData, which
 * SaveLevelFile writes as XML. The engine field is set only by LoadLevel, so saving and texture
 * loading depend on a load having run on the same instance first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
namespace PeldaTix
{
    public class Levels
    {

        /// <summary>
        /// Set by LoadLevel and read by SaveLevel, LoadBrushTexture and LoadBrushTextures; the
        /// engine parameters of the other methods do not update it.
        /// </summary>
        Engine engine;
        /// <summary>
        /// Scratch slot for the texture LoadBrushTexture is about to assign; it is cleared after
        /// each brush so the next brush cannot pick up a stale texture.
        /// </summary>
        Texture2D brushtexture;
        /// <summary>
        /// Scratch reference to the brush most recently built by ProcessLevel or
        /// ProcessCollisionBrushes before it is added to engine.Brushes.
        /// </summary>
        Brush Tempbrush;
        public Levels()
        {

        }

        /// <summary>
        /// Builds a LevelData snapshot of the current level from engine.Gamecode, engine.Entities
        /// and engine.Brushes; nothing is written to disk here.
        /// </summary>
        public LevelData SaveLevel()
        {
            // Shared write index, first for the entity array and then, after being reset, for the
            // brush array.
            int i = 0;

            LevelData level = new LevelData();

            level.levelname = engine.Gamecode.levelname;

            level.track = engine.Gamecode.soundtrack;

            level.number = engine.Gamecode.levelnumber;

            level.height = engine.Gamecode.levelheight;

            level.width = engine.Gamecode.levelwidth;

            level.ambientlight = engine.Gamecode.ambientlight;

            level.jetpackrecharge = engine.Gamecode.jetpackrecharge;

            level.CollisionFile = engine.Gamecode.CollisionFile;

            level.ambientsound = engine.Gamecode.ambientsound;

            level.levelobjective = engine.Gamecode.levelobjective;

            level.levelobjective2 = engine.Gamecode.levelobjective2;

            level.FlashLight = engine.Gamecode.FlashLight;

            level.WorldGravity = engine.Gamecode.WorldGravity;

            // Both arrays are sized to the full engine lists; entities skipped below leave
            // default-valued slots at the end of level.Entities.
            level.Brushes = new BrushData[engine.Brushes.Count];

            level.Entities = new EntData[engine.Entities.Count];

            level.checkpoint = engine.Gamecode.checkpoint;

            // Player progress (fuel, ammo, elapsed time, collected counts) is stored only for
            // checkpoint saves; ProcessLevel restores these same fields under the same flag.
            if (engine.Gamecode.checkpoint)
            {

                level.fuel = engine.Gamecode.fuel;

                level.seconds = engine.Gamecode.gametime.TotalSeconds;

                level.ammo2 = engine.Gamecode.ammo2;
                level.ammo3 = engine.Gamecode.ammo3;
                level.ammo4 = engine.Gamecode.ammo4;
                level.ammo5 = engine.Gamecode.ammo5;
                level.ammo6 = engine.Gamecode.ammo6;

                level.currentKills = engine.Gamecode.currentKills;
                level.shippartsGot = engine.Gamecode.shippartsGot;
                level.shipmatesGot = engine.Gamecode.shipmatesGot;
                level.brainsGot = engine.Gamecode.brainsGot;
                level.supplycratesGot = engine.Gamecode.supplycratesGot;
                level.tribalsGot = engine.Gamecode.tribalsGot;
                level.priestsGot = engine.Gamecode.priestsGot;
            }

            foreach (Entity ent in engine.Entities)
            {
                // Lights, projectiles, gibs and debris are not written to the level.
                if (ent.Classname == "Light" || ent.Classname == "Projectile" || ent.Classname == "Gib" || ent.Classname == "Debris"
                    )
                { }
                else
                {
                    level.Entities[i].x = ent.Body.Position.X;
                    level.Entities[i].y = ent.Body.Position.Y;
                    level.Entities[i].type = ent.type;
                    level.Entities[i].type2 = ent.type2;
                    level.Entities[i].Classname = ent.Classname;

                    if (ent.Body.Rotation < 0.1 || ent.Body.Rotation > 0.1)
                    {
                        level.Entities[i].rotation = ent.Body.Rotation;
                    }

                    i++;

                }
            }

            i = 0;

            foreach (Brush brush in engine.Brushes)
            {
                if (level.Brushes[i].solid != 1 || level.Brushes[i].movable != 0)
                {
                    // The saved position is the top-left corner, taken from the body's centre; for
                    // example a centre of (100, 50) with width 40 and height 20 stores x = 80, y =
                    // 40.
                    level.Brushes[i].x = brush.Body.Position.X - (brush.width / 2);
                    level.Brushes[i].y = brush.Body.Position.Y - (brush.height / 2);
                    level.Brushes[i].MoveTo = brush.MoveTo;

                    // An all-zero colour is replaced on the live brush with opaque white before
                    // saving, the same default LoadBrushTexture applies.
                    if (brush.color == Vector4.Zero)
                    {
                        brush.color = new Vector4(1, 1, 1, 1);
                    }

                    // Alpha above 0.9 is rounded up to fully opaque, so 0.95 is saved as 1.
                    if (brush.color.W > 0.9)
                    {
                        brush.color.W = 1;
                    }

                    level.Brushes[i].color = brush.color;
                    level.Brushes[i].width = brush.width;
                    level.Brushes[i].height = brush.height;

                    if (brush.Texture != null && brush.Texture.Name != null)
                    {

                        // Placeholder textures are saved with a null name; on load a null name
                        // gives the white texture in the editor. This also clears the name on the
                        // live texture object.
                        if (brush.Texture.Name.Contains("_white") || brush.Texture.Name.Contains("blank"))
                        { brush.Texture.Name = null; }

                        level.Brushes[i].Texture = brush.Texture.Name;
                    }

                    level.Brushes[i].staticview_y = brush.staticview_y;
                    level.Brushes[i].staticview_x = brush.staticview_x;
                    level.Brushes[i].rotation = brush.Body.Rotation;
                    level.Brushes[i].solid = brush.solid;
                    level.Brushes[i].movable = brush.movable;
                    level.Brushes[i].mass = brush.mass;
                    level.Brushes[i].health = brush.health;
                    level.Brushes[i].tiled = brush.tiled;
                    level.Brushes[i].ignoregravity = brush.ignoregravity;
                    level.Brushes[i].RestitutionCoefficient = brush.RestitutionCoefficient;
                    level.Brushes[i].attachedtoworld = brush.attachedtoworld;
                    level.Brushes[i].norotate = brush.norotate;
                    level.Brushes[i].texturegeom = brush.texturegeom;
                    level.Brushes[i].foreground = brush.foreground;
                    level.Brushes[i].water = brush.water;
                    level.Brushes[i].hurt = brush.hurt;
                    level.Brushes[i].light = brush.light;
                    level.Brushes[i].push = brush.push;
                    level.Brushes[i].JointPosition = brush.JointPosition;
                    level.Brushes[i].type = brush.type;
                    level.Brushes[i].collisiontype = brush.collisiontype;
                    level.Brushes[i].TextureOffsetSpeed = brush.TextureOffsetSpeed;
                    

                    i++;
                }

            }

            return level;
        }

        /// <summary>
        /// Writes SaveLevel's result as XML to Content\&lt;name&gt;.lvl. SaveLevel uses the engine
        /// field, not this parameter.
        /// </summary>
        public void SaveLevelFile(Engine engine, string name)
        {
            FileInfo level =
        new FileInfo(Path.Combine("Content", name + ".lvl"));

            // FileMode.OpenOrCreate does not truncate, so the old file is removed first; otherwise
            // a shorter XML document would leave the tail of the previous one behind.
            level.Delete();

            string path = "Content\\" + name + ".lvl";

            FileStream writer = File.Open(path, FileMode.OpenOrCreate);


            XmlSerializer xSerializer = new
            XmlSerializer(typeof(LevelData));

            // Use the Serialize method to write all these objects to the file 
            // as XML in one go.


            xSerializer.Serialize(writer, SaveLevel());

            // Make sure you always close the writer when you're done with it. 
            writer.Close();

        }

        /// <summary>
        /// Loads and assigns the texture for one brush. If the brush is memory-managed and marked
        /// OffScreen, or has no name outside the editor, nothing is loaded and its Texture is left
        /// as it was. Any load failure falls back to the _notfound texture.
        /// </summary>
        public void LoadBrushTexture(Brush Brush)
        {
            try
            {
                if (Brush.TextureName == null)
                {
                    // A brush with no texture name gets the white texture only in the editor. In
                    // other modes its Texture is left unchanged.
                    if (engine.gametype == GameType.EDITOR)
                    {
                        brushtexture = engine.LevelContent.Load<Texture2D>("Brushes\\_white");
                    }
                }
                else
                {
                    // Loading is skipped only when both flags are set, which LoadBrushTextures
                    // arranges for managed brushes far from the start position.
                    if (!Brush.MemoryManage || !Brush.OffScreen)
                    {
                        brushtexture = engine.LevelContent.LoadContentExclusive<Texture2D>("Brushes\\" + Brush.TextureName);
                    }

                    if (engine.Config.DeveloperMode)
                    {
                        engine.LoadingStatus2 = Brush.TextureName;
                    }

                }
            }
            catch
            {
                brushtexture = engine.LevelContent.Load<Texture2D>("Brushes\\_notfound");
            }


            if (Brush.color == Vector4.Zero)
            {
                Brush.color = new Vector4(1, 1, 1, 1);
            }
            if (brushtexture != null)
            {
                Brush.Texture = brushtexture;
                Brush.Texture.Name = Brush.TextureName;

            }

            // Cleared so the next call starts with no texture and does not reuse this brush's
            // texture.
            brushtexture = null;
        }

        /// <summary>
        /// Runs on the background thread started by ProcessLevel. It marks distant memory-managed
        /// brushes OffScreen and loads textures for every brush not flagged texturegeom. Those
        /// brushes were already loaded synchronously when they were created.
        /// </summary>
        public void LoadBrushTextures(Vector2 StartPosition)
        {
            for (int i = 0; i < engine.Brushes.Count; i++)
            {
                // For example, with TextureUnload 2000 and a start at (0, 0), a managed brush at
                // (3000, 0) is 3000 away, so it is marked OffScreen and gets no texture now.
                if (engine.ScreenManager.LoadSaveConfig.GameCfg.TextureManage && engine.Brushes[i].MemoryManage)
                {
                    Vector2 pos = new Vector2(engine.Brushes[i].x, engine.Brushes[i].y);
                    if (Vector2.Distance(pos, StartPosition) > engine.TextureUnload)
                    {
                        engine.Brushes[i].OffScreen = true;
                    }
                }

                if (! engine.Brushes[i].texturegeom)
                {
                    LoadBrushTexture(engine.Brushes[i]);
                }

            }
            if (engine.Config.DeveloperMode)
            {
                engine.LoadingStatus2 = "Done";
            }
        }

        /// <summary>
        /// Adds only the solid, immovable brushes (solid 1, movable 0) from a collision file to
        /// engine.Brushes. This is the same combination SaveLevel tests on each brush slot.
        /// </summary>
        public void ProcessCollisionBrushes(Engine engine, LevelData level)
        {
            for (int i = 0; i < level.Brushes.Length; i++)
            {
                if (level.Brushes[i].solid == 1 && level.Brushes[i].movable == 0)
                {


                    {
                        Tempbrush = new Brush(level.Brushes[i].Texture, null, level.Brushes[i].width, level.Brushes[i].height, level.Brushes[i].x, level.Brushes[i].y, level.Brushes[i].color,
   level.Brushes[i].solid, level.Brushes[i].staticview_y, level.Brushes[i].staticview_x, level.Brushes[i].movable, level.Brushes[i].mass, level.Brushes[i].MoveTo,
   level.Brushes[i].rotation, level.Brushes[i].health, level.Brushes[i].tiled, level.Brushes[i].ignoregravity, level.Brushes[i].RestitutionCoefficient,
   level.Brushes[i].attachedtoworld, level.Brushes[i].norotate, level.Brushes[i].texturegeom, level.Brushes[i].foreground, level.Brushes[i].water, level.Brushes[i].hurt, level.Brushes[i].TextureOffsetSpeed,
       level.Brushes[i].light, level.Brushes[i].push, level.Brushes[i].JointPosition, level.Brushes[i].type, level.Brushes[i].collisiontype, level.Brushes[i].memorymanage

   );


                        // texturegeom brushes get their texture immediately rather than from the
                        // background loader.
                        if (level.Brushes[i].texturegeom)
                        {
                            LoadBrushTexture(Tempbrush);
                        }


                    }

                    engine.Brushes.Add(Tempbrush);
                }

            }
        }

        /// <summary>
        /// Builds a Brush for each saved brush, hands texture loading to a new thread, then copies
        /// level settings into engine.Gamecode and finally adds the entities.
        /// </summary>
        public void ProcessLevel(Engine engine, string name, LevelData level)
        {
            

            for (int i = 0; i < level.Brushes.Length; i++)
            {
               

                 
                    {

                        Tempbrush = new Brush(level.Brushes[i].Texture, null, level.Brushes[i].width, level.Brushes[i].height, level.Brushes[i].x, level.Brushes[i].y, level.Brushes[i].color,
    level.Brushes[i].solid, level.Brushes[i].staticview_y, level.Brushes[i].staticview_x, level.Brushes[i].movable, level.Brushes[i].mass, level.Brushes[i].MoveTo,
    level.Brushes[i].rotation, level.Brushes[i].health, level.Brushes[i].tiled, level.Brushes[i].ignoregravity, level.Brushes[i].RestitutionCoefficient,
    level.Brushes[i].attachedtoworld, level.Brushes[i].norotate, level.Brushes[i].texturegeom, level.Brushes[i].foreground, level.Brushes[i].water, level.Brushes[i].hurt, level.Brushes[i].TextureOffsetSpeed,
        level.Brushes[i].light, level.Brushes[i].push, level.Brushes[i].JointPosition, level.Brushes[i].type, level.Brushes[i].collisiontype, level.Brushes[i].memorymanage

    );


                        if (level.Brushes[i].texturegeom)
                        {
                            LoadBrushTexture(Tempbrush);
                        }


                    }

                    engine.Brushes.Add(Tempbrush);
                




            }

            // The thread works on engine.Brushes while this method continues setting up Gamecode
            // and entities, and while LoadLevel may add collision brushes.
            ThreadStart brushtextureloading = delegate
               {
                   LoadBrushTextures(level.camerastart);
               };


            engine.ScreenManager.brushtextureloadThread = new System.Threading.Thread(brushtextureloading);
            engine.ScreenManager.brushtextureloadThread.Start();

            engine.Gamecode.levelname = level.levelname;
            engine.Gamecode.levelnumber = level.number;
            engine.Gamecode.levelheight = level.height;
            engine.Gamecode.levelwidth = level.width;

            engine.Gamecode.soundtrack = level.track;

            engine.Gamecode.ambientlight = level.ambientlight;
            engine.Gamecode.jetpackrecharge = level.jetpackrecharge;

            engine.Gamecode.CollisionFile = level.CollisionFile;
            engine.Gamecode.FlashLight = level.FlashLight;
            engine.Gamecode.WorldGravity = level.WorldGravity;

            engine.Gamecode.ambientsound = level.ambientsound;
            engine.Gamecode.levelobjective = level.levelobjective;
            engine.Gamecode.levelobjective2 = level.levelobjective2;
            engine.Gamecode.levelwidth = level.width;

            // The total count of bodies to create, entities plus brushes from this file;
            // collision-file brushes are not counted.
            engine.bodiesToLoad = level.Entities.Length + level.Brushes.Length;

            engine.Gamecode.checkpoint = level.checkpoint;

            if (level.checkpoint)
            {
                engine.Gamecode.fuel = level.fuel;
                engine.Gamecode.ammo2 = level.ammo2;
                engine.Gamecode.ammo3 = level.ammo3;
                engine.Gamecode.ammo4 = level.ammo4;
                engine.Gamecode.ammo5 = level.ammo5;
                engine.Gamecode.ammo6 = level.ammo6;

                engine.Gamecode.gametime = TimeSpan.FromSeconds(level.seconds);

                engine.Gamecode.enemycount = level.currentKills;
                engine.Gamecode.currentKills = level.currentKills;

                // For each collectable, the Needed counter is set equal to the saved Got count.
                engine.Gamecode.shippartsNeeded = level.shippartsGot;
                engine.Gamecode.shippartsGot = level.shippartsGot;
                engine.Gamecode.shipmatesNeeded = level.shipmatesGot;
                engine.Gamecode.shipmatesGot = level.shipmatesGot;
                engine.Gamecode.brainsNeeded = level.brainsGot;
                engine.Gamecode.brainsGot = level.brainsGot;
                engine.Gamecode.supplycratesGot = level.supplycratesGot;
                engine.Gamecode.supplycratesNeeded = level.supplycratesGot;
                engine.Gamecode.tribalsNeeded = level.tribalsGot;
                engine.Gamecode.tribalsGot = level.tribalsGot;
                engine.Gamecode.priestsNeeded = level.priestsGot;
                engine.Gamecode.priestsGot = level.priestsGot;

                engine.Gamecode.heavyguardsNeeded = level.heavyguardsGot;
                engine.Gamecode.heavyguardsGot = level.heavyguardsGot;
                engine.Gamecode.priestsGot = level.priestsGot;
            }

            // Entities are added last, after all level settings and checkpoint values are in
            // place.
            engine.Gamecode.AddEntities(level);

        }

        /// <summary>
        /// Entry point for loading. The name "Checkpoint" restores the snapshot held in
        /// ScreenManager.LastCheckpoint; any other name reads Content\&lt;name&gt;.lvl and, if
        /// CollisionFile is set, that file too. Exceptions from opening or deserializing are not
        /// caught here.
        /// </summary>
        public void LoadLevel(Engine engine, string name)
        {
            // Must run before ProcessLevel, because LoadBrushTexture and the texture thread read
            // this field.
            this.engine = engine;

            LevelData levelmap = new LevelData();
            LevelData collisionfile = new LevelData();

            // Checkpoints come from memory, so no collision file is read in this branch.
            if (name == "Checkpoint")
            {
                levelmap = engine.ScreenManager.LastCheckpoint;
            }
            else
            {
                FileStream reader = File.Open("Content\\" + name + ".lvl", FileMode.OpenOrCreate, FileAccess.Read);

                XmlSerializer xSerializer = new XmlSerializer(typeof(LevelData));
                levelmap = (LevelData)xSerializer.Deserialize(reader);

                reader.Close();



                if (levelmap.CollisionFile != null && levelmap.CollisionFile != "")
                {
                    reader = File.Open("Content\\" + levelmap.CollisionFile + ".lvl", FileMode.OpenOrCreate, FileAccess.Read);

                    xSerializer = new XmlSerializer(typeof(LevelData));
                    collisionfile = (LevelData)xSerializer.Deserialize(reader);

                    reader.Close();
                }
            }

            ProcessLevel(engine, name, levelmap);

            // Collision brushes are added after the main level and never in the editor.
            if (engine.gametype != GameType.EDITOR && levelmap.CollisionFile != null && levelmap.CollisionFile != "")
            {
                ProcessCollisionBrushes(engine, collisionfile);
            }

        }
    }
}
