/*
 * Maps a shop-type enum value to an icon image from the application's resource dictionary for WPF
 * bindings. The incoming value is re-parsed by name into ShopType. Each listed member selects its
 * own resource key, and everything else falls back to the AliExpress icon. ConvertBack is not
 * supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Converter
{
    public class ShopIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only enum values get through; null values, ints and strings go straight to the
            // default icon.
            if (value != null && value.GetType().IsEnum && !string.IsNullOrWhiteSpace(value.ToString()))
            {
                // Parsing the string form means a value from another enum type must have a name or
                // number that ShopType accepts, otherwise Enum.Parse throws.
                var key = (ShopType)Enum.Parse(typeof(ShopType), value.ToString());
                switch (key)
                {
                    // None shows the generic "more" icon rather than a platform logo.
                    case ShopType.None: return (ImageSource)Application.Current.Resources["Images_Iocn_More"];
                    case ShopType.Ali: return (ImageSource)Application.Current.Resources["Images_Iocn_AliExpress"];
                    case ShopType.Ebay: return (ImageSource)Application.Current.Resources["Images_Iocn_Ebay"];
                    case ShopType.DhGate: return (ImageSource)Application.Current.Resources["Images_Iocn_DHGate"];
                    case ShopType.Wish: return (ImageSource)Application.Current.Resources["Images_Iocn_Wish"];
                    case ShopType.Shopee: return (ImageSource)Application.Current.Resources["Images_Iocn_Shopee"];
                    case ShopType.Shopyy: return (ImageSource)Application.Current.Resources["Images_Iocn_Shopyy"];
                    case ShopType.Lazada: return (ImageSource)Application.Current.Resources["Images_Iocn_Lazada"];
                    case ShopType.Shopify: return (ImageSource)Application.Current.Resources["Images_Iocn_Shopify"];
                    case ShopType.Jumia: return (ImageSource)Application.Current.Resources["Images_Iocn_Jumia"];
                    case ShopType.Arise: return (ImageSource)Application.Current.Resources["Images_Iocn_arise"];
                    case ShopType.Choice: return (ImageSource)Application.Current.Resources["Images_Iocn_AliChoice"];
                    case ShopType.TikTok: return (ImageSource)Application.Current.Resources["Images_Iocn_TikTok"];
                }
            }
            // Any ShopType member without a case, and all non-enum input, get the AliExpress icon.
            return (ImageSource)Application.Current.Resources["Images_Iocn_AliExpress"];//默认返回
        }

        /// <summary>
        /// One-way only: any write-back from the target throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
