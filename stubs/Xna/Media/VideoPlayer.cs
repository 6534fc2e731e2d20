// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Media): Video and VideoPlayer. Nothing is decoded; the
// player is Playing for the video's length in real time and its frames are black.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        // The blank video ContentManager gives for a video asset; no file is read.
        internal Video(string name)
        {
            Duration = TimeSpan.FromSeconds(3);
        }

        internal TimeSpan Duration { get; private set; }
    }

    public sealed class VideoPlayer
    {
        private readonly Stopwatch clock = new Stopwatch();
        private Video video;
        private MediaState state = MediaState.Stopped;
        private Texture2D frame;

        public bool IsLooped { get; set; }

        public MediaState State
        {
            get
            {
                if (state == MediaState.Playing && clock.Elapsed >= video.Duration)
                {
                    if (IsLooped)
                        clock.Restart();
                    else
                        Stop();
                }
                return state;
            }
        }

        public void Play(Video video)
        {
            this.video = video;
            state = MediaState.Playing;
            clock.Restart();
        }

        public void Stop()
        {
            state = MediaState.Stopped;
            clock.Reset();
        }

        // One small black texture, stretched by whoever draws it.
        public Texture2D GetTexture()
        {
            if (frame == null)
            {
                Color[] black = new Color[16 * 9];
                for (int i = 0; i < black.Length; i++)
                    black[i] = Color.Black;
                frame = new Texture2D(16, 9);
                frame.SetData(black);
            }
            return frame;
        }
    }
}
