/*
 * Asks the user to confirm a submission and offers a "don't remind" checkbox that is saved to
 * IsNoRemindSubmit.txt in the Ali platform settings folder. The outcome goes into the static
 * IsSubmit rather than DialogResult, so callers read it after the window closes, and every
 * instance shares it. The file stores the bool text of a "remind" flag, which is the inverse of
 * the checkbox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;


namespace JSON.GTA.Ali.Views.Warehouse
{
    public partial class SubmitValidation : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// Path of the text file holding the remind flag, under the Ali platform setting directory.
        /// </summary>
        private string configUrl = Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformSettingPath(JSON.GTA.API.Contract.ShopType.Ali), "IsNoRemindSubmit.txt");

        /// <summary>
        /// 是否提交
        /// </summary>
        public static bool IsSubmit = false;
        public SubmitValidation()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because ReadConfig sets the NoRemind checkbox
            // created there.
            ReadConfig();
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // The window is closed without a DialogResult, so the static IsSubmit is the only
            // record of the choice.
            IsSubmit = false;
            this.Close();
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            IsSubmit = true;
            this.Close();
        }

        /// <summary>
        /// 不在提醒
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NoRemind_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate checkbox counts as unchecked, because GetValueOrDefault turns null
            // into false.
            WriteConfig(NoRemind.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// 写入配置文件
        /// </summary>
        /// <param name="isRemind"></param>
        private void WriteConfig(bool isRemind = false)
        {
            try
            {
                // A checked box writes "False" and an unchecked one "True"; any write error is
                // swallowed, so the click never throws.
                File.WriteAllText(configUrl, (!isRemind).ToString());
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 读取配置信息
        /// </summary>
        private void ReadConfig()
        {
            try
            {
                var json = File.ReadAllText(configUrl);
                // The box is reset before parsing, so text that is not a bool leaves it unchecked;
                // if the file cannot be read, the exception skips this line and the XAML default
                // stays.
                NoRemind.IsChecked = false;
                bool remind;
                if (bool.TryParse(json, out remind))
                {
                    // bool.TryParse accepts "True" or "False" in any letter case, so the value
                    // written by WriteConfig round-trips.
                    NoRemind.IsChecked = !remind;
                }
            }
            catch (Exception ex)
            {

            }
        }
        
    }
}
