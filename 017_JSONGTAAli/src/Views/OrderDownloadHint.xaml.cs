/*
 * A confirmation dialog that records a saved setting under the key "HighSetter" and reports
 * through DialogResult whether the user confirmed or closed it.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderDownloadHint.xaml 的交互逻辑
    /// </summary>
    public partial class OrderDownloadHint : BaseWindow
    {
        public OrderDownloadHint()
        {
            InitializeComponent();
        }
        /// <summary>
        /// OK_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The same setting is saved on both buttons, so confirming and closing differ only in
            // the DialogResult the caller receives.
            AppUtility.SaveForSetting("HighSetter", "true");
            DialogResult = true;
        }

        /// <summary>
        /// Close_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            AppUtility.SaveForSetting("HighSetter", "true");
            DialogResult = false;
        }
    }
}
