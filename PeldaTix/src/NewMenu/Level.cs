/*
 * Holds the data for one entry on a level-selection map: its map position, number, file and
 * display names, and the numbers of the levels linked to it. Links arrive only as numbers in
 * ConnectedNumbers; Connected starts empty and is not filled here.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using PeldaTix.XNA;
using Microsoft.Xna.Framework.Content;

namespace PeldaTix.NewMenu
{
    public class Level
    {
        public Vector2 MapPosition;
        /// <summary>
        /// Starts empty; the constructor does not turn ConnectedNumbers into Level references.
        /// </summary>
        public List<Level> Connected = new List<Level>();
        public string LevelName;
        public string Title;
        public int LevelNumber;
        public float textwidth;
        public int[] ConnectedNumbers;
        public bool Beaten;
        public bool Access;
        public float scale;
        public int alpha;

        public Level(Vector2 MapPosition, int LevelNumber, string LevelName, string Title, int[] ConnectedNumbers)
        {
            this.MapPosition = MapPosition;
            this.LevelNumber = LevelNumber;
            this.LevelName = LevelName;

            // A title of "DUES" is stored as "DEUS"; every other title is kept as given.
            if (Title == "DUES")
                Title = "DEUS";

            this.Title = Title;
            this.ConnectedNumbers = ConnectedNumbers;
            // A new level starts neither beaten nor accessible, at scale 1 and alpha 0.
            Beaten = false;
            Access = false;
            scale = 1.0f;
            alpha = 0;
        }
    }
}
