/*
 * Holds the live game configuration, a default copy and an in-memory gameplay log. GameCfg is read
 * from a binary Content\Config.xfg, or from an XML Content\Config.cfg when the binary file is
 * absent, and saved back as binary. Every config save then totals per-level progress from
 * GameCfg.LevelInfos and pushes it to Steam user stats. Failures while loading or sending stats
 * are written as XML-serialized exception text to timestamped files under Content\Logs.
 * SetupDevice reads DefaultGameCfg, so LoadDefault has to run first for the key fallback to work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.CodeDom.Compiler;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using SteamManaged;
using PeldaTix.NewMenu;

namespace PeldaTix
{
    public class Config
    {
        public GameConfig GameCfg;
        public GameConfig DefaultGameCfg;
        public GameLogs Gamelog;

        public SteamWrapper steam;

        public Config(ScreenManager ScreenManager)
        {
            // Starts the gameplay log empty so AddLog can append straight away.
            Gamelog.Logs = new List<Log>();
        }

        /// <summary>
        /// Folds every LevelInfo into totals, bests and counts, then sends them all as Steam stats.
        /// Each double or float total is cast to int, so fractions are truncated.
        /// </summary>
        public void UpdateSteamStats()
        {
            float allstars = 0;
            int bestStars = 0;
            float survivalscore = 0;
            double trialchasm = 0;
            double trialhighlands = 0;
            double trialruins = 0;
            double armlessTime = 0;

            int totalSecrets = 0;
            int levelBeatenNoShots = 0;
            int levelsBeatenALL = 0;
            int levelBeatenCoop = 0;
            int levelBeatenNoDeaths = 0;
            int levelBeatenAllEnemies = 0;

            foreach (LevelInfo inf in GameCfg.LevelInfos)
            {
                int secrets = 0;
                if (inf.Secret1)
                    secrets++;
                if (inf.Secret2)
                    secrets++;
                if (inf.Secret3)
                    secrets++;
                if (inf.Secret4)
                    secrets++;
                totalSecrets += secrets;

                // BestStars is counted in half-stars, so a level with 7 adds 3.5 stars. The sum is
                // truncated only once, when it is sent as TotalStars.
                allstars += (float)(inf.BestStars / 2.0f);
                // BestStars is cast to int before halving, and the result is truncated again: 7
                // gives 3.5, which becomes 3. The highest such value over all levels becomes
                // BestStarCount.
                if (((int)((int)inf.BestStars / 2.0f)) > bestStars)
                    bestStars = (int)((int)inf.BestStars / 2.0f);
                if (inf.Beaten)
                {
                    levelsBeatenALL++;
                    // A beaten level counts toward LevelsBeatenNoDeaths only when LowestDeaths is
                    // exactly 1.
                    if (inf.LowestDeaths == 1)
                        levelBeatenNoDeaths++;
                    if (inf.COOPBeaten)
                        levelBeatenCoop++;
                    if (inf.BeatenAllEnemies)
                        levelBeatenAllEnemies++;
                    if (inf.BeatenNoShots)
                        levelBeatenNoShots++;
                }
                // Zero marks a level with no armless record. The smallest non-zero time wins:
                // levels with 0, 45 and 30 give 30.
                if (inf.ArmlessTime != 0)
                {
                    if (armlessTime == 0 || armlessTime > inf.ArmlessTime)
                    {
                        armlessTime = inf.ArmlessTime;
                    }
                }


                if (inf.SurvivalScore > survivalscore)
                {
                    survivalscore = inf.SurvivalScore;
                }

                // Levels 5, 9 and 7 supply the three time-trial stats. If a number appears more
                // than once, the last entry wins; if it is missing, the stat is sent as 0.
                if (inf.LevelNumber == 5)
                {
                    trialchasm = inf.TimeTrialTime;
                }
                else if (inf.LevelNumber == 9)
                {
                    trialhighlands = inf.TimeTrialTime;
                }
                else if (inf.LevelNumber == 7)
                {
                    trialruins = inf.TimeTrialTime;
                }
            }

            // The steam field has to be set before this runs. Any exception here, including a null
            // steam reference, is caught and written to a log file rather than passed to the
            // caller.
            try
            {
                steam.GetUserStats().SetStat("totalEnemiesKilled", GameCfg.TotalEnemiesKilled);
                steam.GetUserStats().SetStat("TotalStars", (int)allstars);

                steam.GetUserStats().SetStat("BestStarCount", bestStars);
                steam.GetUserStats().SetStat("TotalSecrets", totalSecrets);
                steam.GetUserStats().SetStat("SurvivalScore", (int)survivalscore);
                steam.GetUserStats().SetStat("LevelsBeaten", levelsBeatenALL);
                steam.GetUserStats().SetStat("LevelsBeatenNoDeaths", levelBeatenNoDeaths);
                steam.GetUserStats().SetStat("BotMatchesWon", GameCfg.BotMatchesWon);
                steam.GetUserStats().SetStat("DuelMatches", GameCfg.DuelMatches);
                steam.GetUserStats().SetStat("BestArmlessTime", (int)armlessTime);

                steam.GetUserStats().SetStat("TrialChasm", (int)trialchasm);
                steam.GetUserStats().SetStat("TrialHighlands", (int)trialhighlands);
                steam.GetUserStats().SetStat("TrialRuins", (int)trialruins);
                steam.GetUserStats().SetStat("LevelsBeatenCOOP", levelBeatenCoop);
                steam.GetUserStats().SetStat("LevelsBeatenAllEnemies", levelBeatenAllEnemies);
                steam.GetUserStats().SetStat("LevelsBeatenNoShots", levelBeatenNoShots);

            }
            catch (Exception e)
            {
                // Only the current millisecond (0 to 999) makes the name unique, so a later error
                // that lands on the same millisecond value replaces the earlier file. Content\Logs
                // must exist, or File.Open throws from inside this catch block.
                string file = "Content\\Logs\\SteamStatsError_" + DateTime.Now.Millisecond.ToString() + ".log";

                FileInfo theSourceFile = new FileInfo(file);
                // FileInfo.Delete does nothing when the file is missing. Deleting first stops
                // OpenOrCreate from leaving stale bytes after a shorter write.
                theSourceFile.Delete();

                FileStream fs = System.IO.File.Open(file, FileMode.OpenOrCreate);

                XmlSerializer serializer = new XmlSerializer(typeof(string));
                serializer.Serialize(fs, e.ToString());

                fs.Close();
            }

        }


        /// <summary>
        /// Stats are always rebuilt from GameCfg, so saving them is the same as updating them.
        /// </summary>
        public void SaveSteamStats()
        {
            UpdateSteamStats();
        }

        /// <summary>
        /// Loads the saved configuration, logging any failure to a file, so GameCfg keeps its
        /// previous value if loading throws. It then checks that the Fire1 binding is usable.
        /// </summary>
        public void SetupDevice()
        {
            try
            {
                LoadGame();
            }
            catch (Exception e)
            {
                string file = "Content\\Logs\\LoadingGameError_" + DateTime.Now.Millisecond.ToString() + ".log";

                FileInfo theSourceFile = new FileInfo(file);
                theSourceFile.Delete();

                FileStream fs = System.IO.File.Open(file, FileMode.OpenOrCreate);

                XmlSerializer serializer = new XmlSerializer(typeof(string));
                serializer.Serialize(fs, e.ToString());

                fs.Close();
            }

            // Fire1 counts as unbound only when it has no key and none of the mouse buttons or
            // wheel directions. In that case the whole Keys set, not just Fire1, is replaced by
            // DefaultGameCfg's keys.
            if (GameCfg.Keys.Fire1.Key == Keys.None && GameCfg.Keys.Fire1.isLeftMouse == false && GameCfg.Keys.Fire1.isRightMouse == false &&
                GameCfg.Keys.Fire1.isWheeldown == false && GameCfg.Keys.Fire1.isWheelup == false && GameCfg.Keys.Fire1.isMiddleMouse == false)
            {
                // invalid key configuration, restore the default keys
                GameCfg.Keys = DefaultGameCfg.Keys;
            }

        }

        void GetDevice(IAsyncResult result)
        {
        }

        /// <summary>
        /// Reads the binary defaults file and stores the result in both GameCfg and DefaultGameCfg.
        /// </summary>
        public void LoadDefault()
        {
            FileStream fs = System.IO.File.Open("Content\\Default.xfg", FileMode.OpenOrCreate, FileAccess.Read);
            IFormatter formatter = new BinaryFormatter();
            GameCfg = (GameConfig)formatter.Deserialize(fs); ;
            fs.Close();
            DefaultGameCfg = GameCfg;
        }

        // Loads the games configuration file.
        public void LoadGame()
        {
            string file;
            string fileXML = "";

            file = Path.Combine("Content", "Config.xfg");

            fileXML = Path.Combine("Content", "Config.cfg");

            // The binary file takes priority. When it is missing, the XML file is read if present;
            // when neither exists, GameCfg is left unchanged.
            if (!System.IO.File.Exists(file))
            {
                if (System.IO.File.Exists(fileXML))
                {
                    FileStream fsXML = System.IO.File.Open(fileXML, FileMode.Open, FileAccess.Read);
                    XmlSerializer ser = new XmlSerializer(typeof(GameConfig));
                    GameCfg = (GameConfig)ser.Deserialize(fsXML);
                    fsXML.Close();
                }
                return;
            }

            FileStream fs = System.IO.File.Open(file, FileMode.Open, FileAccess.Read);
            IFormatter formatter = new BinaryFormatter();

            GameCfg = (GameConfig)formatter.Deserialize(fs); ;

            fs.Close();
        }

        public void Update()
        {
        }

        //Saves the configuration file to Content\Config.xfg
        public void RequestSaveConfig()
        {
            // Deleting first means a shorter serialization cannot leave trailing bytes from an
            // older, longer file.
            FileInfo theSourceFile = new FileInfo("Content\\Config.xfg");
            theSourceFile.Delete();


            FileStream fs = System.IO.File.Open("Content\\Config.xfg", FileMode.OpenOrCreate);

            IFormatter formatter = new BinaryFormatter();

            formatter.Serialize(fs, GameCfg);

            fs.Close();
            // Every config save also pushes the current totals to Steam.
            UpdateSteamStats();
        }


        /// <summary>
        /// Writes the current GameCfg as the new defaults file. DefaultGameCfg in memory is not
        /// changed until LoadDefault runs again.
        /// </summary>
        public void RequestSaveDefault()
        {
            FileInfo theSourceFile = new FileInfo("Content\\Default.xfg");
            theSourceFile.Delete();


            FileStream fs = System.IO.File.Open("Content\\Default.xfg", FileMode.OpenOrCreate);

            IFormatter formatter = new BinaryFormatter();

            formatter.Serialize(fs, GameCfg);

            fs.Close();
        }

        public void SaveLog(string levelname)
        {
            // The file name is the level name plus the current millisecond, so names can repeat
            // and an older log is then replaced.
            string file = "Content\\Logs\\" + levelname + "_" + DateTime.Now.Millisecond.ToString() + ".log";

            FileInfo theSourceFile = new FileInfo(file);
            theSourceFile.Delete();

            FileStream fs = System.IO.File.Open(file, FileMode.OpenOrCreate);

            XmlSerializer serializer = new XmlSerializer(typeof(GameLogs));
            serializer.Serialize(fs, Gamelog);

            fs.Close();

            // Clears the log after writing so the next level's entries start fresh.
            Gamelog.Logs = new List<Log>();
        }

        public void LoadLog(string logfile)
        {
            // A missing file leaves the current log in place. Otherwise the whole Gamelog is
            // replaced by the file's contents.
            if (!File.Exists(logfile))
            {
                return;
            }
            FileStream fs = System.IO.File.Open(logfile, FileMode.Open, FileAccess.Read);

            XmlSerializer serializer = new XmlSerializer(typeof(GameLogs));
            Gamelog = (GameLogs)serializer.Deserialize(fs);

            fs.Close();
        }

        /// <summary>
        /// Appends one timed, positioned entry that the next SaveLog will write out.
        /// </summary>
        public void AddLog(Vector2 Position, double Time, string Info)
        {
            Log log = new Log();
            log.seconds = Time;
            log.info = Info;
            log.position = Position;
            Gamelog.Logs.Add(log);
        }
    }
}
