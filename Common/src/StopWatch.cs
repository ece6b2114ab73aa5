using System;

namespace Common
{
    /// <summary>
    /// Pausable elapsed-time counter in DateTime ticks, with an optional countdown measured against
    /// that elapsed time.
    /// </summary>
    public sealed class StopWatch
    {
        private Int64 total = 0;
        private volatile bool paused = true;
        private volatile bool started = false;
        private DateTime start = DateTime.Now;
        private Int64 countdown = 0;

        /// <summary>
        /// Gets or sets the current value of the countdown expressed in seconds.
        /// </summary>
        public Int32 Countdown
        {
            get
            {
                Int32 ret = 0;
                // Remaining time clamps at zero once elapsed passes the countdown.
                TimeSpan span = new TimeSpan(countdown - this.Ticks > 0 ? countdown - this.Ticks : ret);
                // Hours are dropped: a remaining 1 h 2 min 5 s reads as 125 seconds.
                ret = span.Seconds + span.Minutes * 60;
                return ret;
            }
            set
            {
                // Setting a countdown stops the watch, so it reads the full value until Start or
                // Ticks restarts it.
                Stop();
                TimeSpan span = new TimeSpan(0, 0, value);
                countdown = span.Ticks;
            }
        }

        /// <summary>
        /// Starts measuring elapsed time for an interval, unless already started.
        /// </summary>
        public void Start()
        {
            // A second Start while running does nothing, so it never resets a running watch.
            if (started == false)
            {
	            Reset();
	            paused = false;
	            started = true;
            }
        }

        /// <summary>
        /// Stops time measurement for an interval.
        /// </summary>
        public void Stop()
        {
            started = false;
        }

        /// <summary>
        /// Stops time measurement and resets the elapsed time to zero.
        /// </summary>
        public void Reset()
        {
            total = 0;
            start = DateTime.Now;
            started = false;
        }

        /// <summary>
        /// Pause or Resume the count of time. Has no effect when it's not started.
        /// </summary>
        /// <param name="flag">If true, the time count will be paused. If false, the time count
        /// will resume.</param>
        public void Pause(bool flag)
        {
            if (started)
            {
                if (flag && paused == false)
                {
                    // Time up to the pause is banked in total; start is reused on resume.
                    total += DateTime.Now.Ticks - start.Ticks;
                    paused = true;
                }
                else if (!flag && paused == true)
                {
                    paused = false;
                    start = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Gets or Sets the elapsed time, in ticks, during for this instance
        /// </summary>
        public Int64 Ticks
        {
            get
            {
                Int64 ret = 0;
                if (started)
                {
                    DateTime end = DateTime.Now;
                    // While paused, end equals start, so only the banked total counts.
                    if (paused) end = start;
                    ret = total + end.Ticks - start.Ticks;
                }
                return ret;
            }

            // Setting Ticks restarts the watch at that value and unpaused.
            set
            {
                total = value;
                start = DateTime.Now;
                started = true;
                paused = false;
            }
        }
    } // class StopWatch
} // namespace Common
