// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): AudioEngine, AudioCategory, AudioStopOptions.
// No sound is played and no XACT file is read; categories keep the state their cues report.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions
    {
        AsAuthored,
        Immediate
    }

    public class AudioEngine
    {
        private readonly Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();

        // The settings file (.xgs) is not read.
        public AudioEngine(string settingsFile)
        {
        }

        public void Update()
        {
        }

        public AudioCategory GetCategory(string name)
        {
            AudioCategory category;
            if (!categories.TryGetValue(name, out category))
            {
                category = new AudioCategory();
                categories[name] = category;
            }
            return category;
        }
    }

    // Every cue belongs to the "Default" category, as no sound bank says otherwise.
    public class AudioCategory
    {
        // Counts the Stop calls; a cue played before the latest one is stopped.
        internal int Stops;

        internal AudioCategory()
        {
        }

        // Pausing and volume change nothing a caller can read back.
        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public void SetVolume(float volume)
        {
        }

        public void Stop(AudioStopOptions options)
        {
            Stops++;
        }
    }
}
