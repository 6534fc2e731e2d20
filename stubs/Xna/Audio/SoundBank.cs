// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): SoundBank and WaveBank. The bank files are not read;
// any cue name gives a cue.
namespace Microsoft.Xna.Framework.Audio
{
    public class SoundBank
    {
        private readonly AudioEngine engine;

        public SoundBank(AudioEngine audioEngine, string filename)
        {
            engine = audioEngine;
        }

        public Cue GetCue(string name)
        {
            return new Cue(name, engine.GetCategory("Default"));
        }

        // A cue played this way is never seen by the caller, so nothing is kept.
        public void PlayCue(string name)
        {
        }

        public void PlayCue(string name, AudioListener listener, AudioEmitter emitter)
        {
        }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
        }
    }
}
