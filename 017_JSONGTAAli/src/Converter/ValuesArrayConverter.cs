/*
 * Returns a shallow copy of the bound values, so the handler gets its own array rather than the
 * one the binding passes in; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// 把几个绑定值合成一个 object[]（作 Tag 传给处理程序：ProductCertification 的选资质文件，Tag[0] 是资质）
    /// </summary>
    public class ValuesArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
