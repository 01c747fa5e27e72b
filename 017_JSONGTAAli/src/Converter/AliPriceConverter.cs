/*
 * Builds the declared-value text for an AliOrder. For each product line, quantity times price is
 * added to a total, with both capped by the shop's declare settings. The total is scaled by
 * DeclareValuePer and shown to two decimals after a currency symbol. The settings come from the
 * order's own shop, while the symbol and the price conversion follow AppContext.CurrentShop.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    class AliPriceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            AliOrder model = value as AliOrder;

            double co = 0;
            var setter = SettingBLL.CreateInstance().GetDeclareSetter(model.CurrentShop);
            // When this check fails the loop is skipped, co stays 0 and the text ends in 0.00.
            if (model.OrderProducts.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in model.OrderProducts)
                {
                    int quantity = item.Quantity;
                    double price = GetPrice(item.DeclaredValue);
                    // A MaxDeclareValue that does not parse is swallowed by the empty catch and
                    // leaves the price uncapped. With a cap of "20", a price of 35 becomes 20.
                    if (!string.IsNullOrWhiteSpace(setter?.MaxDeclareValue))
                    {
                        try
                        {
                            if (price > double.Parse(setter.MaxDeclareValue))
                            {
                                price = double.Parse(setter.MaxDeclareValue);
                            }
                        }
                        catch{ }
                    }
                    // The same rule caps quantity. With MaxProductNumber "5", a quantity of 8
                    // counts as 5, and text that does not parse leaves the quantity as it is.
                    if (!string.IsNullOrWhiteSpace(setter?.MaxProductNumber))
                    {
                        try
                        {
                            if (quantity > int.Parse(setter.MaxProductNumber))
                            {
                                quantity = int.Parse(setter.MaxProductNumber);
                            }
                        }
                        catch { }
                    }
                    // Example: 3 items at a capped price of 20 add 60 to the total.
                    co +=  quantity* price;
                }
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(Symbol(AppContext.CurrentShop.Currency)); 
            sb.Append(" ");
            // With co 60 and DeclareValuePer 0.5 this prints 30.00. A null setter makes the
            // product null, and GetValueOrDefault turns that into 0.00.
            sb.Append((co * setter?.DeclareValuePer).GetValueOrDefault().ToString("0.00"));
            return sb.ToString();
        }

        /// <summary>
        /// Returns the price unchanged when the current shop's currency is unset or is USD in any
        /// letter case. Otherwise it converts the amount from USD to CNY through RateHelper.
        /// </summary>
        public double GetPrice(double price)
        {
            if (AppContext.CurrentShop.Currency == null)
                return price;
            if (AppContext.CurrentShop.Currency.ToUpper() == "USD")
            {
                return price;
            }
            return RateHelper.Current.GetRateConverPrice(price, "USD", "CNY", true);// 汇率转换 将美元的金额转为人名币
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Matching here is case-sensitive, unlike GetPrice. Any other currency returns an empty
        /// string, so the result then starts with the separating space.
        /// </summary>
        private string Symbol(string Currency)
        {
            string str = string.Empty;
            if (Currency == "USD")
            {
                str = "$";
            }
            else if (Currency == "CNY")
            {
                str = "￥";
            }
            return str;
        }
    }
}
