using System.ComponentModel;
using System.Threading;
using System.Runtime.InteropServices;

namespace PeldaTix.Debug
{
    /// <summary>
    /// This is a stopwatch built on the performance counter. Duration is meaningful only after
    /// Start and then Stop.
    /// </summary>
    class Timer
    {
        long startTime;
        long stopTime;
        long freq;

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(
            out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(
            out long lpFrequency);

        public Timer()
        {
            startTime = 0;
            stopTime = 0;
            // The constructor throws Win32Exception when no high-resolution counter is available.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported

                throw new Win32Exception();
            }
        }

        // Start the timer

        public void Start()
        {
            // lets do the waiting threads there work
            Thread.Sleep(0);
            // Sleep(0) gives up the rest of the time slice before the start is read.
            QueryPerformanceCounter(out startTime);
        }


        // Stop the timer
        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
        }

        // Returns the duration of the timer (in seconds)
        public double Duration
        {
            get
            {
                // The result is ticks divided by ticks per second. For example, 5,000,000 ticks at
                // 10,000,000 Hz gives 0.5 s.
                return (double)(stopTime - startTime) / (double)freq;
            }
        }
    }
}
