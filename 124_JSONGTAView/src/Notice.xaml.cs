/*
 * Modal notice window that deletes a stored text file in the settings folder when it is
 * constructed, and lets the user open system settings or confirm.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;


namespace JSON.GTA.View
{
    /// <summary>
    /// Notice.xaml 的交互逻辑
    /// </summary>
    public partial class Notice : BaseWindow
    {
        public Notice()
        {
            InitializeComponent();
            // Runs every time the window is created. File.Delete does nothing when the file is
            // already absent.
            File.Delete(Path.Combine(AppUtility.SettingsPath, "MsOrderManager.txt"));
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            SystemSetting window = new SystemSetting();
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and returns true to
            // the caller.
            base.DialogResult = true;
        }
    }
}
