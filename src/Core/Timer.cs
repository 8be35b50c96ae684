using UnityEngine;

namespace Core
{
    /// <summary>
    /// An interval timer polled once a frame: Logic() is true once each time the interval has run
    /// out. A count above 0 limits how often it fires (1 fires once); 0 fires for ever. Timing
    /// follows Time.time.
    /// </summary>
    public class Timer
    {
        private float interval;
        private int count;
        private int fired;
        private float elapsed;
        private float startTime;

        public bool started { get; private set; }

        public Timer(int ms) : this(ms, 0)
        {
        }

        public Timer(int ms, int count)
        {
            this.interval = ms / 1000f;
            this.count = count;
        }

        /// <summary>
        /// Starts, or goes on after Pause with the time already run.
        /// </summary>
        public void Start()
        {
            if (!this.started)
            {
                this.started = true;
                this.startTime = Time.time - this.elapsed;
            }
        }

        /// <summary>
        /// Stops and forgets the time run; Start begins a whole interval again.
        /// </summary>
        public void Stop()
        {
            this.started = false;
            this.elapsed = 0f;
        }

        /// <summary>
        /// Stops and keeps the time run, for Start to go on from.
        /// </summary>
        public void Pause()
        {
            if (this.started)
            {
                this.elapsed = Time.time - this.startTime;
                this.started = false;
            }
        }

        /// <summary>
        /// Clears the time run and the fires counted, so a used-up timer can fire again.
        /// </summary>
        public void Reset()
        {
            this.fired = 0;
            this.elapsed = 0f;
            this.startTime = Time.time;
        }

        public bool Logic()
        {
            if (!this.started || (this.count > 0 && this.fired >= this.count))
            {
                return false;
            }
            if (Time.time - this.startTime < this.interval)
            {
                return false;
            }
            this.startTime = Time.time;
            this.fired++;
            return true;
        }
    }
}
