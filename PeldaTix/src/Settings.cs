/*
 * Declares the serializable settings record with its per-level progress entries and embedded key
 * bindings. It also declares the game mode enumeration and a log of timed, positioned text
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

namespace PeldaTix
{
    /// <summary>
    /// The game config is stored globally so therefore can be saved and reloaded from a file
    /// </summary>
    [Serializable]
    public struct GameConfig
    {
        /// <summary>
        /// One progress record per level, each a LevelInfo value.
        /// </summary>
        public LevelInfo[] LevelInfos;

        public bool FirstTime;
        public bool Soundtrack;
        public bool DeveloperMode;
        public bool TextureManage;
        public int GameDifficulty;
        public int ArcadeDifficulty;

        public bool NoStoryPoints;
        public int FragLimit;
        public int TimeLimit;
        public int BotNumber;
        public bool Hook;
        public bool WorldSpin;

        public bool GamePad;
        public bool GameLogging;
        public bool Fullscreen;

        public bool Demomode;
        public bool OpenCampaign;

        public int ResolutionSwitch;

        public bool COOP;

        public int SurvialEnemyType;

        public bool NoAutoWeaponSwitch;
        public bool NoCompass;

        /// <summary>
        /// Embedded by value, so the bindings are saved and loaded with the rest of the config.
        /// </summary>
        public Keybinds Keys;

        public int BotMatchesWon;
        public int DuelMatches;

        public int LanguageSwitch;

        /// <summary>
        /// Running totals kept across play sessions, as they live in the saved config.
        /// </summary>
        public int TotalDeaths;
        public int TotalEnemiesKilled;
        public double TotalHours;
    }
    /// <summary>
    /// Hopper.Pain checks for SURVIVAL before awarding score to player 1.
    /// </summary>
    public enum GameType
    {
        EDITOR,
        MAIN,
        SURVIVAL,
        DEATHMATCH,
        TIMETRIAL,
        DEMO,
        ARMLESS
    }
    [Serializable]
    public struct GameLogs
    {
        /// <summary>
        /// A reference field inside a struct: copying GameLogs copies only the reference, so both
        /// copies share one list.
        /// </summary>
        public List<Log> Logs;
    }
    [Serializable]
    public struct Log
    {
        public double seconds;
        public Vector2 position;
        public string info;
    }
    [Serializable]
    public struct LevelInfo
    {
        public string LevelName;
        public string LevelTitle;
        public Vector2 MapPosition;
        public int LevelNumber;
        /// <summary>
        /// Numbers of the levels linked to this one.
        /// </summary>
        public int[] ConnectedNumbers;

        public int TotalSecrets;
        public bool Beaten;
        public int LowestDeaths;
        public bool COOPBeaten;

        public bool BeatenAllEnemies;
        public bool BeatenNoShots;

        public double BestTime;
        public double BestTime2;
        public double BestTime3;

        public double BestStars;

        public string VideoName;

        public float SurvivalScore;
        public double TimeTrialTime;

        public double ArmlessTime;

        public bool Secret1;
        public bool Secret2;
        public bool Secret3;
        public bool Secret4;
    }
}
