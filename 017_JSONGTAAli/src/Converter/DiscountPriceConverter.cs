/*
 * Turns a product bound in WPF into a one-line discount price label. It accepts an AliProductItem
 * or an AliProduct, and both branches read the same MinDiscountPrice and MaxDiscountPrice pair and
 * build the same text. The label is the localized title, the current shop's currency code, the
 * symbol from Symbol, a space, then either "min - max" or a single price, each with two decimals.
 * Any other input, including null, yields null, and ConvertBack is not supported.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    public class DiscountPriceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is AliProductItem)
            {

                AliProductItem ProductItem = value as AliProductItem;
                // A range is shown only when the two prices differ: min 3.5 and max 12 in a USD
                // shop print as the title followed by "USD$ 3.50 - 12.00".
                if (ProductItem.MaxDiscountPrice != ProductItem.MinDiscountPrice)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(lang.ProductDiscountPriceTitle);
                    sb.Append(AppContext.CurrentShop.Currency);
                    sb.Append(Symbol(AppContext.CurrentShop.Currency));
                    sb.Append(" ");
                    sb.Append(ProductItem.MinDiscountPrice.ToString("0.00"));
                    sb.Append(" - ");
                    sb.Append(ProductItem.MaxDiscountPrice.ToString("0.00"));
                    return sb.ToString();
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(lang.ProductDiscountPriceTitle);
                    sb.Append(AppContext.CurrentShop.Currency);
                    sb.Append(Symbol(AppContext.CurrentShop.Currency));
                    sb.Append(" ");
                    // The prices are equal here, so the maximum stands for both: 7 prints as
                    // "7.00".
                    sb.Append(ProductItem.MaxDiscountPrice.ToString("0.00"));
                    return sb.ToString();
                }
            }
            else if (value is AliProduct)
            {

                // Same formatting as the AliProductItem branch, applied to the product type.
                AliProduct ProductItem = value as AliProduct;
                if (ProductItem.MaxDiscountPrice != ProductItem.MinDiscountPrice)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(lang.ProductDiscountPriceTitle);
                    sb.Append(AppContext.CurrentShop.Currency);
                    sb.Append(Symbol(AppContext.CurrentShop.Currency));
                    sb.Append(" ");
                    sb.Append(ProductItem.MinDiscountPrice.ToString("0.00"));
                    sb.Append(" - ");
                    sb.Append(ProductItem.MaxDiscountPrice.ToString("0.00"));
                    return sb.ToString();
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(lang.ProductDiscountPriceTitle);
                    sb.Append(AppContext.CurrentShop.Currency);
                    sb.Append(Symbol(AppContext.CurrentShop.Currency));
                    sb.Append(" ");
                    sb.Append(ProductItem.MaxDiscountPrice.ToString("0.00"));
                    return sb.ToString();
                }
            }
            // Reached for null and for any type other than the two product types.
            return null;

        }
        //计算批发价
        private static double CalcBulkPrice(double price, int discount)
        {
            // The discount is a percentage taken off: price 80 with discount 15 gives 80 * 85 /
            // 100.0 = 68.
            return price * (100 - discount) / 100.0;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only USD and CNY map to a symbol; any other code gives an empty string, so the label
        /// then shows just the code.
        /// </summary>
        private string Symbol(string Currency)
        {
            string _Symbol = string.Empty;
            if (Currency == "USD")
            {
                _Symbol = "$";
            }
            else if (Currency == "CNY")
            {
                _Symbol = "￥";
            }
            return _Symbol;
        }
    }
}
