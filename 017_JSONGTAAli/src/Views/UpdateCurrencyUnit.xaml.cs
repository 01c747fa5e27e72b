/*
 * Dialog that shows the current currency and a suggested exchange rate for the shop currency, then
 * returns the rate the user confirms. The constructor looks up both currencies by EnName in
 * RateHelper.Current.AllRates. Confirm parses the rate text into Rate and closes with true, and
 * the caller reads Rate after ShowDialog returns.
 */
using System;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// UpdateCurrencyUnit.xaml
    /// 根据币种判断汇率，并修改币种
    /// </summary>
    public partial class UpdateCurrencyUnit
    {
        public UpdateCurrencyUnit(string shopCurrency, string currentCurrency)
        {
            InitializeComponent();
            var currentRate = RateHelper.Current.AllRates == null ? null : RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == currentCurrency);
            // Falls back to the raw currency code when no rate entry matches; both text fields get
            // the same value.
            this.storecurrency.Text = this._storecurrency.Text = currentRate != null ? currentRate.CnName : currentCurrency;
            if (RateHelper.Current.AllRates.IsEmptyAndGreaterThanZero())
            {
                var exChangeRate = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == shopCurrency);
                // Stored rates are divided by 100 for display, so a stored 650 shows as 6.5.
                if (exChangeRate != null)
                    this._rate.Text = (exChangeRate.Rate.ToDouble() / 100).ToString();
            }
        }

        public Double Rate { get; set; }
        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Confirm_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Rate is read from the text box, so a value the user typed replaces the suggested
            // one.
            this.Rate = this._rate.Text.ToDouble(0);
            this.DialogResult = true;
        }
 
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
