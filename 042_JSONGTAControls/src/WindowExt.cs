using System;
using System.Windows;
using System.Windows.Interop;

namespace JSON.GTA.Controls
{
    public static class WindowExt
    {
        /// <summary>
        /// The WPF window as a Windows Forms owner, so Forms dialogs open in front of it.
        /// </summary>
        public static System.Windows.Forms.IWin32Window GetIWin32Window(this Window window)
        {
            return new Win32Window(new WindowInteropHelper(window).Handle);
        }

        private class Win32Window : System.Windows.Forms.IWin32Window
        {
            public Win32Window(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}
