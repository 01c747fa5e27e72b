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
        public static void SetText(string text)
        {
            Retry(() => Clipboard.SetText(text ?? string.Empty));
        }

        public static string GetText()
        {
            string text = string.Empty;
            Retry(() => text = Clipboard.GetText());
            return text;
        }

        private static void Retry(Action action)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    action();
                    return;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    if (i >= 9)
                        throw;
                    Thread.Sleep(50);
                }
            }
        }
    }
}
