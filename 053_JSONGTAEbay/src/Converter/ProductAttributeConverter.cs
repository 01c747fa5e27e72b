/*
 * Shows an item's attributes as editable text, one "Name : Value" line each, and parses such text
 * back into attribute objects. ConvertTo builds the text; Decrypt splits text into rows on line
 * breaks and on '^', and each row into parts on ':'; ConvertBack then turns each two-part row into
 * an attribute with a single value.
 */
using JSON.GTA.Ebay.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ebay.Converter
{
    public class ProductAttributeConverter : IValueConverter
    {

        private const char RowSplitChar = '^';
        private const char ColumnSplitChar = ':';

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ConvertTo(value as EbayItemAttr[]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty text gives null. A row with other than two parts, such as "a:b:c" or a line
            // with no colon, still takes a slot in the result as an attribute with no name or
            // value set. Parts are not trimmed: "Color : Red" gives Name "Color " and Value "
            // Red".
            var rows = Decrypt(value as string);
            if (rows != null && rows.Length > 0)
            {
                EbayItemAttr[] attrs = new EbayItemAttr[rows.Length];
                for (int i = 0; i < rows.Length; i++)
                {
                    attrs[i] = new EbayItemAttr();
                    if (rows[i].Length == 2)
                    {
                        attrs[i].Name = rows[i][0];
                        attrs[i].Value = new string[1] { rows[i][1] };
                    }
                }
                return attrs.ToArray();
            }
            return null;
        }


        /// <summary>
        /// Entries whose Name or Value is null are left out, and only the first value of each is
        /// shown: Color=[Red, Blue] and Size=[M] become "Color : Red" and "Size : M" joined by
        /// Environment.NewLine. Null, empty or fully skipped input gives an empty string.
        /// </summary>
        public static string ConvertTo(EbayItemAttr[] attr)
        {
            if (attr != null && attr.Length > 0)
            {
                IList<EbayItemAttr> items = new List<EbayItemAttr>();
                for (int i = 0; i < attr.Length; i++)
                {
                    if (attr[i].Name != null && attr[i].Value != null)
                    {
                        items.Add(attr[i]);
                    }
                }
                if (items.Count() > 0)
                {
                    return string.Join(Environment.NewLine, items.Select(a => a.Name + " : " + a.Value[0]));
                }
                else
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 对原始字符串进行解码
        /// </summary>
        private string DecryptString(string source)
        {
            // Null or empty pieces are returned unchanged.
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }
            return source.Replace(RowSplitChar.ToString(), 94.ToString("#0;")).Replace(ColumnSplitChar.ToString(), 58.ToString("#0;"));
        }

        public string[][] Decrypt(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }
            // Turning "\r\n" into the row separator first lets multi-line text and '^'-separated
            // text be split in one pass.
            source = source.Replace("\r\n", RowSplitChar.ToString());
            string[] rows = source.Split(RowSplitChar);
            string[][] output = new string[rows.Length][];
            for (int i = 0; i < rows.Length; i++)
            {
                output[i] = rows[i].Split(ColumnSplitChar);
                for (int j = 0; j < output[i].Length; j++)
                {
                    output[i][j] = DecryptString(output[i][j]);
                }
            }
            return output;
        }
    }
}
