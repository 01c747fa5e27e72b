/*
 * Turns a comma-separated list of Ali receive-status codes into Chinese display labels for one-way
 * bindings; ConvertBack throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// Ali设置接收状态转换
    /// </summary>
    public class OrderReceiveStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Each code is mapped on its own, and codes it does not know are kept unchanged,
                // so "received,foo" becomes "已经妥投,foo".
                var arr = value.ToString().Split(',');
                var list = new List<String>();
                foreach (var a in arr)
                {
                    // Matching is exact and case-sensitive, so "Received" falls through to the
                    // default branch and is kept as typed.
                    switch (a)
                    {
                        case "default": list.Add("初始值");
                            break;
                        case "received": list.Add("已经妥投");
                            break;
                        case "not_received": list.Add("没有妥投");
                            break;
                        case "suspected_received": list.Add("疑似妥投");
                            break;
                        default: list.Add(a);
                            break;
                    }
                }
                return string.Join(",", list);
            }
            // A null binding value yields null rather than an empty string.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
