/*
 * Lists one logistics company's orders and lets the user submit a single order or all unsubmitted
 * ones on a background thread. Each button handler delegates to the ViewModels instance built in
 * the constructor, which holds Datas, the token prompt and the submit methods. A submit first
 * needs InputToken to succeed and the user to confirm. SubmitCallback then reports errors or
 * offers to remove submitted rows, and the window closes with DialogResult true once no rows
 * remain.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.Ralvivan
{
    /// <summary>
    /// LogisticsOrders.xaml 的交互逻辑：编辑并提交订单到俄速通/亚欧快运
    /// </summary>
    public partial class LogisticsOrders : BaseWindow
    {
        private readonly ViewModels _viewModels;

        /// <summary>
        /// 布尔取反(已提交的订单不能再提交)
        /// </summary>
        public static readonly IValueConverter Not = new NotConverter();

        public LogisticsOrders(LogisticsCompany company, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            Title = string.Format("提交到{0}", company.GetDisplayName());
            DataContext = _viewModels = new ViewModels(this, company, datas, type);
        }

        internal static bool ShowDialog(LogisticsCompany company, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Off the UI thread the call re-runs itself through the dispatcher; either way the
            // result is true only if the window closed with DialogResult true.
            if (Application.Current.IsUIThread())
            {
                return new LogisticsOrders(company, datas, type).ShowDialog() == true;
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<LogisticsCompany, ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), company, datas, type);
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModels.InputToken() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // The row's button carries its RusOrder in Tag; SubmitSingle runs on a worker
                // thread and SubmitCallback receives its bool result.
                ThreadProxy.Execute<RusOrder, bool>(_viewModels.SubmitSingle, (RusOrder)((Button)sender).Tag, SubmitCallback);
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModels.InputToken() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // The list of unsubmitted rows is copied here on the UI thread, so rows already
                // marked IsSubmitted are not sent again.
                ThreadProxy.Execute<RusOrder[], bool>(_viewModels.SubmitAll, _viewModels.Datas.Where(d => !d.IsSubmitted).ToArray(), SubmitCallback);
            }
        }

        private void SubmitCallback(ThreadProxyCallbackResult obj)
        {
            // An error is shown and nothing else happens; a true result asks whether to drop the
            // submitted rows; a false result does nothing.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else if ((bool)obj.Result && MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray copies the matching rows first, because removing items from Datas while
                // enumerating it would throw.
                foreach (var order in _viewModels.Datas.Where(d => d.IsSubmitted).ToArray())
                {
                    _viewModels.Datas.Remove(order);
                }
                // An emptied list means every order was submitted and removed, so the window
                // closes as a success.
                if (_viewModels.Datas.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MappingWays();
        }

        private void SetSender_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.SetSender();
        }

        private void InputToken_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.InputToken(true);
        }

        private class NotConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Null or any non-bool value counts as false and converts to true; ConvertBack
                // applies the same negation, so two-way bindings round-trip.
                return !(value is bool && (bool)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(value is bool && (bool)value);
            }
        }
    }
}
