/*
 * Modal picker for one attribute value: the constructor fills the combo box with the given values,
 * one per Id, and the caller reads Value after ShowDialog returns true.
 */
using JSON.GTA.Ali.Entity;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 批量属性
    /// </summary>
    public partial class BulkChanges : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// 属性值
        /// </summary>
        public AliProductAttributeValue2 Value
        {
            get { return _combox.SelectedItem as AliProductAttributeValue2; }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="value2s"></param>
        public BulkChanges(List<AliProductAttributeValue2> value2s)
        {
            InitializeComponent();
            // DistinctBy keeps the first value for each Id, so two entries that share Id 5 appear
            // once, as the one listed first.
            _combox.ItemsSource = value2s.DistinctBy(o => o.Id);
        }

        /// <summary>
        /// 确定按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            // Confirming with nothing selected shows a message and keeps the dialog open; setting
            // DialogResult closes it.
            if(_combox.SelectedItem!= null)
            {
                base.DialogResult = true;
                return;
            }
            JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("选择项为空...");
        }

        /// <summary>
        /// 取消按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Canle_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
        }
    }
}
