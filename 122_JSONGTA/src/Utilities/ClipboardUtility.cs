/*
 * Wraps the WPF Clipboard so that a COMException, thrown while another program holds the
 * clipboard, leads to retries rather than immediate failure.
 */
using System;
using System.Threading;
using System.Windows;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 剪贴板操作；剪贴板被别的程序占用时稍候重试
    /// </summary>
    public static class ClipboardUtility
    {
        /// <summary>
        /// 复制文本，返回是否成功
        /// </summary>
        public static bool SetText(this string text)
        {
            return Retry(() => Clipboard.SetText(text ?? string.Empty));
        }

        public static string GetText()
        {
            string text = string.Empty;
            // When every attempt fails, the result is the empty string and no error is reported.
            Retry(() => text = Clipboard.GetText());
            return text;
        }

        private static bool Retry(Action action)
        {
            // Makes up to ten attempts 50 ms apart, about half a second in all; other exception
            // types are not caught and reach the caller.
            for (int i = 0; ; i++)
            {
                try
                {
                    action();
                    return true;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    if (i >= 9)
                        return false;
                    Thread.Sleep(50);
                }
            }
        }
    }
}
