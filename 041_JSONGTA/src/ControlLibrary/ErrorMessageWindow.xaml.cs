/*
 * Shows small error popups stacked up from the bottom-right corner of the work area, each fading
 * out and closing once the cursor stays off it. ShowMessage moves to the UI thread, picks a free
 * vertical slot from the static list of open popups and adds the new window to that list, and
 * OnClosed removes it again, which frees the slot. Each window runs its own DispatcherTimer that
 * counts colseTime down while the cursor is outside and resets it while the cursor is over the
 * window.
 */
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace JSON.GTA.ControlLibrary
{
    public partial class ErrorMessageWindow : Window
    {
        /// <summary>
        /// Open popups in creation order; CalcMessageWindowIndex reads their Top values to find
        /// taken slots.
        /// </summary>
        private static List<ErrorMessageWindow> messageWindows = new List<ErrorMessageWindow>();

        public ErrorMessageWindow()
        {
            InitializeComponent();
            timer = new DispatcherTimer();
            this.colseTime = DefaultColseTime;
            // DefaultHeight is read as milliseconds here, so the timer ticks every 100 ms.
            timer.Interval = TimeSpan.FromMilliseconds(DefaultHeight);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        #region Error

        [DllImport("user32.dll", EntryPoint = "GetCursorPos", CharSet = CharSet.Auto)]
        private static extern bool GetCursorPos(out System.Drawing.Point lpPoint);//声明外部函数

        private const int DefaultColseTime = 35;
        private const int DefaultOpacityTime = 20;
        private const double DefaultWidth = 240d;
        private const double DefaultHeight = 100d;
        private int colseTime;
        private DispatcherTimer timer;

        /// <summary>
        /// Starting from 35, the window stays opaque until the count drops below 20, then loses
        /// 0.05 opacity per tick (19 gives 0.95); after the count passes below zero the next tick
        /// closes it, about 3.7 s in all. Hovering resets the count to 20, so after the cursor
        /// leaves again the fade starts at once.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            System.Drawing.Point a;
            GetCursorPos(out a);
            if (a.X < this.Left || a.Y < this.Top || a.X > this.Left + this.ActualWidth || a.Y > this.Top + this.ActualHeight)
            {
                if (colseTime >= 0)
                {
                    colseTime--;
                    if (colseTime < DefaultOpacityTime)
                    {
                        this.Opacity = colseTime * 1.0 / DefaultOpacityTime;
                    }
                    else
                    {
                        this.Opacity = 1;
                    }
                }
                else
                {
                    timer.Stop();
                    Close();
                }
            }
            else
            {
                colseTime = DefaultOpacityTime;
                this.Opacity = 1;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            lock (messageWindows)
            {
                messageWindows.Remove(this);
            }
            base.OnClosed(e);
        }

        internal static void ShowMessage(string title, string message)
        {
            // Windows must be created on the dispatcher's thread; calls from other threads are
            // posted asynchronously and return before the popup appears.
            if (Thread.CurrentThread.ManagedThreadId == Application.Current.Dispatcher.Thread.ManagedThreadId)
            {
                ErrorMessageWindow window = new ErrorMessageWindow();
                window.Width = 240;
                window.Height = 108;
                window.Title = title;
                window.messageText.Html = message;

                window.Left = SystemParameters.WorkArea.Width - DefaultWidth;
                // Slot i lifts the window i×100 units above the work-area bottom, less 5; height
                // 1040 and slot 1 give Top 935.
                window.Top = SystemParameters.WorkArea.Height - DefaultHeight * CalcMessageWindowIndex() - 5;

                messageWindows.Add(window);

                window.Show();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(new Action<string, string>(ShowMessage), title, message);
            }
        }

        /// <summary>
        /// Recovers each window's slot from its Top: (1040-935+5)/100 = 1.1 truncates to 1. Returns
        /// the lowest free slot from 1 to count-1, where count is 10 for height 1040; if all are
        /// taken it uses the newest window's slot plus one, minus count once that passes count.
        /// </summary>
        private static int CalcMessageWindowIndex()
        {
            double h = SystemParameters.WorkArea.Height;
            int[] a = new int[messageWindows.Count];
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = (int)((h - messageWindows[i].Top + 5) / DefaultHeight);
            }
            int count = (int)(h / DefaultHeight);
            for (int i = 1; i < count; i++)
            {
                if (!a.Contains(i))
                {
                    return i;
                }
            }
            int index = a[a.Length - 1] + 1;
            if (index > count)
            {
                return index - count;
            }
            return index;
        }

        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText(GetText(messageText.Inlines));
        }

        /// <summary>
        /// Depth-first: Run text is appended, LineBreak adds a newline, Span is read recursively,
        /// and other inline kinds add nothing.
        /// </summary>
        private static string GetText(InlineCollection inlines)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var inline in inlines)
            {
                if (inline is Run)
                {
                    sb.Append(((Run)inline).Text);
                }
                else if (inline is LineBreak)
                {
                    sb.AppendLine();
                }
                else if (inline is Span)
                {
                    sb.Append(GetText(((Span)inline).Inlines));
                }
            }
            return sb.ToString();
        }

        #endregion

    }
}
