/*
 * Reports a title's length as a string. Characters in the U+4E00–U+9FA5 range count as 1.43 each
 * unless the current shop's site is Shopify. Convert returns null for blank titles and otherwise
 * defers to the static SubjectLength, which can also be called directly.
 */
using System;
using System.Windows.Data;
using System.Text.RegularExpressions;
using System.Text;
using System.Windows;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 标题长度转换
    /// </summary>
    public class TitleLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            var title = value as string;
            if (string.IsNullOrWhiteSpace(title))
            {
                return null;
            }
            else
            {
                return TitleLengthConverter.SubjectLength(title);
            }
        }
        /// <summary>
        /// 计算长度，若含有中文且当前店铺不为Shopify站点，
        /// 则每个中文字符占用1.43个英文字符长度
        /// </summary>
        /// <param name="word"></param>
        public static string SubjectLength(string word)
        {
            Regex re = new Regex("[\\u4e00-\\u9fa5]");//匹配中文汉字
            StringBuilder chineStr = new StringBuilder();
            StringBuilder eng = new StringBuilder();
            int textLength = 0;
            // Titles without such characters, and every title on a Shopify shop, use the plain
            // character count; AppContext.CurrentShop is read on each call.
            if (re.IsMatch(word) && AppContext.CurrentShop.ShopSite != JSON.GTA.API.Contract.ShopSite.Shopify)
            {
                for (int i = 0; i < word.Length; i++)
                {
                    // Each char is tested on its own, so a surrogate pair fails the match and
                    // counts as two English characters.
                    if (re.IsMatch(word[i].ToString()))
                    {
                        chineStr.Append(word[i]);
                    }
                    else
                    {
                        eng.Append(word[i]);
                    }
                }
                // Only the Chinese part is scaled and rounded up: 10 letters and 3 Chinese
                // characters give 10 + ceil(4.29) = 15.
                textLength = eng.Length + (int)Math.Ceiling(chineStr.Length * (1.43));
            }
            else
            {
                textLength = word.Length;
            }
            return textLength.ToString();
        }
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
