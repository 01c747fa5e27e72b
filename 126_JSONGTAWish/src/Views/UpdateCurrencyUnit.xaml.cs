/*
 * Modal dialog that asks for an exchange rate, pre-filled from the USD entry in RateHelper's
 * rates, and returns the confirmed value through Rate.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System.Linq;
using System.Windows;
using JSON.GTA.Utilities;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// 输入汇率
    /// </summary>
    public partial class UpdateCurrencyUnit : BaseWindow
    {
        public UpdateCurrencyUnit()
        {
            InitializeComponent();

            if (RateHelper.Current.AllRates.IsEmptyAndGreaterThanZero())
            {
                var usd = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == "USD");
                // The stored rate is divided by 100 for display, e.g. a stored 650 shows as 6.5.
                // Without a USD entry the box keeps its XAML default.
                if (usd != null)
                    _rate.Text = (usd.Rate.ToDouble() / 100).ToString();
            }
        }

        /// <summary>
        /// 汇率
        /// </summary>
        public double Rate { get; set; }

        #region 控件事件

        /// <summary>
        /// 确认按钮
        /// </summary>
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Callers should read Rate only after ShowDialog returns true; Cancel leaves it at its
            // default of 0.
            this.Rate = _rate.Text.ToDouble(0);
            this.DialogResult = true;
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion
    }
}
