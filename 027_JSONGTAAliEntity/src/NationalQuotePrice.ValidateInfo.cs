/*
 * Supplies CountryPrice's IDataErrorInfo members, which check only that a non-blank Price parses
 * as a double.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    public partial class CountryPrice
    {
        #region IDataErrorInfo 成员
        public string Error
        {
            get
            {
                // Collects each column's message and joins the non-blank ones with newlines, so
                // the result is empty when Price is valid.
                var checklist = new List<string>();
                checklist.Add(this["Price"]);
                return string.Join(Environment.NewLine, checklist.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
        public string this[string columnName]
        {
            get
            {
                // A blank Price counts as valid. "12.5" passes and "abc" returns the message, and
                // the parse follows the current culture. Every other column returns an empty
                // string.
                if (columnName == "Price" && !string.IsNullOrWhiteSpace(Price))
                {
                    double price;
                    if (!double.TryParse(Price, out price))
                    {
                        return "请输入正确的价格！";
                    }
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
