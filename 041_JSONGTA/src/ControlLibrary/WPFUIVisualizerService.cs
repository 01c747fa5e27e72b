/*
 * Shows a window modally at a fixed offset from the primary screen's centre and returns
 * ShowDialog's result.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    public class WPFUIVisualizerService
    {
        /// <summary>
        /// 窗体展示.
        /// </summary>
        public bool? ShowDialog(object dataContextForPopup)
        {
            // The argument must be a Window, and any other type throws InvalidCastException here.
            Window window = (Window)dataContextForPopup;
            var _width = SystemParameters.PrimaryScreenWidth;
            var _height = SystemParameters.PrimaryScreenHeight;
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            // Left is 256 px right of centre and Top 270 px above it. On a 1920×1080 screen the
            // window opens at (1216, 270).
            window.Left = (_width / 2) + 256;
            window.Top = (_height / 2) - 270;
            if (window != null)
            {
                return window.ShowDialog();
            }
            return false;
        }
    }
}
