// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): Cue, AudioListener, AudioEmitter.
// A cue plays no sound: once played it is playing until it, or its category, is stopped.
namespace Microsoft.Xna.Framework.Audio
{
    public class Cue
    {
        private readonly AudioCategory category;
        private bool played;
        private bool stopped;
        private int categoryStops;

        internal Cue(string name, AudioCategory category)
        {
            Name = name;
            this.category = category;
        }

        public string Name { get; private set; }

        public bool IsPlaying
        {
            get { return played && !IsStopped; }
        }

        // A cue stopped before it was played counts as stopped too.
        public bool IsStopped
        {
            get { return stopped || (played && categoryStops != category.Stops); }
        }

        public void Play()
        {
            played = true;
            stopped = false;
            categoryStops = category.Stops;
        }

        // Nothing pauses a single cue, so there is nothing to resume.
        public void Resume()
        {
        }

        public void Stop(AudioStopOptions options)
        {
            stopped = true;
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
        }
    }

    public class AudioListener
    {
        public Vector3 Position;
    }

    public class AudioEmitter
    {
        public Vector3 Position;
    }
}
