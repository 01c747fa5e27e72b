/*
 * Maps a numeric Ali unit id to its unit name from UnitBLL.Instance.Units, in English when
 * Language is "en" and in Chinese otherwise; ConvertBack throws.
 */
using JSON.GTA.Ali.BLL;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// 阿里商品单位转换。
    /// </summary>
    public class ProductUnitConverter : IValueConverter
    {
        public string Language
        {
            set;
            get;
        } = "zh";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                int unitId = 0;
                // The value is parsed from its string form. Non-numeric text, zero, negative ids
                // and ids absent from the unit list all yield null.
                if (int.TryParse(value.ToString(), out unitId) && unitId > 0)
                {
                    var unit = UnitBLL.Instance.Units.FirstOrDefault(u => u.Id == unitId);
                    if (unit != null)
                    {
                        return Language == "en" ? unit.EnName: unit.CnName;
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
