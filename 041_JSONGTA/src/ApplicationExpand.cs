/*
 * Extension that returns the first active window in the application's window list, or the main
 * window when none is active.
 */
using System.Windows;

namespace JSON.GTA
{
    public static class ApplicationExpand
    {
        public static Window GetActiveWindow(this Application application)
        {
            foreach (Window window in application.Windows)
            {
                if (window.IsActive)
                {
                    return window;
                }
            }

            return application.MainWindow;
        }
    }
}
