/*
 * Joins the Country of each SmtOrderEvaluationMsgDetail in a bound list into one comma-separated
 * string, keeping list order and duplicates. Any other input, including null, throws instead of
 * returning a fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.API.Contract;


namespace JSON.GTA.Converter
{
    class SmtOrderEvaluationMsgToContents : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<SmtOrderEvaluationMsgDetail> msg = value as List<SmtOrderEvaluationMsgDetail>;
            if (msg != null)
            {
                // Null Country values join as empty entries, so they show as consecutive commas.
                List<string> countryNames = msg.Select(p => p.Country).ToList();
                return string.Join(",", countryNames);
            }
            throw new Exception("SmtOrderEvaluationMsgToContents,List<SmtOrderEvaluationMsgDetail>转换出错");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
