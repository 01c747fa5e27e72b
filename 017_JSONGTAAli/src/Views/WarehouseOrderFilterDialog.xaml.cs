using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity.Warehouse;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 勾选线上物流服务（线上发货的隐藏物流服务、物流对应的优选渠道）
    /// </summary>
    public partial class WarehouseOrderFilterDialog : BaseWindow
    {
        /// <param name="itemsSource">全部线上物流服务</param>
        /// <param name="isHidden">logisticsIds 是隐藏的服务（其余的先勾上）；否则 logisticsIds 是先勾上的服务</param>
        /// <param name="isTheOldVersion">旧版的隐藏方式（可改，见 Relust）</param>
        /// <param name="logisticsIds">服务的 LogisticsServiceId</param>
        public WarehouseOrderFilterDialog(OnlineLogisticsService[] itemsSource, bool isHidden, bool isTheOldVersion, List<string> logisticsIds)
        {
            InitializeComponent();
            ckbOldVersion.IsChecked = isTheOldVersion;
            ckbOldVersion.Visibility = isHidden ? Visibility.Visible : Visibility.Collapsed;
            listBox.ItemsSource = itemsSource;
            foreach (var service in itemsSource.Where(s => logisticsIds == null ? isHidden : logisticsIds.Contains(s.LogisticsServiceId) != isHidden))
            {
                listBox.SelectedItems.Add(service);
            }
        }

        /// <summary>
        /// 勾上的服务
        /// </summary>
        public OnlineLogisticsService[] SelectedItems
        {
            get { return listBox.SelectedItems.Cast<OnlineLogisticsService>().ToArray(); }
        }

        /// <summary>
        /// 选的隐藏方式：旧版
        /// </summary>
        public bool Relust
        {
            get { return ckbOldVersion.IsChecked == true; }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (listBox.SelectedItem == null)
            {
                MessageBoxHelper.ShowMessage("请至少勾选一个物流服务");
                return;
            }
            DialogResult = true;
        }

        private void SelectALL_Click(object sender, RoutedEventArgs e)
        {
            listBox.SelectAll();
        }
    }
}
