// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Media): MediaPlayer, MediaState, Song. No sound is played;
// the player's state follows real time over the song's length.
using System;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState
    {
        Stopped,
        Playing,
        Paused
    }

    public sealed class Song
    {
        // The blank song ContentManager gives for a music asset; no file is read.
        internal Song(string name)
        {
            Duration = TimeSpan.FromSeconds(3);
        }

        internal TimeSpan Duration { get; private set; }
    }

    public static class MediaPlayer
    {
        private static readonly Stopwatch clock = new Stopwatch();
        private static Song song;
        private static MediaState state = MediaState.Stopped;
        private static float volume = 1f;

        // Raised when a song is played and when it ends.
        public static event EventHandler ActiveSongChanged;

        public static bool IsRepeating { get; set; }

        public static float Volume
        {
            get { return volume; }
            set { volume = Math.Max(0f, Math.Min(1f, value)); }
        }

        public static MediaState State
        {
            get
            {
                Update();
                return state;
            }
        }

        public static void Play(Song song)
        {
            MediaPlayer.song = song;
            state = MediaState.Playing;
            clock.Restart();
            RaiseActiveSongChanged();
        }

        public static void Stop()
        {
            state = MediaState.Stopped;
            clock.Reset();
        }

        public static void Pause()
        {
            if (state == MediaState.Playing)
            {
                state = MediaState.Paused;
                clock.Stop();
            }
        }

        public static void Resume()
        {
            if (state == MediaState.Paused)
            {
                state = MediaState.Playing;
                clock.Start();
            }
        }

        // Ends the song once its length has passed. Game calls it every frame, as XNA dispatches
        // media events once a frame, so ActiveSongChanged is raised on the game's thread.
        internal static void Update()
        {
            if (state != MediaState.Playing || clock.Elapsed < song.Duration)
                return;
            if (IsRepeating)
            {
                clock.Restart();
                return;
            }
            Stop();
            RaiseActiveSongChanged();
        }

        private static void RaiseActiveSongChanged()
        {
            EventHandler handler = ActiveSongChanged;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }
    }
}
