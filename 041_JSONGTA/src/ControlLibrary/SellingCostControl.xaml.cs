/*
 * Panel for entering a product's cost and shipping cost, either as a fixed freight amount or
 * through a freight template, country and weight. The constructor loads the freight templates,
 * then binds them and creates the view model. The handlers switch which inputs are visible, fill
 * the country list from the selected template and filter that list by search text. They also copy
 * view-model values into the CostPrice and ShippingPrice properties for the host to bind.
 */
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SellingCostControl.xaml 的交互逻辑
    /// </summary>
    public partial class SellingCostControl : UserControl
    {
        public SellingCostControl()
        {
            InitializeComponent();
            this.cmbEstimateType.ItemsSource = Enum.GetValues(typeof(EstimateType));
            progressBar.IsShow = true;
            // RefreshFreights runs in the first delegate and the second delegate uses its results;
            // the second is the only place _viewModel is assigned, so handlers that fire before it
            // runs see null.
            JSON.GTA.Utilities.ThreadProxy.Execute(() =>
            {
                OrderLogisticsRuleBLL.CreateInstances().RefreshFreights();
            },
            (result) =>
            {
                progressBar.IsShow = false;
                cmbShipping.ItemsSource = OrderLogisticsRuleBLL.CreateInstances().Freights;
                DataContext = _viewModel = new SellingCostControlViewModel();
            }, null);
        }

        private void cmbEstimateType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Fixed freight shows the manual shipping-cost box and hides the template, country and
            // weight inputs; any other estimate type shows the reverse.
            if (_viewModel.SelectEstimateType == EstimateType.固定运费)
            {
                txtShippingTitle.Text = "运费成本：";
                txtShipping.Visibility = Visibility.Visible;
                borShipping.Visibility = Visibility.Visible;
                cmbShipping.Visibility = Visibility.Collapsed;
                txtCountryTitle.Visibility = Visibility.Collapsed;
                cmbCountry.Visibility = Visibility.Collapsed;
                txtWeightTitle.Visibility = Visibility.Collapsed;
                txtWeight.Visibility = Visibility.Collapsed;
                borWeight.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtShippingTitle.Text = "运费模板：";
                txtShipping.Visibility = Visibility.Collapsed;
                borShipping.Visibility = Visibility.Collapsed;
                cmbShipping.Visibility = Visibility.Visible;
                txtCountryTitle.Visibility = Visibility.Visible;
                cmbCountry.Visibility = Visibility.Visible;
                txtWeightTitle.Visibility = Visibility.Visible;
                txtWeight.Visibility = Visibility.Visible;
                borWeight.Visibility = Visibility.Visible;
            }
        }
        #region 依赖属性
        /// <summary>
        /// Outputs for the host, set from the view model in the text-changed handlers below.
        /// </summary>
        public static readonly DependencyProperty CostPriceProperty = DependencyProperty.Register("CostPrice", typeof(double), typeof(SellingCostControl), new PropertyMetadata(default(double)));
        public double CostPrice
        {
            get { return (double)GetValue(CostPriceProperty); }
            set { SetValue(CostPriceProperty, value); }
        }
        public static readonly DependencyProperty ShippingPriceProperty = DependencyProperty.Register("ShippingPrice", typeof(double), typeof(SellingCostControl), new PropertyMetadata(default(double)));
        public double ShippingPrice
        {
            get { return (double)GetValue(ShippingPriceProperty); }
            set { SetValue(ShippingPriceProperty, value); }
        }
        #endregion

        SellingCostControlViewModel _viewModel;
        private void cmbShipping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModel.SelectFreightId > 0)
            {
                // Collects the distinct CountryCode values of the chosen template's freight items
                // and maps each to its Chinese name when it matches a known country's English name
                // or code, ignoring case; for example, "us" matches code "US". Values with no
                // match are listed as they are.
                List<string> items = OrderLogisticsRuleBLL.CreateInstances().Freights.FirstOrDefault(s => s.SeqId == _viewModel.SelectFreightId).LogisticsFreightItems.Select(s => s.CountryCode).Distinct().ToList();
                List<string> temp = new List<string>();
                foreach (var item in items)
                {
                    var lAestimateinfo = CountryCodeBll.EnsureInstance().CountryCodes.FirstOrDefault(i => string.Compare(item, i.EnName, true) == 0 || string.Compare(item, i.Code, true) == 0);
                    if (lAestimateinfo != null)
                    {
                        temp.Add(lAestimateinfo.CnName);
                    }
                    else
                    {
                        temp.Add(item); ;
                    }
                }

                _viewModel.Countrys = temp;
            }
        }

        private void txtShipping_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_viewModel != null)
                this.SetCurrentValue(ShippingPriceProperty, _viewModel.ShippingCost);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_viewModel != null)
                this.SetCurrentValue(CostPriceProperty, _viewModel.Cost);
        }
        /// <summary>
        /// Last text typed into the country search box, read by filter.
        /// </summary>
        string searchText;
        private void cmbLogisticsService2_SearchEvent(object sender, TextChangedEventArgs e)
        {
            TextBox box = (TextBox)sender;
            searchText = box.Text;
            CollectionViewSource collectionViewSource = (CollectionViewSource)FindResource("CountrysViewSource");
            collectionViewSource?.View?.Refresh();
        }

        private void CollectionViewSource2_Filter(object sender, FilterEventArgs e)
        {
            filter(e);
        }
        private void filter(FilterEventArgs e)

        {
            var item = e.Item.ToString();

            if (string.IsNullOrWhiteSpace(searchText))
            {
                e.Accepted = true;
                return;
            }
            // Items are Chinese names or raw codes. For a known name, the item is accepted if the
            // item, the name or its code contains the search text, so searching "US" accepts a
            // country whose code is "US" even though its Chinese name lacks those letters. An
            // unknown item must contain the text itself, and Contains is case-sensitive.
            var model = JSON.GTA.BLL.CountryCodeBll.EnsureInstance().CountryCodes.FirstOrDefault(i => string.Compare(item, i.CnName, true) == 0);
            if (model == null)
            {
                e.Accepted = item.Contains(searchText);
            }
            else
            {
                e.Accepted = item.Contains(searchText) || model.CnName.Contains(searchText) || model.Code.Contains(searchText);
            }

        }

        private void cmbCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            string str = box.SelectedItem?.ToString();
            // Maps the shown Chinese name back to its country code; a raw code that was listed
            // unmapped is passed through as it is.
            var model = JSON.GTA.BLL.CountryCodeBll.EnsureInstance().CountryCodes.FirstOrDefault(i => string.Compare(str, i.CnName, true) == 0);
            if (model != null)
            {
                _viewModel.SelectCountryCode = model.Code;
            }
            else
            {
                _viewModel.SelectCountryCode = str;
            }
        }
    }
}
