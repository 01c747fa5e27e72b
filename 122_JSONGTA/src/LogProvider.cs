/*
 * Per-class file logging. GetCurrentClassLogger reads its caller's declaring type from the stack
 * and returns a FileLog tagged with that type's full name. Each call appends one formatted line,
 * plus exception detail when given, to a daily file under AppUtility.LogPath, with writes
 * serialized by a single lock.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace JSON.GTA
{
    /// <summary>
    /// 日志：按级别写入程序的日志文件（Log\yyyyMMdd.log），每行带时间、级别和类名
    /// </summary>
    public interface ILog
    {
        void Debug(string message);
        void DebugException(string message, Exception exception);
        void Info(string message);
        void InfoException(string message, Exception exception);
        void Error(string message);
    }

    /// <summary>
    /// 取得调用类的日志
    /// </summary>
    public static class LogProvider
    {
        /// <summary>
        /// NoInlining keeps this method in its own stack frame, so frame 1 is the calling method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog GetCurrentClassLogger()
        {
            var type = new StackFrame(1, false).GetMethod().DeclaringType;
            // A method without a declaring type, such as a dynamic method, gets an empty category.
            return new FileLog(type == null ? string.Empty : type.FullName);
        }

        private class FileLog : ILog
        {
            private readonly string _category;

            public FileLog(string category)
            {
                _category = category;
            }

            public void Debug(string message) { Write("DEBUG", message, null); }
            public void DebugException(string message, Exception exception) { Write("DEBUG", message, exception); }
            public void Info(string message) { Write("INFO", message, null); }
            public void InfoException(string message, Exception exception) { Write("INFO", message, exception); }
            public void Error(string message) { Write("ERROR", message, null); }

            private void Write(string level, string message, Exception exception)
            {
                // The date is read on every write, so a long-lived logger moves to a new file
                // after midnight.
                string file = Path.Combine(AppUtility.LogPath, DateTime.Now.ToString("yyyyMMdd") + ".log");
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2} {3}{4}", DateTime.Now, level, _category, message, Environment.NewLine);
                if (exception != null)
                {
                    line += AppUtility.ToDetail(exception);
                }
                // Every FileLog locks the same type object, so appends from all instances and
                // threads in the process never interleave.
                lock (typeof(LogProvider))
                {
                    // AppendAllText creates the file when it is missing, but the LogPath directory
                    // must already exist.
                    File.AppendAllText(file, line);
                }
            }
        }
    }
}
