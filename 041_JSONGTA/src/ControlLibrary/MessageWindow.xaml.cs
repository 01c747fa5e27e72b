/*
 * Shows notification windows stacked upward from the bottom-right of the work area. ShowMessage
 * moves to the UI thread, creates the window below the work area, adds it to a shared list, and
 * Place lifts it above the others once it has loaded. A one-second timer counts down and closes
 * the window, starting over while the mouse is over it. Closing stops the timer and removes the
 * window from the list, so later windows can use its space.
 */
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 消息提示：屏幕右下角的非模态小窗，过几秒自动关闭；鼠标停在上面时不关闭
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Seconds without the mouse over it before a window that closes itself shuts.
        /// </summary>
        private const int DefaultCloseSeconds = 5;

        /// <summary>
        /// Open windows, so that a new one is stacked above the others.
        /// </summary>
        private static readonly List<MessageWindow> messageWindows = new List<MessageWindow>();

        private readonly DispatcherTimer _timer;
        private LockDetail _lockDetail;
        private string _searchText;
        private int _seconds = DefaultCloseSeconds;

        public MessageWindow()
        {
            InitializeComponent();
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += Timer_Tick;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (IsMouseOver)
            {
                // Hovering resets the count, so the window closes five seconds after the mouse
                // leaves, not five seconds after it opened.
                _seconds = DefaultCloseSeconds;
            }
            else if (--_seconds <= 0)
            {
                Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            _timer.Stop();
            messageWindows.Remove(this);
            base.OnClosed(e);
        }

        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="lockDetail">有值时显示"查看详情"，点击时以 searchText 调用</param>
        /// <param name="is_detail">详细消息不自动关闭</param>
        public static void ShowMessage(string title, string message, LockDetail lockDetail, string searchText, bool is_detail)
        {
            // Windows are created on the UI thread; calls from other threads are queued there.
            var dispatcher = Application.Current.Dispatcher;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(() => ShowMessage(title, message, lockDetail, searchText, is_detail)));
                return;
            }
            var window = new MessageWindow();
            window.titleText.Text = title;
            window.messageText.Text = message;
            window._lockDetail = lockDetail;
            window._searchText = searchText;
            if (lockDetail != null)
            {
                window.detailText.Visibility = Visibility.Visible;
            }
            // The right edge sits 5 pixels inside the work area, and a top at the work-area bottom
            // keeps the window out of view until Place runs on Loaded, when ActualHeight is known.
            window.Left = SystemParameters.WorkArea.Right - window.Width - 5;
            window.Top = SystemParameters.WorkArea.Bottom;
            window.Loaded += (s, e) => window.Place();
            messageWindows.Add(window);
            window.Show();
            // Detail windows never start the timer and stay open until closed by hand.
            if (!is_detail)
            {
                window._timer.Start();
            }
        }

        /// <summary>
        /// Stacks the window upward from the bottom of the work area, above the ones still open.
        /// </summary>
        private void Place()
        {
            double bottom = SystemParameters.WorkArea.Bottom - 5;
            foreach (var window in messageWindows)
            {
                if (window != this && window.IsLoaded)
                {
                    // Example: with a work-area bottom of 1040 and one open window at Top 900,
                    // bottom becomes 895, and a window 100 pixels tall goes to Top 795.
                    bottom = Math.Min(bottom, window.Top - 5);
                }
            }
            // When the stack would pass the top of the work area, placement starts again at the
            // bottom, over older windows.
            if (bottom - ActualHeight < SystemParameters.WorkArea.Top)
            {
                bottom = SystemParameters.WorkArea.Bottom - 5;
            }
            Top = bottom - ActualHeight;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Detail_Click(object sender, RoutedEventArgs e)
        {
            // Reachable only when the detail link was shown, which needs a non-null lockDetail.
            _lockDetail(_searchText);
            Close();
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText(messageText.Text);
        }
    }
}
