/*
 * Shows how many orders failed to forecast and lets the user copy the failed order ids to the
 * clipboard, joined by commas and without duplicates; for ids a, b, a the copied text is "a,b".
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ForecastHintMessage.xaml 的交互逻辑
    /// </summary>
    public partial class ForecastHintMessage : BaseWindow
    {
        List<string> _orderIds;
        public ForecastHintMessage(int count, List<string> orderIds)
        {
            InitializeComponent();
            this.txt.Text = string.Format("提示：当前有 {0} 笔订单预报失败！", count);
            _orderIds = orderIds;
        }
        void Close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        void Copy_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText(string.Join(",", _orderIds.Distinct()));
            MessageBoxHelper.ShowMessage("复制成功！");
        }
    }
}
