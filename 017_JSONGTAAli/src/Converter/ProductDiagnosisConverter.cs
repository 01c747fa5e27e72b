/*
 * Builds a multi-line text summary of an AliDiagnosis product check for display. Each non-zero
 * problem count gets its own line, followed by any error details. It returns null when there is
 * nothing to report, and ConvertBack throws.
 */
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// 阿里商品体检结果转换。
    /// </summary>
    public class ProductDiagnosisConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            if ((AliDiagnosis)value != null)
            {
                AliDiagnosis pro = (AliDiagnosis)value;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Counts of zero or below are skipped, so a diagnosis with ImagesNumber 2 and
                // every other count zero gives only the image line with 2 appended.
                if (pro.ImagesNumber > 0)
                    sb.AppendFormat("主图质量不佳{0}\n", pro.ImagesNumber);
                if (pro.ReqNumber > 0)
                    sb.AppendFormat("必填属性缺失{0}\n",pro.ReqNumber);
                if (pro.KeyNumber > 0)
                    sb.AppendFormat("关键属性缺失{0}\n", pro.KeyNumber);
                if (pro.AttrGeneralNumber > 0)
                    sb.AppendFormat("普通属性缺失{0}\n", pro.AttrGeneralNumber);
                if (pro.AttrImagesNumber > 0)
                    sb.AppendFormat("属性图质量不佳{0}\n", pro.AttrImagesNumber);
                // This entry is appended last and has no trailing newline, so it always ends the
                // text.
                if (!string.IsNullOrWhiteSpace(pro.ErrorDetails))
                    sb.AppendFormat("中文图片:{0}",pro.ErrorDetails);
                // Returning null instead of an empty string makes a clean check produce the same
                // result as a null input.
                if (!string.IsNullOrWhiteSpace(sb.ToString()))
                    return sb.ToString();
                return null;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
