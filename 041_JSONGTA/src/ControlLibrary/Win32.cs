/*
 * P/Invoke to user32's GetCursorPos, which writes the cursor's screen coordinates into the
 * sequential X/Y POINT passed by ref.
 */
using System;
using System.Runtime.InteropServices;

namespace JSON.GTA.ControlLibrary
{
    public static class Win32
    {
        public struct POINT
        {
            public Int32 X;
            public Int32 Y;
        }

        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        public static extern bool GetCursorPos(ref POINT point);
    }
}
