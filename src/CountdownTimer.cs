using System;
using System.Windows.Forms;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    /// <summary>
    /// Runs down a time on the UI thread: TimeChanged on every tick, Finished once at zero.
    /// </summary>
    public class CountdownTimer : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer, so ticks and events run on the UI thread, about ten times a
        /// second.
        /// </summary>
        private readonly Timer _timer = new Timer { Interval = 100 };
        private DateTime _endAt;

        public event EventHandler TimeChanged;
        public event EventHandler Finished;

        public TimeSpan Duration { get; }

        public TimeSpan TimeLeft
        {
            get
            {
                // Measured against the clock, not by counting ticks, so late ticks do not stretch
                // the countdown. Past the end it stays at zero.
                var left = _endAt - DateTime.Now;
                return left < TimeSpan.Zero ? TimeSpan.Zero : left;
            }
        }

        public CountdownTimer(TimeSpan duration)
        {
            Duration = duration;
            _timer.Tick += _timer_Tick;
        }

        public void Start()
        {
            // Calling Start again restarts from the full Duration.
            _endAt = DateTime.Now + Duration;
            TimeChanged?.Invoke(this, EventArgs.Empty);
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            if (TimeLeft > TimeSpan.Zero)
            {
                TimeChanged?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Stopped before Finished is raised, so Finished is raised only once per Start.
            _timer.Stop();
            Finished?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
