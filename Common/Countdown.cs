/*
 * Raises TimeElapsedComplete once, on a thread-pool thread, a set number of seconds after Start
 * unless Stop comes first, passing an array that holds the second count. Start and Stop both
 * re-arm the one timer, so calling Start again restarts the full wait.
 */
using System.Threading;

namespace Common
{
    /// <summary>
    /// 倒计时:Start 后经过指定秒数且未 Stop 时触发一次 TimeElapsedComplete
    /// </summary>
    public class Countdown
    {
        public delegate void CountdownEventHandler(object[] ActionEventArgs);
        public event CountdownEventHandler TimeElapsedComplete;

        private readonly int seconds;
        private readonly Timer timer;

        public Countdown(int seconds)
        {
            this.seconds = seconds;
            timer = new Timer(state =>
            {
                if (TimeElapsedComplete != null)
                {
                    TimeElapsedComplete.Invoke(new object[] { this.seconds });
                }
            });
        }

        public void Start()
        {
            // An infinite period makes the timer fire once: 30 seconds gives a 30000 ms due time.
            timer.Change(seconds * 1000, Timeout.Infinite);
        }

        public void Stop()
        {
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }
}
