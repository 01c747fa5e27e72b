/*
 * Code-behind over TrackLogisticsViewModel. The list view's default collection view is filtered by
 * the selected category. Refresh, extend receipt time, search and reset each act on the view
 * model, and search, reset and category changes then re-apply the filter. Closing the window
 * disposes the view model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Order = JSON.GTA.Ali.BLL.Order;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 物流追踪（旧订单页 OrderManage）：所选订单的有运单号的包裹在后台查询物流，按状态分类（TrackLogisticsViewModel）
    /// </summary>
    public partial class TrackLogistics : BaseWindow
    {
        private readonly TrackLogisticsViewModel _viewModel;

        public TrackLogistics(Order orderBLL, IEnumerable<AliOrder> orders)
        {
            InitializeComponent();
            DataContext = _viewModel = new TrackLogisticsViewModel(this, orderBLL, orders);
            // The filter is applied once after DataContext is set, so the first display already
            // honours the view model's initial category.
            FilterItems();
        }

        private TrackLogisticsViewModel.Data[] GetSelectedItems()
        {
            return listView.SelectedItems.Cast<TrackLogisticsViewModel.Data>().ToArray();
        }

        /// <summary>
        /// 列表只显示所选分类的包裹
        /// </summary>
        private void FilterItems()
        {
            // The default view is null while ItemsSource is unset; no filter is attached in that
            // case.
            var view = CollectionViewSource.GetDefaultView(listView.ItemsSource);
            if (view != null)
            {
                // With no category selected every item passes. Assigning Filter again refreshes
                // the view, which is why each change calls FilterItems.
                view.Filter = item => _viewModel.SelectedCategory == null || _viewModel.SelectedCategory.Filter((TrackLogisticsViewModel.Data)item);
            }
        }

        private void Categories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterItems();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            var datas = GetSelectedItems();
            if (datas.Length == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return;
            }
            _viewModel.Refresh(datas);
        }

        private void ExtendsBuyerAcceptGoodsTime_Click(object sender, RoutedEventArgs e)
        {
            // Several packets of one order yield that order once, and packets without a ShipOrder
            // are dropped.
            var orders = GetSelectedItems().Select(d => d.Packet.ShipOrder).Where(o => o != null).Distinct().ToArray();
            if (orders.Length == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return;
            }
            int days = 0;
            // Days starts at 0 and is filled through ref; the extension only runs when the dialog
            // returns true.
            if (InputDialog.ShowInputDialog("请输入延长买家收货天数", ref days))
            {
                // The extension runs on a worker thread. The callback reports only errors, so
                // success passes silently.
                ThreadProxy.Execute<AliOrder[], int, AliOrder[]>(_viewModel.ExtendsBuyerAcceptGoodsTime, orders, days, result =>
                {
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                });
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Search();
            FilterItems();
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // SearchValue is cleared before Reset, so the reset view model no longer holds the old
            // search text.
            _viewModel.SearchValue = string.Empty;
            _viewModel.Reset();
            FilterItems();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            _viewModel.Dispose();
        }
    }
}
