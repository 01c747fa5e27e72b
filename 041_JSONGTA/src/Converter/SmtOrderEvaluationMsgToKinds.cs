/*
 * Reads the EvaluationKind flags of the first SmtOrderEvaluation in a list and returns the display
 * names of the kinds it contains, joined with commas. Only Logistics is checked, so the result is
 * either its display name or an empty string. A value that is not a List<SmtOrderEvaluation>
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Converter
{
    class SmtOrderEvaluationMsgToKinds : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<SmtOrderEvaluation> msg = value as List<SmtOrderEvaluation>;
            if (msg != null)
            {
                // Later entries are ignored; an empty list or a null first item counts as None.
                var evaluationKind = msg.FirstOrDefault()?.EvaluationKind ?? EvaluationKinds.None;
                var allKinds = new List<EvaluationKinds>() { EvaluationKinds.Logistics };
                // A kind is kept when all its bits are set in the evaluation's flags, so Logistics
                // combined with other flags still matches.
                var filter1 = allKinds.Where(p => (p & evaluationKind) == p);
                var kindName = filter1.Select(p => p.GetDisplayName());

                return string.Join(",", kindName);
            }
            throw new Exception("SmtOrderEvaluationMsgToKinds,List<SmtOrderEvaluation>转换错误");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
