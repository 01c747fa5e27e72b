/*
 * Converts a list of logistics service ids, separated by "、", into display text by looking up each
 * id in BasicDataBLL.OnlineLogistics. One converter lists the matched delivery addresses on
 * separate lines. The other lists service names, with the warehouse in front when there is one.
 * Both return an empty string for blank input and skip blank segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.Converter
{
    public class OnlineLogisticsAddressConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
            {
                var spStr = value.ToString().Split('、');
                var a = "";

                // Segments with no match are dropped. Matched addresses are followed by "\r\n",
                // except the last segment, which gets no separator.
                for (int i = 0; i < spStr.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(spStr[i]))
                    {
                        var x = BasicDataBLL.OnlineLogistics
                            .FirstOrDefault(l => l.LogisticsServiceId == spStr[i]);
                        if (i + 1 == spStr.Length && x != null)
                        {
                            a = a+x.DeliveryAddress;
                        }
                        else if (x != null)
                        { 
                            a = a + x.DeliveryAddress + "\r\n";
                        }

                     
                    }
                }
                return a;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }

    public class OnlineLogisticsConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
            {
               var spStr= value.ToString().Split('、');
               var wantList=new List<string>();

                // Each non-blank segment gives one entry, so the output keeps the input order and
                // separator.
                foreach (var item in spStr)
                {
                     
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        var a = BasicDataBLL.OnlineLogistics
                          .FirstOrDefault(l => l.LogisticsServiceId == item);
                        if (a != null)
                        {
                            // A warehouse gives "Warehouse - Name", such as "W1 - Standard";
                            // otherwise only the service name is shown.
                            if (!string.IsNullOrWhiteSpace(a.Warehouse))
                            {
                                wantList.Add(a.Warehouse + " - " + a.LogisticsServiceName);
                            }
                            else
                            {
                                wantList.Add(a.LogisticsServiceName);
                            }
                        }
                        else
                        {
                            // Ids with no match are shown as they are rather than dropped.
                            wantList.Add(item);
                        }
                    }
                }
                return string.Join("、", wantList);
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
