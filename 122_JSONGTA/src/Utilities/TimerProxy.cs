/*
 * Runs a method once after dueTime milliseconds, using a timer that starts only after it is
 * stored, so its callback can dispose it first.
 */
using System;
using System.Threading;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 延迟执行：dueTime 毫秒后在线程池上执行一次方法
    /// </summary>
    public static class TimerProxy
    {
        public static void Execute(int dueTime, Action method)
        {
            Timer timer = null;
            timer = new Timer(state =>
            {
                timer.Dispose();
                method();
            }, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(dueTime, Timeout.Infinite);
        }
    }
}
