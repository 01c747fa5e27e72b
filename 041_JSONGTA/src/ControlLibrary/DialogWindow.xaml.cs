using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 对话框：消息加一组按键，返回所点按键的文字
    /// </summary>
    public partial class DialogWindow : BaseWindow
    {
        private string[] _buttons;
        private string _defaultButton;
        private string _cancelButton;
        private DispatcherTimer _timer;
        private int _seconds;

        public DialogWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message
        {
            get { return messageText.Text; }
            set { messageText.Text = value; }
        }

        /// <summary>
        /// 按键文字，依次排列
        /// </summary>
        public string[] Buttons
        {
            get { return _buttons; }
            set { _buttons = value; CreateButtons(); }
        }

        /// <summary>
        /// 回车对应的按键
        /// </summary>
        public string DefaultButton
        {
            get { return _defaultButton; }
            set { _defaultButton = value; CreateButtons(); }
        }

        /// <summary>
        /// Esc 和关闭窗体对应的按键
        /// </summary>
        public string CancelButton
        {
            get { return _cancelButton; }
            set { _cancelButton = value; ResultButton = value; CreateButtons(); }
        }

        /// <summary>
        /// 所点按键的文字；直接关闭窗体时为 CancelButton
        /// </summary>
        public string ResultButton { get; private set; }

        private void CreateButtons()
        {
            buttonPanel.Children.Clear();
            if (_buttons == null)
            {
                return;
            }
            foreach (string text in _buttons)
            {
                var button = new Button { Content = text, Tag = text, MinWidth = 70, Margin = new Thickness(5, 0, 0, 0) };
                button.IsDefault = text == _defaultButton;
                button.IsCancel = !string.IsNullOrEmpty(_cancelButton) && text == _cancelButton;
                button.Click += Button_Click;
                buttonPanel.Children.Add(button);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ResultButton = (string)((Button)sender).Tag;
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// The default button shows the seconds left and is chosen when they run out.
        /// </summary>
        private void StartCountdown(int seconds)
        {
            _seconds = seconds;
            UpdateCountdown();
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += (s, e) =>
            {
                _seconds--;
                if (_seconds <= 0)
                {
                    _timer.Stop();
                    ResultButton = _defaultButton;
                    Close();
                }
                else
                {
                    UpdateCountdown();
                }
            };
            _timer.Start();
        }

        private void UpdateCountdown()
        {
            foreach (Button button in buttonPanel.Children)
            {
                if ((string)button.Tag == _defaultButton)
                {
                    button.Content = string.Format("{0}({1})", _defaultButton, _seconds);
                }
            }
        }

        private void CopyMessage_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText(new TextRange(messageText.ContentStart, messageText.ContentEnd).Text);
        }

        private void CopyText_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText(copyText.Text);
        }

        private static DialogWindow Create(string title, Window owner, string[] buttons, string defaultButton, string cancelButton)
        {
            var window = new DialogWindow();
            window.Title = title;
            if (owner != null)
            {
                window.Owner = owner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            window._defaultButton = defaultButton;
            window.CancelButton = cancelButton;
            window.Buttons = buttons;
            return window;
        }

        /// <summary>
        /// Dialogs are opened on the UI thread; a call from a worker thread waits there for the
        /// answer.
        /// </summary>
        private static string Show(Func<string> show)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                return show();
            }
            return (string)dispatcher.Invoke(show);
        }

        private static string ShowDialog(DialogWindow window)
        {
            window.ShowDialog();
            return window.ResultButton;
        }

        public static string ShowDialog(string title, string message, Window owner, string[] buttons, string defaultButton, string cancelButton)
        {
            return Show(() =>
            {
                var window = Create(title, owner, buttons, defaultButton, cancelButton);
                window.Message = message;
                return ShowDialog(window);
            });
        }

        public static string ShowDialog(string title, Inline[] message, Window owner, string[] buttons, string defaultButton, string cancelButton)
        {
            return Show(() =>
            {
                var window = Create(title, owner, buttons, defaultButton, cancelButton);
                window.messageText.Inlines.AddRange(message);
                return ShowDialog(window);
            });
        }

        /// <summary>
        /// 倒计时结束时自动选择默认按键
        /// </summary>
        public static string ShowDialogSecondsYes(string title, string message, Window owner, string[] buttons, string defaultButton, string cancelButton, int seconds)
        {
            return Show(() =>
            {
                var window = Create(title, owner, buttons, defaultButton, cancelButton);
                window.Message = message;
                window.StartCountdown(seconds);
                return ShowDialog(window);
            });
        }

        /// <summary>
        /// 消息不可复制
        /// </summary>
        public static string ShowDialogNoCopy(string title, string message, Window owner, string[] buttons, string defaultButton, string cancelButton)
        {
            return Show(() =>
            {
                var window = Create(title, owner, buttons, defaultButton, cancelButton);
                window.Message = message;
                window.messageText.ContextMenu = null;
                return ShowDialog(window);
            });
        }

        /// <summary>
        /// 带"不再提示"：勾选后存入 settingKeys，之后不再显示，返回空字符串
        /// </summary>
        public static string ShowDialogAndIsHint(string title, string message, SettingKeys settingKeys, Window owner, string[] buttons, string defaultButton, string cancelButton, bool defaultCheck)
        {
            if (SettingBLL.CreateInstance().GetSetting(settingKeys).ToBoolean(false))
            {
                return string.Empty;
            }
            return Show(() =>
            {
                var window = Create(title, owner, buttons, defaultButton, cancelButton);
                window.Message = message;
                window.hintCheckBox.Visibility = Visibility.Visible;
                window.hintCheckBox.IsChecked = defaultCheck;
                string result = ShowDialog(window);
                SettingBLL.CreateInstance().SaveSetting(settingKeys, (window.hintCheckBox.IsChecked == true).ToString());
                return result;
            });
        }

        /// <summary>
        /// 消息下方另有一段可复制的文字，带标题
        /// </summary>
        public static string ShowDialog(string title, string message, string copyTitle, string copyMessage, Window owner, string[] buttons, string defaultButton, string cancelButton)
        {
            return Show(() =>
            {
                var window = Create(title, owner, buttons, defaultButton, cancelButton);
                window.Message = message;
                window.copyPanel.Visibility = Visibility.Visible;
                window.copyTitleText.Text = copyTitle;
                window.copyText.Text = copyMessage;
                return ShowDialog(window);
            });
        }

        /// <summary>
        /// 消息下方另有一段可复制的文字
        /// </summary>
        public static string ShowDialogCopyMessage(string title, string message, string copyMessage, Window owner, string[] buttons, string defaultButton, string cancelButton)
        {
            return ShowDialog(title, message, string.Empty, copyMessage, owner, buttons, defaultButton, cancelButton);
        }
    }
}
