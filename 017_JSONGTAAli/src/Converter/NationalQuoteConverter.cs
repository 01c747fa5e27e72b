/*
 * Turns bound data into display values for WPF bindings: it reorders product-origin values,
 * rewrites image URLs to another size suffix, adds a prefix to a limit value, maps carrier codes
 * to carrier names, and formats quote price ranges with an optional adjustment. Each converter
 * works on its own and only converts one way. The carrier converter reads its list from the
 * business-layer singleton.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// Returns an attribute's value list; for the "产地" attribute it moves the first value
    /// containing "中国" to second place.
    /// </summary>
    public class OriginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            var x = value as AliProductAttribute2ForListBox;
            
            //当属性值是产地时，并且所属国家在前面
            if (value?.ToString() == "产地" && x.Values.IsEmptyAndGreaterThanZero())
            {
                //定义顺序数据
                List<AliProductAttributeValue2> wantList = new List<AliProductAttributeValue2>();
                  
                //查找中国  
                var obj = x.Values.FirstOrDefault(o => o.ToString().Contains("中国"));
                // The new order is the original first value, then the match, then the remaining
                // values in their original order.
                if (obj!=null)
                {
                    wantList.Add(x.Values.FirstOrDefault());
                    wantList.Add(obj);

                    foreach (var item in x.Values)
                    {
                        if (item != obj&& item !=x.Values.FirstOrDefault())
                        wantList.Add(item);
                    }
                    return wantList;
                }
                // With no "中国" match, the original list is returned unchanged.
                return x.Values;
            }
            return x?.Values;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }

    public class Image20X20Convert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, empty and whitespace strings go back as they came in, so the binding shows
            // nothing.
            if (string.IsNullOrWhiteSpace(value as string))
            {
                return value;
            }

            var image = value as string;

           // Takes off any "_200x200.jpg" suffix first, so "a.jpg_200x200.jpg" becomes "a.jpg" and
           // is returned by the check below.
           image= image.Replace("_200x200.jpg", "");
            
            const string w = ".jpg_50x50.jpg";
            // The suffix check ignores case, and a string no longer than the suffix can't end with
            // it, so it is returned as it is.
            if (string.IsNullOrEmpty(image) ||image.Length <= w.Length ||
                string.Compare(image.Substring(image.Length - w.Length), w, true) != 0) return image;
            // Example: "a.jpg_50x50.jpg" becomes "a.jpg_200x200.jpg".
            return image.Replace(w, "") + ".jpg_200x200.jpg";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    [ValueConversion(typeof(decimal), typeof(System.Windows.Forms.TextBox))]
    public class InsuranceLimitSmallestConvert : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// The shared Instance lets XAML or code reuse one converter instead of creating new ones.
        /// </summary>
        static InsuranceLimitSmallestConvert()
        {
            Instance = new InsuranceLimitSmallestConvert();
        }
        public static InsuranceLimitSmallestConvert Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Null and empty values both give the fixed "not set" message; any other value gets
            // the message prefix followed by the value's text. ConvertBack below does the same.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return "尚未设置最大值";
            }
            else
                return "最大值为" + value;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return "尚未设置最大值";
            }
            else
                return "最大值为" + value;
        }
    }


    public class LogisticsCarriersCodeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
            {
                // Returns the courier name whose CourierCode equals the value's text exactly, or
                // null if the list is empty or has no match.
                if (BLL.LogisticsBLL.EnsureInstance().GetLogisticsCarriers().Any())
                    return BLL.LogisticsBLL.EnsureInstance().GetLogisticsCarriers().FirstOrDefault(s => s.CourierCode == value.ToString())?.CourierName;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// Formats a price range as "country min - max", or one price when min equals max. The binding
    /// supplies min, max, country and an optional adjustment; the parameter names the adjustment
    /// type.
    /// </summary>
    public class NationalQuoteConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // If the parameter is missing, this falls back to Percentage.
                NationalQuoteConfigurationType _Type = (parameter as string).ToEmun(NationalQuoteConfigurationType.Percentage);


                if (values != null && values.Length >= 2)
                {
                    var min = values[0].ToDouble();
                    var max = values[1].ToDouble();

                    string country = values[2]?.ToString();

                    if (values.Length == 4)
                    {
                        // A fourth value is the adjustment. A positive one gives red markup and a
                        // negative one green.
                        double cF = values[3].ToDouble(0);
                        if (cF != 0)
                        {
                            string color = cF > 0.0 ? "Red" : "Green";
                            if (_Type == NationalQuoteConfigurationType.Percentage)
                            {
                                // Percentage adjustment scales both ends: with cF = 10 and min =
                                // 20, the factor is 1.1 and min becomes 22. Otherwise cF is added
                                // as an absolute amount.
                                cF = 1 + (cF / 100);
                                min = min * cF;
                                max = max * cF;
                            }
                            else
                            {
                                min = min + cF;
                                max = max + cF;
                            }

                            if (min == max)
                                return string.Format("<font color='{0}'>{2} {1:0.00}</font>", color, min, country);
                            else
                                return string.Format("<font color='{0}'>{3} {1:0.00} - {2:0.00}</font>", color, min, max, country);
                        }
                    }
                    else
                    {
                        // Without an adjustment the text is plain, with no font markup, and prices
                        // have two decimals, such as "X 12.50 - 15.00".
                        if (min == max)
                            return string.Format("{1} {0:0.00}", min, country);
                        else
                            return string.Format("{2} {0:0.00} - {1:0.00}", min, max, country);
                    }
                }
                // Four values with a zero adjustment also end here and give "-".
                return "-";
            }
            catch (Exception)
            {

            }

            // Any exception during conversion is swallowed and gives null, so the binding shows
            // nothing.
            return null;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
