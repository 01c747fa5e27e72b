/*
 * Renders HTML to a bitmap with a WinForms WebBrowser on a dedicated STA thread that the caller
 * blocks on. The page is loaded, waited for up to 30 seconds, resized to its scroll size and drawn
 * whole. An exception on that thread is rethrown to the caller.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 把一段 HTML 排版后截成图片（详描模板的缩略图）：在单独的 STA 线程里用 WebBrowser 打开，整页画出
    /// </summary>
    public static class WebSnapshotsHelper
    {
        /// <summary>
        /// 页面宽度（像素），高度随内容
        /// </summary>
        public const int Width = 800;

        public static Bitmap GetWebSiteThumbnail(string html)
        {
            Bitmap bitmap = null;
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var browser = new WebBrowser { ScrollBarsEnabled = false, ScriptErrorsSuppressed = true, Width = Width, Height = 600 })
                    {
                        browser.DocumentText = html ?? string.Empty;
                        // After 30 seconds the wait ends and whatever has rendered is captured.
                        var end = DateTime.Now.AddSeconds(30);
                        while (browser.ReadyState != WebBrowserReadyState.Complete && DateTime.Now < end)
                        {
                            // DoEvents pumps this thread's messages so the browser can finish
                            // loading; sleeping alone would not let it progress.
                            System.Windows.Forms.Application.DoEvents();
                            Thread.Sleep(20);
                        }
                        var size = browser.Document.Body.ScrollRectangle.Size;
                        // The width is at least 800 and the height at least 1; e.g. a 640x0 scroll
                        // size gives an 800x1 bitmap.
                        browser.Width = Math.Max(size.Width, Width);
                        browser.Height = Math.Max(size.Height, 1);
                        bitmap = new Bitmap(browser.Width, browser.Height);
                        browser.DrawToBitmap(bitmap, new Rectangle(0, 0, browser.Width, browser.Height));
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            // WebBrowser is a COM control and needs a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw error;
            return bitmap;
        }
    }
}
