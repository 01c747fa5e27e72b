/*
 * Adds an IsOpen check: a window counts as open only while the running WPF application lists it
 * among its windows.
 */
namespace JSON.GTA.ControlLibrary
{
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Window 拓展方法
    /// </summary>
    public static class WindowExt
    {
        /// <summary>
        /// 窗口是否已显示且未关闭
        /// </summary>
        public static bool IsOpen(this Window window)
        {
            // Returns false for a null window and when no WPF Application exists.
            return window != null && Application.Current != null && Application.Current.Windows.OfType<Window>().Contains(window);
        }
    }
}
