/*
 * Confirmation dialog that shows a message with an OK button or, when asked, Yes and No buttons,
 * and records the answer in isYesOrNo: true for Yes or OK, false for No, null for Cancel. Every
 * button sets DialogResult to true, so callers can tell the answers apart only through isYesOrNo.
 */
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// StorageConfirm.xaml 的交互逻辑
    /// </summary>
    public partial class StorageConfirm : BaseWindow
    {
        public StorageConfirm(string message, bool isShowYesOrNo)
        {
            InitializeComponent();
            this.txtMessage.Text = message;

            if (isShowYesOrNo)
            {
                this.butNo.Visibility = System.Windows.Visibility.Visible;
                this.butYes.Visibility = System.Windows.Visibility.Visible;

                // Hidden keeps OK's layout space while Yes and No are shown.
                this.butOk.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Only builds the path of InventoryRateConfig.txt in the settings folder; no file is read
        /// or written here.
        /// </summary>
        private string GetPageSizeFilePath()
        {
            var path = AppUtility.SettingsPath;

            path = System.IO.Path.Combine(path, "InventoryRateConfig.txt");

            return path;
        }


        /// <summary>
        /// 是否正确
        /// </summary>
        public bool? isYesOrNo
        {
            get;
            private set;
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            isYesOrNo = true;
            this.DialogResult = true;

        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            isYesOrNo = false;
            this.DialogResult = true;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            isYesOrNo = true;
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            isYesOrNo = null;
            this.DialogResult = true;
        }

    }
}
