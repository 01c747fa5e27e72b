/*
 * Formats a product's price for display. The result is a single value, or a "min - max" range when
 * the lowest and highest prices differ. The value's runtime type picks one of three branches. The
 * DRPProductModel branch can add retail and bulk title lines. The Shopee branch falls back to a
 * base price when the range is zero. The Shopify branch shows a range or a single value. Numbers
 * use the "0.00" format, so 12.5 prints as 12.50 with the current culture's decimal separator.
 */
using System.Windows.Data;
using JSON.GTA.Entity;
using System;
using System.Text;
using System.Globalization;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Shopee.Entity;
using JSON.GTA.Shopify.Entity;

namespace JSON.GTA.Converter
{
    public class PruductPrice : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DRPProductModel)
            {
                DRPProductModel p = value as DRPProductModel;
                // A range is shown only when the two prices differ; equal prices print once, using
                // MaxPrice.
                if (p.MaxPrice != p.MinPrice)
                {
                    StringBuilder sb = new StringBuilder();
                    // When IsBulk is set, the first line gets the retail title and a second line
                    // repeats the same prices under the bulk title. Example: min 10 and max 12.5
                    // give the retail title plus "10.00 - 12.50", a line break, then the bulk
                    // title plus "10.00 - 12.50".
                    if (p.IsBulk)
                    {
                        sb.Append(lang.ProductRetailPriceTitle);
                    }
                    sb.Append(p.MinPrice.ToString("0.00"));
                    sb.Append(" - ");
                    sb.Append(p.MaxPrice.ToString("0.00"));

                    if (p.IsBulk)
                    {
                        sb.AppendLine();
                        sb.Append(lang.ProductBulkPriceTitle);
                        sb.Append(p.MinPrice.ToString("0.00"));
                        sb.Append(" - ");
                        sb.Append(p.MaxPrice.ToString("0.00"));
                    }
                    return sb.ToString();
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    if (p.IsBulk)
                    {
                        sb.Append(lang.ProductRetailPriceTitle);
                    }
                    sb.Append(p.MaxPrice.ToString("0.00"));
                    if (p.IsBulk)
                    {
                        sb.AppendLine();
                        sb.Append(lang.ProductBulkPriceTitle);
                        sb.Append(p.MaxPrice.ToString("0.00"));
                    }
                    return sb.ToString();
                }
            }
            else if (value is ShopeeProductSimply)
            {
                ShopeeProductSimply p = value as ShopeeProductSimply;
                StringBuilder sb = new StringBuilder();
                if (p.MaxPrice != p.MinPrice)
                {
                    sb.Append(p.MinPrice.ToString("0.00"));
                    sb.Append(" - ");
                    sb.Append(p.MaxPrice.ToString("0.00"));
                }
                else if (p.MaxPrice == 0)
                {
                    sb.Append(p.Price.ToString("0.00"));
                }
                else
                {
                    sb.Append(p.MaxPrice.ToString("0.00"));
                }
                return sb.ToString();
            }
            else if (value is ShopifyProductSimply)
            {
                ShopifyProductSimply p = value as ShopifyProductSimply;
                StringBuilder sb = new StringBuilder();
                if (p.MaxPrice != p.MinPrice)
                {
                    sb.Append(p.MinPrice.ToString("0.00"));
                    sb.Append(" - ");
                    sb.Append(p.MaxPrice.ToString("0.00"));
                }
                else
                {
                    sb.Append(p.MaxPrice.ToString("0.00"));
                }
                return sb.ToString();
            }
            // A null value or an unlisted type yields null, which a text binding shows as empty.
            return null;
        }
        /// <summary>
        /// Applies a percentage discount: a price of 200 with a discount of 15 gives 200 × 85 / 100
        /// = 170.
        /// </summary>
        private static double CalcBulkPrice(double price, int discount)
        {
            return price * (100 - discount) / 100;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
