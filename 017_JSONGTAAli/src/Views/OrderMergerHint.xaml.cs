/*
 * A dialog that asks how to merge orders and returns the answer through DialogResult, IsAllMerge
 * and SelectMergeType. The EU-merge choice is read from the saved setting JSON_GTA_Ali_EuMerge
 * when the window opens, the checkbox can change it, and either merge button writes it back.
 * Cancel saves nothing.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderMergerHint.xaml 的交互逻辑
    /// </summary>
    public partial class OrderMergerHint : BaseWindow
    {
        public OrderMergerHint(bool isShowEuMerge)
        {
            InitializeComponent();
            // The EU-merge checkbox is shown only when the caller asks for it. A value loaded from
            // the setting is still saved when the checkbox is hidden.
            this.chkIsMergeEu.Visibility = isShowEuMerge ? System.Windows.Visibility.Visible : Visibility.Collapsed;
            var mergeConfig = SettingBLL.CreateInstance().GetSetting(JSON.GTA.Entity.SettingKeys.JSON_GTA_Ali_EuMerge);
            if (!string.IsNullOrWhiteSpace(mergeConfig))
            {
                // Enum.Parse throws if the stored text is not a name in EuMergeType. When the
                // setting is blank, SelectMergeType keeps the enum's default value.
                EuMergeType mergeT = (EuMergeType)Enum.Parse(typeof(EuMergeType), mergeConfig);

                // Only Merge starts the checkbox as checked. Any other stored value leaves it
                // unchecked.
                if (mergeT == (EuMergeType.Merge))
                {
                    this.chkIsMergeEu.IsChecked = true;
                }
                this.SelectMergeType = mergeT;
            }
        }

        /// <summary>
        /// 忽略已合单的订单
        /// </summary>
        public bool IsAllMerge { get; private set; }
        public EuMergeType SelectMergeType { get; private set; }
        /// <summary>
        /// 选择单据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IgnroeMerged_Click(object sender, RoutedEventArgs e)
        {
            // The current merge type is saved before the dialog closes. IsAllMerge set to true
            // tells the caller to skip orders that are already merged.
            SettingBLL.CreateInstance().SaveSetting(JSON.GTA.Entity.SettingKeys.JSON_GTA_Ali_EuMerge, this.SelectMergeType.ToString());
            this.IsAllMerge = true;
            this.DialogResult = true;
        }
        /// <summary>
        /// 选择单据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FullMerger_Click(object sender, RoutedEventArgs e)
        {
            SettingBLL.CreateInstance().SaveSetting(JSON.GTA.Entity.SettingKeys.JSON_GTA_Ali_EuMerge, this.SelectMergeType.ToString());
            // Saves the setting the same way as the ignore button but reports IsAllMerge as false.
            this.IsAllMerge = false;
            this.DialogResult = true;
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox maps directly to the two values: checked means Merge and unchecked
            // means NotMerge.
            if (this.chkIsMergeEu.IsChecked == true)
            {
                this.SelectMergeType = EuMergeType.Merge;
            }
            else
            {
                this.SelectMergeType = EuMergeType.NotMerge;
            }
        }
    }
}
