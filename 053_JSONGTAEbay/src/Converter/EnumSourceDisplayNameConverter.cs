/*
 * Maps a sequence of enum values to their display names for binding, reading the DisplayAttribute
 * on each value's field by reflection. The result is a list of strings in input order; converting
 * back throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ebay.Converter
{
    internal class EnumSourceDisplayNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IEnumerable enums = (IEnumerable)value;
            List<string> result = new List<string>();
            foreach (var e in enums)
            {
                // GetMember looks the value up by its name, so a value that is not a single named
                // member, such as a flags combination, yields no member and is skipped.
                var member = e.GetType().GetMember(e.ToString());
                if (member != null && member.Length > 0)
                {
                    DisplayAttribute desc = member[0].GetCustomAttributes(typeof(DisplayAttribute), true).FirstOrDefault() as DisplayAttribute;
                    result.Add(desc.GetName());
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
