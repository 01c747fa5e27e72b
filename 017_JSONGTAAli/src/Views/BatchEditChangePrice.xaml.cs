/*
 * Lets the user change the QuotePrice of the given region price rows in one step, by setting it to
 * a value or by adding, subtracting, multiplying or dividing by it. The constructor shows the
 * number of rows and fills the mode list. The OK button passes the rows, the chosen mode and the
 * trimmed input to ChangePrice, which writes the new prices straight onto the row objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 区域价格批量调价：编辑页勾选的区域价格行，按 加/减/乘/除/设为 一个值修改它们的调价值（QuotePrice）
    /// </summary>
    public partial class BatchEditChangePrice : BaseWindow
    {
        private readonly NewNationalQuoteConfigurationItem[] _items;

        public BatchEditChangePrice(IEnumerable<NewNationalQuoteConfigurationItem> items)
        {
            InitializeComponent();
            // A null sequence becomes an empty array, so the count reads 0 and OK changes nothing.
            _items = (items ?? Enumerable.Empty<NewNationalQuoteConfigurationItem>()).ToArray();
            txtCount.Text = string.Format("已选择 {0} 条区域价格", _items.Length);
            cbMode.ItemsSource = new Dictionary<CalcMode, string>
            {
                { CalcMode.Override, "设为" }, { CalcMode.Add, "加" }, { CalcMode.Substract, "减" }, { CalcMode.Multiple, "乘" }, { CalcMode.Devided, "除" }
            };
            // Preselects the first mode in the list.
            cbMode.SelectedIndex = 0;
        }

        /// <summary>
        /// 按调价方式改每一行的调价值（保留两位小数）；值不是数字或除以 0 时抛出异常、不改任何行
        /// </summary>
        public static void ChangePrice(IEnumerable<NewNationalQuoteConfigurationItem> items, CalcMode mode, string value)
        {
            decimal number;
            // The whole input is checked before the loop, so a bad value throws before any row is
            // touched.
            if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                throw new ArgumentException("请输入数字");
            if (mode == CalcMode.Devided && number == 0)
                throw new ArgumentException("除数不能为 0");
            var list = items.ToArray();
            foreach (var item in list)
            {
                decimal old;
                // If a row's current price is empty or not a number, TryParse leaves old at 0, so
                // for example adding 5 gives "5".
                decimal.TryParse(item.QuotePrice, NumberStyles.Number, CultureInfo.InvariantCulture, out old);
                decimal result;
                switch (mode)
                {
                    case CalcMode.Add: result = old + number; break;
                    case CalcMode.Substract: result = old - number; break;
                    case CalcMode.Multiple: result = old * number; break;
                    case CalcMode.Devided: result = old / number; break;
                    case CalcMode.None: result = old; break;
                    // Override, and any mode not listed above, replaces the old value with the
                    // input.
                    default: result = number; break;
                }
                // Math.Round uses banker's rounding, and "0.##" drops trailing zeros: 10 divided
                // by 3 is stored as "3.33", 2.345 as "2.34", and 12.5 × 1.1 as "13.75".
                item.QuotePrice = Math.Round(result, 2).ToString("0.##", CultureInfo.InvariantCulture);
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ChangePrice(_items, (CalcMode)cbMode.SelectedValue, txtValue.Text.Trim());
                DialogResult = true;
            }
            catch (ArgumentException ex)
            {
                // On a bad value only the message is shown and the dialog stays open, so the user
                // can correct the input.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
    }
}
