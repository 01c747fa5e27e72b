/*
 * Resolves a boxed int account sequence id to the Name of the matching logistics company account,
 * searched in the full AllAccount list from LogisticsBLL. Non-int input, null, or an id with no
 * match yields null.
 */
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.LogisticsNew.BLL;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    public class ForecastAccountIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is int)
            {
                int id = value.ToInt32(0);
                // FirstOrDefault takes the first account whose SeqId equals the id, so if ids
                // repeat, the earliest in the list wins.
                LogisticsCompanyAccount LogisticsCompanyAccount = LogisticsBLL.CreateInstance().AllAccount.FirstOrDefault(s => s.SeqId == id);
                if (LogisticsCompanyAccount != null)
                {
                    return LogisticsCompanyAccount.Name;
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
