/*
 * Handles a product whose currency differs from the shop's. Both currency codes are taken from the
 * error message, and the products are then either converted by an exchange rate or only
 * relabelled. Ok_Click applies the chosen mode inside ThreadProxy.Execute to every summary product
 * with no ProductId and saves each one locally. It shows the progress bar until the completion
 * callback, which closes the dialog with a true result unless an error was reported. Choosing the
 * second mode in the combo box disables the rate input, because only the first mode uses it.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ProductCurrencyConverter.xaml 的交互逻辑
    /// </summary>
    public partial class ProductCurrencyConverter : BaseWindow
    {
        public ProductCurrencyConverter(string message, AliProduct product, Product productBLL)
        {
            InitializeComponent();
            this.ProductBLL = productBLL;
            aliProduct = product;

            // Each match captures the letters that follow " is ". For example, "product currency
            // is USD, shop currency is EUR" gives USD as the source and EUR as the target. With
            // fewer than two matches both properties stay null, and the title shows empty currency
            // names.
            MatchCollection mats = Regex.Matches(message, " is ([a-zA-Z]+)");
            if (mats != null && mats.Count > 1)
            {
                this.SourceCruuency = mats[0].Groups[1].Value;
                this.TargetCurrency = mats[1].Groups[1].Value;
            }
            this.txtTitle.Text = "产品币种(" + SourceCruuency + ")与店铺币种(" + TargetCurrency + ")不一致，需更换币种后再发布！";

            this.txtSource.Text = "1" + SourceCruuency + "≈";
            this.txtTarget.Text = TargetCurrency ?? "";
        }

        public string SourceCruuency { get; set; }
        public string TargetCurrency { get; set; }
        public Product ProductBLL;
        private AliProduct aliProduct;

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.progressbar.IsShow = true;

            // The selection and rate text are read into locals before the work starts, so the
            // lambda uses these values rather than reading the controls.
            int selectIndex = this.cmbSelectType.SelectedIndex;
            string ratestring = this.txtRate.Text;

            ThreadProxy.Execute(() =>
            {
                if (selectIndex == 0)  // 按汇率转换
                {
                    double rate;
                    if (double.TryParse(ratestring, out rate))
                    {
                        // Only summary products without a ProductId are changed; ToArray takes a
                        // snapshot of that selection before the loop saves products.
                        foreach (var summaryProduct in this.ProductBLL.SummaryProducts.Where(s => !s.ProductId.HasValue).ToArray())
                        {

                            AliProduct product;
                            // The product passed to the constructor is edited in place rather than
                            // reloaded, so the caller's instance also carries the new currency and
                            // prices.
                            if (summaryProduct.ID == this.aliProduct.ID)
                                product = this.aliProduct;
                            else
                                product = ProductBLL.GetLocalProductById((int)summaryProduct.ID);
                            product.Currency = TargetCurrency;
                            // 转换价格
                            if (product.HasSkuPriceList)
                            {
                                // 有sku
                                foreach (var skuItem in product.SkuPriceList)
                                {
                                    // Each price is multiplied by the rate and rounded to two
                                    // decimals with Math.Round's default midpoint-to-even rule.
                                    // For example, 10 at rate 6.535 gives 65.35.
                                    skuItem.SkuPrice = Math.Round(skuItem.SkuPrice * rate, 2);
                                }
                            }
                            else
                            {
                                // 无sku
                                product.ProductPrice = Math.Round(product.ProductPrice * rate, 2);
                            }
                            ProductBLL.EnsureLocalLatest(product, false);
                        }
                    }
                    else
                    {
                        // A rate that does not parse as a double changes no product.
                        MessageBoxHelper.ShowMessage("请输入正确的汇率！");
                    }
                }
                else
                {
                    // In the currency-only mode the prices stay as they are and only Currency is
                    // replaced before saving.
                    foreach (var summaryProduct in this.ProductBLL.SummaryProducts.Where(s => !s.ProductId.HasValue).ToArray())
                    {
                        AliProduct product = ProductBLL.GetLocalProductById((int)summaryProduct.ID);
                        product.Currency = TargetCurrency;
                        ProductBLL.EnsureLocalLatest(product, false);
                    }
                }
            },
            result =>
            {
                this.progressbar.IsShow = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    this.DialogResult = true;
                }
            });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard skips selection events raised while the window is still initializing,
            // before spRate can be relied on.
            if (this.IsInitialized)
            {
                if (this.cmbSelectType.SelectedIndex == 1)
                {
                    this.spRate.IsEnabled = false;
                }
                else
                {
                    this.spRate.IsEnabled = true;
                }
            }
        }
    }
}
