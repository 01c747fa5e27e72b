/*
 * Asks for a profit type and an estimation type and remembers both in settings. On OK it maps the
 * pair to a SelectEstimateType and opens BatchEstimatePrice with the product, the items and the
 * SKU flag. This window closes with a true result only if that child dialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// BatchEstimate.xaml 的交互逻辑
    /// </summary>
    public partial class BatchEstimate : BaseWindow
    {
        AliProductItem[] _productItems;
        /// <summary>
        /// Passed through to BatchEstimatePrice, and used here only to choose the title.
        /// </summary>
        bool _isSku = false;
        Product product;
        public BatchEstimate(Product product, AliProductItem[] productItems, bool isSku)
        {
            InitializeComponent();
            this.product = product;
            cmbProType.ItemsSource = Enum.GetValues(typeof(ProfitType));
            cmbEstimaType.ItemsSource = Enum.GetValues(typeof(EstimateType));
            // Both settings hold enum names saved by Ok_Click. Enum.Parse throws ArgumentException
            // on a name that is not a member. Empty settings fall back to the defaults below.
            var proTypeValue = SettingBLL.CreateInstance().GetSetting(SettingKeys.BatchEstimateProType);
            var estimaTypeValue = SettingBLL.CreateInstance().GetSetting(SettingKeys.BatchEstimateEstimaType);
            if (!string.IsNullOrWhiteSpace(proTypeValue))
            {
                cmbProType.SelectedItem = (ProfitType)Enum.Parse(typeof(ProfitType), proTypeValue);
            }
            else
            {
                cmbProType.SelectedItem = ProfitType.成本利润;
            }
            if (!string.IsNullOrWhiteSpace(estimaTypeValue))
            {
                cmbEstimaType.SelectedItem = (EstimateType)Enum.Parse(typeof(EstimateType), estimaTypeValue);
            }
            else
            {
                cmbEstimaType.SelectedItem = EstimateType.固定运费;
            }
            _productItems = productItems;
            _isSku = isSku;
            if (_isSku)
            {
                this.Title = "规格属性SKU批量估算";
            }
            else
            {
                this.Title = "产品批量估算";
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // The constructor always sets both selections, so these casts see a value unless the
            // user clears a combo.
            var proType=(ProfitType)cmbProType.SelectedItem;
            var estimaType=(EstimateType)cmbEstimaType.SelectedItem;
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.BatchEstimateProType, proType.ToString());
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.BatchEstimateEstimaType, estimaType.ToString());
            // The initial value also covers any pair not matched by the four checks below.
            var selectEstimateType = SelectEstimateType.cost_fixed;
            if (proType == ProfitType.成本利润 && estimaType == EstimateType.固定运费)
            {
                selectEstimateType = SelectEstimateType.cost_fixed;
            }
            if (proType == ProfitType.成本利润 && estimaType == EstimateType.运费模板)
            {
                selectEstimateType = SelectEstimateType.cost_temp;
            }
            if (proType == ProfitType.销售利润 && estimaType == EstimateType.固定运费)
            {
                selectEstimateType = SelectEstimateType.sell_fixed;
            }
            if (proType == ProfitType.销售利润 && estimaType == EstimateType.运费模板)
            {
                selectEstimateType = SelectEstimateType.sell_temp;
            }
            var win = new BatchEstimatePrice(product, selectEstimateType, _productItems, _isSku);
            win.Owner = this;
            // Any result other than true keeps this window open so the types can be changed and
            // tried again.
            if (win.ShowDialog() == true)
            {
                this.DialogResult = true;
            }
        }
    }
}
