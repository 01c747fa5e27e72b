/*
 * Forwards progress-indicator requests from any element to the window that hosts it. Each method
 * finds that window with Window.GetWindow and calls it only if it implements IProgressBar;
 * otherwise the request is silently dropped.
 */
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 进度
    /// </summary>
    public static class ProgressBarHelper
    {
        /// <summary>
        /// 显示加载
        /// </summary>
        /// <param name="isShow"></param>
        /// <param name="o"></param>
        public static void SetIsShowProgressBar(bool isShow, DependencyObject o)
        {
            // The as-cast yields null for windows without IProgressBar, so those windows are
            // skipped.
            var window = Window.GetWindow(o) as IProgressBar;
            if (window != null)
            {
                window.SetIsShowProgressBar(isShow);
            }
        }

        /// <summary>
        /// 加载信息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="o"></param>
        public static void SetProgressMessage(string message, DependencyObject o)
        {
            var window = Window.GetWindow(o) as IProgressBar;
            if (window != null)
            {
                window.SetProgressMessage(message);
            }
        }
    }
}
