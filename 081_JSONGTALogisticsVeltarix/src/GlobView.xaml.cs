/*
 * Drives the order window. The private constructor binds a GlobViewModel and fills the channel
 * list, and the static ShowDialog opens the window on the UI thread, marshalling through the
 * Dispatcher when called from another thread. Each button starts from the rows returned by
 * GetSelected. Channel, optimal-channel, package and submit actions go through Run, which also
 * requires GlobContext.Current.VerifyUser and hands the work to ThreadProxy, while delete and
 * print call the view model directly.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// Veltarix订单主界面：选择渠道、提交、撤销与打印选中的订单
    /// </summary>
    public partial class GlobView : BaseWindow
    {
        private readonly GlobViewModel _viewModel;

        private GlobView(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            DataContext = _viewModel = new GlobViewModel(this, datas, type);
            channels.ItemsSource = GlobContext.Current.ChannelsWithNull;
        }

        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (Application.Current.IsUIThread())
            {
                return new GlobView(datas, type).ShowDialog() == true;
            }
            // From another thread this re-enters the same method through Dispatcher.Invoke, which
            // then takes the UI-thread branch; Invoke returns object, hence the cast.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        /// <summary>
        /// 选中的订单，没有选中时提示并返回null
        /// </summary>
        private GlobOrder[] GetSelected()
        {
            var selected = orders.SelectedItems.Cast<GlobOrder>().ToArray();
            // An empty selection shows a prompt and returns null, not an empty array, so every
            // caller checks for null.
            if (selected.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请先选择订单");
                return null;
            }
            return selected;
        }

        /// <summary>
        /// 在后台执行，出错时交给上下文处理
        /// </summary>
        private void Run(Action<GlobOrder[]> action)
        {
            var selected = GetSelected();
            // The selection is checked first, so with nothing selected VerifyUser is never called.
            if (selected != null && GlobContext.Current.VerifyUser())
            {
                ThreadProxy.Execute(action, selected, r => { if (r.HasError) GlobContext.Current.HandleException(r.Error); });
            }
        }

        private void SetChannel_Click(object sender, RoutedEventArgs e)
        {
            var channel = channels.SelectedValue as string;
            // A value of "NULL" is rejected the same way as a blank one.
            if (string.IsNullOrWhiteSpace(channel) || channel == "NULL")
            {
                MessageBoxHelper.ShowMessage("请选择渠道");
                return;
            }
            Run(datas => _viewModel.VerifyChannel(datas, channel));
        }

        private void Optimality_Click(object sender, RoutedEventArgs e)
        {
            // Uses the optimality way and channel kind stored in the package settings instead of
            // asking the user.
            Run(datas => _viewModel.VerifyChannel(datas, GlobContext.Current.Package.OptimalityWay, GlobContext.Current.Package.ChannelKind));
        }

        private void SetPackage_Click(object sender, RoutedEventArgs e)
        {
            Run(_viewModel.SetPackage);
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            Run(_viewModel.SubmitSelect);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var selected = GetSelected();
            if (selected != null)
            {
                _viewModel.Delete(selected);
            }
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            var selected = GetSelected();
            if (selected != null)
            {
                _viewModel.PrintSelect(selected);
            }
        }

        private void QueryUser_Click(object sender, RoutedEventArgs e)
        {
            GlobQueryUser.ShowDialog(this);
        }

        private void QueryFund_Click(object sender, RoutedEventArgs e)
        {
            QueryFund.ShowDialogView(this);
        }
    }
}
