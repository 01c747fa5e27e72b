/*
 * A dialog that asks for a blacklist reason: confirming with a filled _why box closes it with
 * true, and the other button closes it with false.
 */
namespace JSON.GTA.Ali.Views
{
    using JSON.GTA.ControlLibrary;
    using System;

    /// <summary>
    /// AddMyBlackList.xaml 的交互逻辑
    /// </summary>
    public partial class AddMyBlackList : BaseWindow
    {
        public AddMyBlackList()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Whitespace-only text counts as blank; in that case the prompt is shown and the
            // dialog stays open.
            if (!String.IsNullOrWhiteSpace(_why.Text))
            {
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入拉入黑名单原因");
                return;
            }
        }

        private void Button1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
