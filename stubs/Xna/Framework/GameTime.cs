// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): GameTime.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA 3.1, this stub has no IsRunningSlowly flag.
    /// </summary>
    public class GameTime
    {
        public GameTime()
        {
        }

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalRealTime = totalRealTime;
            ElapsedRealTime = elapsedRealTime;
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalRealTime { get; private set; }
        public TimeSpan ElapsedRealTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
    }
}
