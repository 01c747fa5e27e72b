/*
 * Installs one process-wide handler that passes any unhandled exception to AppUtility.WriteLog.
 */
using System;

namespace JSON.GTA.Logging
{
    /// <summary>
    /// 程序的日志：未处理的异常写入当天的日志文件（Log\yyyyMMdd.log）
    /// </summary>
    public static class InitLogging
    {
        private static bool _initialized;

        public static void InitLog()
        {
            // Later calls return here, so the handler is never subscribed twice.
            if (_initialized)
                return;
            _initialized = true;
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => AppUtility.WriteLog("未处理的异常", e.ExceptionObject as Exception);
        }
    }
}
