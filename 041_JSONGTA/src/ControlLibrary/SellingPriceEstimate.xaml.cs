/*
 * Runs the dialog that estimates a selling price. It creates a SellingPriceEstimateViewModel as
 * its data context and fills the profit-type and exchange-rate combo boxes. It switches the
 * visible profit fields and formula text to match the chosen profit type. Save opens a dialog that
 * is handed the view model, and delete asks for confirmation first. OK copies the view model's
 * converted price into Price and closes with DialogResult true, for the caller to read afterwards.
 */
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SellingPriceEstimate.xaml 的交互逻辑
    /// </summary>
    public partial class SellingPriceEstimate : BaseWindow
    {

        private SellingPriceEstimateViewModel _viewModel;

        public double Price { get; private set; }

        public SellingPriceEstimate()
        {
            InitializeComponent();
            // The combo box lists every ProfitType value.
            cmbEstimate.ItemsSource = Enum.GetValues(typeof(ProfitType));
            this.DataContext = _viewModel = new SellingPriceEstimateViewModel();
            cmbExchange.ItemsSource = RateHelper.Current.AllRates;//获取系统中的汇率
            // The first rate is chosen by default. Its setter runs the price conversion, which
            // does nothing until Estimate is positive.
            _viewModel.SelectExchange = RateHelper.Current.AllRates.First();
        }

        private void cmbEstimate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The mode is read from the view model, not from the event arguments. Cost-profit mode
            // shows the cost-profit grid, and selling-profit mode shows the selling-profit field
            // instead.
            if (_viewModel.SelectEstimateType == ProfitType.成本利润)
            {
                txtCostProfit.Text = "成本利润：";
                txtSellingProfit.Visibility = Visibility.Collapsed;
                borSellingProfit.Visibility = Visibility.Collapsed;
                gridCostProfit.Visibility = Visibility.Visible;
                txtCalculate.Text = "估算售价=【(采购成本+运输费用)×(1+成本利润率)+固定利润】 / (1 - 平台佣金率）";
            }
            else
            {
                txtCostProfit.Text = "销售利润：";
                txtSellingProfit.Visibility = Visibility.Visible;
                borSellingProfit.Visibility = Visibility.Visible;
                gridCostProfit.Visibility = Visibility.Collapsed;
                txtCalculate.Text = "估算售价 = (采购成本 + 运输费用) /(1 - 销售利润率 - 平台佣金率)";
            }
        }

        private void Exchange_Click(object sender, RoutedEventArgs e)
        {
            ExchangeRate exchange = new ExchangeRate();
            exchange.ShowDialog();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            SaveEstimateTemplate setting = new SaveEstimateTemplate(_viewModel);
            setting.ShowDialog();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The template to delete is carried in the Tag of the clicked Hyperlink.
            EstimateTemplate template = (sender as Hyperlink).Tag as EstimateTemplate;
            if (MessageBoxHelper.Confirm("确定删除模板" + template.Name + "?"))
            {
                _viewModel.Delete(template);
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Price is the view model's converted price at the moment OK is pressed.
            Price = _viewModel.Conversion;
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        { 
            this.DialogResult = false;
        }
    }
}
