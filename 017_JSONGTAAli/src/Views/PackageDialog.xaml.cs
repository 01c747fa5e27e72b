/*
 * Asks whether goods are merged when packaging and keeps two related choices in settings. The
 * stored isProductMerge value sets the merge box's starting state. Two checkbox handlers write
 * their setting whenever they fire. OK copies the merge box into IsMerge as text and closes with a
 * true result.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// PackageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class PackageDialog : BaseWindow
    {
        public PackageDialog(OnlineShop currentShop)
        {
            if (currentShop == null)
                throw new ArgumentNullException("currentShop");

            InitializeComponent();

            // A stored "true" unchecks the merge box; any other value leaves the state set in
            // XAML.
            if (SettingBLL.CreateInstance().GetSetting(SettingKeys.isProductMerge) == "true")
            {
                merge.IsChecked = false;
            }
        }

        /// <summary>
        /// 货物合并选项
        /// </summary>
        public string IsMerge { get; set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (merge.IsChecked == true)
            {
                // IsMerge holds the text "true" or "false" rather than a bool, so callers compare
                // strings.
                this.IsMerge = "true";
            }
            else
            {
                this.IsMerge = "false";
            }

            this.DialogResult = true;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // defaultShowUpWeight is saved as the opposite of the box: a checked box stores
            // "false".
            if ((sender as CheckBox).IsChecked == true)
            {
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.defaultShowUpWeight, "false");
            }
            else
            {
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.defaultShowUpWeight, "true");
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.isProductMerge, "true");
            }
            else
            {
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.isProductMerge, "false");
            }
        }
    }
}
