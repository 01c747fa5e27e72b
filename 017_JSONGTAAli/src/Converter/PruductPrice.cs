/*
 * Formats the retail price, and optionally the bulk price, of an AliProductItem or AliProduct as
 * display text. Each price line holds a title, a currency code, a symbol and either a min-max
 * range or a single price, all with two decimals. When the item is a bulk item, a second line
 * shows the same prices after the bulk discount. Any other value type gives null, and ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Converter
{
    public class PruductPrice : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both branches build the same layout. When MinPrice equals MaxPrice only MaxPrice is
            // shown; otherwise the text reads as a range from MinPrice to MaxPrice.
            if (value is AliProductItem)
            {
                AliProductItem itm = value as AliProductItem;
                if (itm.MaxPrice != itm.MinPrice)
                {
                    var sb = new StringBuilder();
                    sb.Append(lang.ProductRetailPriceTitle);
                    sb.Append(itm.Currency);
                    sb.Append(Symbol(itm.Currency));
                    sb.Append(" ");
                    // "0.00" always prints two decimals, so 5 becomes 5.00, using the current
                    // thread culture's decimal separator.
                    sb.Append(itm.MinPrice.ToString("0.00"));
                    sb.Append(" - ");
                    sb.Append(itm.MaxPrice.ToString("0.00"));
                    // The bulk line starts on a new line through AppendLine and applies the
                    // discount to both ends of the range, so 10.00 - 20.00 with BulkDiscount 10
                    // becomes 9.00 - 18.00.
                    if (itm.IsBulk)
                    {
                        sb.AppendLine();
                        sb.Append(lang.ProductBulkPriceTitle);
                        sb.Append(itm.Currency);
                        sb.Append(Symbol(itm.Currency));
                        sb.Append(" ");
                        sb.Append(CalcBulkPrice(itm.MinPrice, itm.BulkDiscount).ToString("0.00"));
                        sb.Append(" - ");
                        sb.Append(CalcBulkPrice(itm.MaxPrice, itm.BulkDiscount).ToString("0.00"));
                    }
                    return sb.ToString();
                }
                else
                {
                    var sb = new StringBuilder();
                    sb.Append(lang.ProductRetailPriceTitle);
                    sb.Append(itm.Currency);
                    sb.Append(Symbol(itm.Currency));
                    sb.Append(" ");
                    // The equality test compares doubles exactly, so prices that differ by any
                    // amount still take the range branch.
                    sb.Append(itm.MaxPrice.ToString("0.00"));
                    if (itm.IsBulk)
                    {
                        sb.AppendLine();
                        sb.Append(lang.ProductBulkPriceTitle);
                        sb.Append(itm.Currency);
                        sb.Append(Symbol(itm.Currency));
                        sb.Append(" ");
                        sb.Append(CalcBulkPrice(itm.MaxPrice, itm.BulkDiscount).ToString("0.00"));
                    }
                    return sb.ToString();
                }
            }
            else if (value is AliProduct)
            {
                AliProduct pro = value as AliProduct;
                if (pro.MaxPrice != pro.MinPrice)
                {
                    var sb = new StringBuilder();
                    sb.Append(lang.ProductRetailPriceTitle);
                    sb.Append(pro.Currency);
                    sb.Append(Symbol(pro.Currency));
                    sb.Append(" ");
                    sb.Append(pro.MinPrice.ToString("0.00"));
                    sb.Append(" - ");
                    sb.Append(pro.MaxPrice.ToString("0.00"));
                    if (pro.IsBulk)
                    {
                        sb.AppendLine();
                        sb.Append(lang.ProductBulkPriceTitle);
                        sb.Append(AppContext.CurrentShop.Currency);
                        sb.Append(Symbol(pro.Currency));
                        sb.Append(" ");
                        sb.Append(CalcBulkPrice(pro.MinPrice, pro.BulkDiscount).ToString("0.00"));
                        sb.Append(" - ");
                        sb.Append(CalcBulkPrice(pro.MaxPrice, pro.BulkDiscount).ToString("0.00"));
                    }
                    return sb.ToString();
                }
                else
                {
                    var sb = new StringBuilder();
                    sb.Append(lang.ProductRetailPriceTitle);
                    sb.Append(AppContext.CurrentShop.Currency);
                    sb.Append(Symbol(pro.Currency));
                    sb.Append(" ");
                    sb.Append(pro.MaxPrice.ToString("0.00"));
                    if (pro.IsBulk)
                    {
                        sb.AppendLine();
                        sb.Append(lang.ProductBulkPriceTitle);
                        sb.Append(pro.Currency);
                        sb.Append(Symbol(pro.Currency));
                        sb.Append(" ");
                        sb.Append(CalcBulkPrice(pro.MaxPrice, pro.BulkDiscount).ToString("0.00"));
                    }
                    return sb.ToString();
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Treats discount as a whole-number percentage off: 100.00 with discount 20 gives 100 * 80
        /// / 100.0 = 80.00. A discount above 100 yields a negative price, and zero leaves the price
        /// unchanged.
        /// </summary>
        private static double CalcBulkPrice(double price, int discount)
        {
            return price * (100 - discount) / 100.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only USD and CNY map to a symbol. Any other code, including null, gives an empty string,
        /// so only the code itself appears before the amount.
        /// </summary>
        private string Symbol(string Currency)
        {
            string sym = string.Empty;
            if (Currency == "USD")
            {
                sym = "$";
            }
            else if (Currency == "CNY")
            {
                sym = "￥";
            }

            return sym;
        }
    }
}
