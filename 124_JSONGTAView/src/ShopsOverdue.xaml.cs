/*
 * Lists the given online shops in a window, opens a fixed renewal page in the browser on request,
 * and stores or clears a setting timestamp when the checkbox changes.
 */
using System;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.View
{
    /// <summary>
    /// ShopsOverdue.xaml 的交互逻辑
    /// </summary>
    public partial class ShopsOverdue : BaseWindow
    {
        /// <summary>
        /// Fixed page address opened by Renewal_Click.
        /// </summary>
        string GetUrl = "https://marketplace.aliexpress.com/web/detail.html?articleCode=FW_GOODS-1000527472";

        public ShopsOverdue(OnlineShop[] onlineShop)
        {
            InitializeComponent();
            _itemsControl.ItemsSource = onlineShop;
        }

        private void Renewal_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WebUtility.OpenUrl(GetUrl);
        }


        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

 
        /// <summary>
        /// Handles both states: checked saves the current local time as "yyyy-MM-dd HH:mm:ss" under
        /// MemberNoticeShopTime, and unchecked saves null to the same key.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                GTA.BLL.SettingBLL.CreateInstance().SaveSetting(SettingKeys.MemberNoticeShopTime, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else
            {
                GTA.BLL.SettingBLL.CreateInstance().SaveSetting(SettingKeys.MemberNoticeShopTime, null);
            }
        }
    }
}
