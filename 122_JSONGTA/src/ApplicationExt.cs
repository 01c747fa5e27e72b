/*
 * Extension checks on WPF objects: whether code runs on the application's dispatcher thread, and
 * whether a window is showing.
 */
using System;
using System.Windows;
using System.Threading;

namespace JSON.GTA
{
    public static class ApplicationExt
    {
        public static Boolean IsUIThread(this Application application)
        {
            return application.Dispatcher.Thread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// 窗口正在显示（已加载且未关闭）
        /// </summary>
        public static Boolean IsOpen(this Window window)
        {
            // Runs the check through the window's dispatcher, so any thread may call it; null
            // gives false.
            return window != null && window.Dispatcher.Invoke(() => window.IsLoaded && PresentationSource.FromVisual(window) != null);
        }
    }
}
