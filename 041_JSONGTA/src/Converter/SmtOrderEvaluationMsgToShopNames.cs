/*
 * Lists the nicknames of the shops behind a set of SmtOrderEvaluation entries. Each ShopId is
 * looked up in AppContext.AssociatedShops and the results are joined with commas in list order.
 * Input other than a List<SmtOrderEvaluation> throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.API.Contract;


namespace JSON.GTA.Converter
{
    class SmtOrderEvaluationMsgToShopNames : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<SmtOrderEvaluation> msg = value as List<SmtOrderEvaluation>;
            if (msg != null)
            {
                List<string> shopNames = new List<string>();
                foreach (var item in msg)
                {
                    // An id with no associated shop adds null, which string.Join renders as an
                    // empty entry, and repeated ids repeat the nickname.
                    shopNames.Add(AppContext.AssociatedShops.FirstOrDefault(p => p.ShopId == item.ShopId)?.Nickname);
                }
                return string.Join(",", shopNames);
            }
            throw new Exception("SmtOrderEvaluationMsgToShopNames,List<SmtOrderEvaluation>转换错误");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
