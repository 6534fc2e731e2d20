/*
 * Plays background music through MediaPlayer, one song at a time. LoadSong and LoadRandomSong set
 * the track and clear songstarted, and the next Update starts it once. When the active song
 * changes after playback has begun and the player has stopped, a random track is loaded, which
 * keeps music playing in a chain. Load and play exceptions are written as an XML-serialized string
 * to a log file under Content\Logs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PeldaTix
{
    public class Soundtrack
    {
        Song track;
        /// <summary>
        /// False from the moment a track is loaded until Update has tried to play it; CheckSong
        /// acts only once it is true.
        /// </summary>
        bool songstarted;
        PeldaTix.NewMenu.ScreenManager ScreenManager;
        public string Name;

        public Soundtrack(PeldaTix.NewMenu.ScreenManager ScreenManager)
        {
            this.ScreenManager = ScreenManager;
            // The handler stays subscribed to the static MediaPlayer event for as long as this
            // object exists.
            MediaPlayer.ActiveSongChanged +=new EventHandler(this.CheckSong);
        }

        public void LoadSong(string newName)
        {
            try
            {
                // Asking for the song already named does nothing, so the current track is not
                // reloaded or restarted.
                if (this.Name == newName)
                    return;
                this.Name = newName;

                track = ScreenManager.ContentManager.Load<Song>("Music\\"+newName);

                // Repeat is turned off so the song ends, which lets CheckSong pick the next track.
                MediaPlayer.IsRepeating = false;
                songstarted = false;
            }
            catch (System.Exception ex)
            {
                // The log file name includes the current millisecond (0–999); any file with that
                // name is deleted before the new one is written.
                string LoadSongError = "Content\\Logs\\" + "LoadSongError" + "Error_" + (DateTime.Now.Millisecond).ToString() + ".log";

                System.IO.FileInfo fi = new System.IO.FileInfo(LoadSongError);
                fi.Delete();
                System.IO.FileStream fs = System.IO.File.Open(LoadSongError, System.IO.FileMode.OpenOrCreate);
                System.Xml.Serialization.XmlSerializer writer = new System.Xml.Serialization.XmlSerializer (typeof(String));
                writer.Serialize(fs, ex.ToString());
                fs.Close();
            }
        }

        /// <summary>
        /// Picks one of ten track names with 10% chance each and loads it; Update then plays it.
        /// </summary>
        public void LoadRandomSong()
        {
            System.Random rand = new Random();
            double tracknum = rand.NextDouble();
            if (tracknum < 0.1)
                this.Name = "track1";
            else if (tracknum < 0.2)
                this.Name = "track2";
            else if (tracknum < 0.3)
                this.Name = "track3";
            else if (tracknum < 0.4)
                this.Name = "track4";
            else if (tracknum < 0.5)
                this.Name = "track5";
            else if (tracknum < 0.6)
                this.Name = "track6";
            else if (tracknum < 0.7)
                this.Name = "track7";
            else if (tracknum < 0.8)
                this.Name = "track8";
            else if (tracknum < 0.9)
                this.Name = "track9";
            else
                this.Name = "track11";

            track = ScreenManager.ContentManager.Load<Song>("Music\\" + Name);

            MediaPlayer.IsRepeating = false;
            songstarted = false;
        }

        void CheckSong(object sender, EventArgs e)
        {
            // Reacts only after playback has begun and the player has stopped, so changes while a
            // song is still loading are ignored.
            if (songstarted)
                if (MediaPlayer.State == MediaState.Stopped)
                    LoadRandomSong();
        }

        public void Update(GameTime gameTime)
        {
            // songstarted is set even when Play throws, so a track that fails to play is not
            // retried every frame.
            if (songstarted == false && track != null)
            {
                try
                {
                    MediaPlayer.Play(track);
                }
                catch (System.Exception ex)
                {
                    string PlaySongError = "Content\\Logs\\" + "PlaySong" + "Error_" + (DateTime.Now.Millisecond).ToString() + ".log";

                    System.IO.FileInfo fi = new System.IO.FileInfo(PlaySongError);
                    fi.Delete();
                    System.IO.FileStream fs = System.IO.File.Open(PlaySongError, System.IO.FileMode.OpenOrCreate);
                    System.Xml.Serialization.XmlSerializer writer = new System.Xml.Serialization.XmlSerializer(typeof(String));
                    writer.Serialize(fs, ex.ToString());
                    fs.Close();
                }
                songstarted = true;
            }
        }
    }
}
