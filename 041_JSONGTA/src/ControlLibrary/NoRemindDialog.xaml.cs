using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 带"不再提醒"的消息确认
    /// </summary>
    public partial class NoRemindDialog : BaseWindow
    {
        public NoRemindDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 返回是否勾选了"不再提醒"
        /// </summary>
        public static bool ShowDialog(string title, string message, Window owner)
        {
            var dialog = new NoRemindDialog();
            dialog.Title = title;
            dialog.messageText.Text = message;
            if (owner != null)
            {
                dialog.Owner = owner;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            dialog.ShowDialog();
            return dialog.noRemind.IsChecked == true;
        }
    }
}
