/*
 * Window for estimating profit. It binds a ProfitEstimateViewModel, fills the currency combo with
 * every rate from RateHelper.Current and preselects the first one, and opens the ExchangeRate
 * dialog modally on request.
 */
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using System.Linq;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ProfitEstimate.xaml 的交互逻辑
    /// </summary>
    public partial class ProfitEstimate : BaseWindow
    {
        private ProfitEstimateViewModel _viewModel;
        public ProfitEstimate()
        {
            InitializeComponent();
            this.DataContext = _viewModel = new ProfitEstimateViewModel();
            cmbExchange.ItemsSource = RateHelper.Current.AllRates;
            // Selecting a rate triggers the view model's price conversion; if there are no rates,
            // SelectExchange stays null and the conversion is skipped.
            _viewModel.SelectExchange = RateHelper.Current.AllRates.FirstOrDefault();
        }

        /// <summary>
        /// 进入汇率管理窗口
        /// </summary>
        private void Exchange_Click(object sender, RoutedEventArgs e)
        {
            ExchangeRate rate = new ExchangeRate();
            rate.ShowDialog();
        }

    }
}
