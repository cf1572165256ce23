/*
 * Creates DispatcherTimers that carry their callback in Tag, so the shared tick handlers read it
 * back: repeating timers call it every interval, while timeout timers call it once and then stop.
 */
using System;
using System.Windows.Threading;

namespace pelriLin
{
    public class VTimer
    {
        /// <summary>
        /// Holds only the most recently started timer; every Timer or Timerout call overwrites it.
        /// </summary>
        public static DispatcherTimer timer;

        public static DispatcherTimer Timer(double ms, Action<DispatcherTimer> action)
        {
            return StartCloseTimer(ms, action);
        }

        public static DispatcherTimer Timerout(double ms, Action<DispatcherTimer> action)
        {
            return StartCloseTimer1(ms, action);
        }

        static DispatcherTimer StartCloseTimer(double milliseconds, Action<DispatcherTimer> action)
        {
            timer = new DispatcherTimer();
            // The callback goes in Tag so the static tick handlers can recover it from the sender.
            timer.Tag = action;
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            timer.Tick += TimerTick;
            timer.Start();
            return timer;
        }
        /// <summary>
        /// timeout
        /// </summary>
        static DispatcherTimer StartCloseTimer1(double milliseconds, Action<DispatcherTimer> action)
        {
            timer = new DispatcherTimer();
            timer.Tag = action;
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            timer.Tick += TimerTick1;
            timer.Start();
            return timer;
        }

        internal static void TimerTick(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            Action<DispatcherTimer> action = (Action<DispatcherTimer>)timer.Tag;
            // The timer is passed in so the callback can stop it; otherwise it keeps firing.
            action(timer);
        }

        static void TimerTick1(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            Action<DispatcherTimer> action = (Action<DispatcherTimer>)timer.Tag;
            action(timer);
            // Stop runs after the action, so a 500 ms timeout fires once at about 500 ms.
            timer.Stop();
        }
    }
}
