using System;
using System.Windows;
using System.Threading;

namespace JSON.GTA
{
    public static class ApplicationExt
    {
        public static Boolean IsUIThread(this Application application)
        {
            // Compares managed thread ids, so it is true only when called on the thread that owns
            // the application's dispatcher.
            return application.Dispatcher.Thread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId;
        }
    }
}
