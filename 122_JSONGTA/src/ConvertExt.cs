using System;

namespace JSON.GTA
{
    public static class ConvertExt
    {
        /// <summary>
        /// Converts string array to integer array.
        /// </summary>
        /// <param name="items">Specifies the instance hosting the extension method.</param>
        /// <returns></returns>
        public static Int32[] ToInt32(this String[] items)
        {
            if (items != null)
            {
                // The result keeps the input length and order, one number per string.
                var array = new Int32[items.Length];
                for (var index = 0; index < array.Length; index++)
                {
                    // Int32.Parse throws on null, blank, non-numeric or out-of-range items, so one
                    // bad entry fails the whole array.
                    array[index] = Int32.Parse(items[index]);
                }

                return array;
            }

            return null;
        }

        public static String[] ConvertTo<T>(this T[] items)
        {
            if (items != null)
            {
                var array = new String[items.Length];
                for (var index = 0; index < array.Length; index++)
                {
                    // A null element throws NullReferenceException here.
                    array[index] = items[index].ToString(); 
                }

                return array;
            }

            return null;
        }

        /// <summary>
        /// Converts object to Double? type.
        /// </summary>
        /// <param name="value">Specifies the instance hosting the extension method.</param>
        /// <returns></returns>
        public static Double? ToDouble(this Object value)
        {
            Double result;
            // Parsing uses the current culture, so "1,5" and "1.5" can give different results on
            // different machines.
            if (value != null && Double.TryParse(value.ToString(), out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Converts object to Int32? type.
        /// </summary>
        /// <param name="value">Specifies the instance hosting the extension method.</param>
        /// <returns></returns>
        public static Int32? ToInt32(this Object value)
        {
            Int32 result;
            // Values that are not whole numbers, such as a boxed Double 3.0 whose text is "3",
            // parse only when their text has no decimal part; "3.5" gives null.
            if (value != null && Int32.TryParse(value.ToString(), out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Converts object to Int64? type.
        /// </summary>
        /// <param name="value">Specifies the instance hosting the extension method.</param>
        /// <returns></returns>
        public static Int64? ToInt64(this Object value)
        {
            Int64 result;
            if (value != null && Int64.TryParse(value.ToString(), out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Converts object to Boolean? type.
        /// </summary>
        /// <param name="value">Specifies the instance hosting the extension method.</param>
        /// <returns></returns>
        public static Boolean? ToBoolean(this Object value)
        {
            Boolean result;
            // Boolean.TryParse accepts only "True" or "False" in any case, with surrounding
            // spaces; "1", "0" or "yes" give null.
            if (value != null && Boolean.TryParse(value.ToString(), out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Converts object to Byte? type.
        /// </summary>
        /// <param name="value">Specifies the instance hosting the extension method.</param>
        /// <returns></returns>
        public static Byte? ToByte(this Object value)
        {
            Byte result;
            // Only text for 0 to 255 parses; "256" or "-1" give null.
            if (value != null && Byte.TryParse(value.ToString(), out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Converts object to DateTime? type.
        /// </summary>
        /// <param name="value">Specifies the instance hosting the extension method.</param>
        /// <returns></returns>
        public static DateTime? ToDateTime(this Object value)
        {
            DateTime result;
            // Parsing uses the current culture, so "03/04/2020" may read as March or April
            // depending on the machine.
            if (value != null && DateTime.TryParse(value.ToString(), out result))
            {
                return result;
            }

            return null;
        }
        /// <summary>
        /// Converts object to Double, rounded to the given number of decimal digits; the default
        /// when the value is null or does not parse.
        /// </summary>
        public static Double ToDouble(this Object value, Double defaultValue, Int32 digits)
        {
            return Math.Round(ToDouble(value, defaultValue), digits);
        }

        /// <summary>
        /// Converts object to Byte, or the default when the value is null or does not parse.
        /// </summary>
        public static Byte ToByte(this Object value, Byte defaultValue)
        {
            return ToByte(value) ?? defaultValue;
        }

        /// <summary>
        /// Converts object to Decimal? type (null when the value is null or does not parse).
        /// </summary>
        public static Decimal? ToDecimal(this Object value)
        {
            Decimal result;
            if (value != null && Decimal.TryParse(value.ToString(), out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// HTML 颜色（#RRGGBB、颜色名）转为 System.Drawing 的颜色
        /// </summary>
        public static System.Drawing.Color ToDrawFromHtml(this String htmlColor)
        {
            return System.Drawing.ColorTranslator.FromHtml(htmlColor);
        }

        /// <summary>
        /// Converts object to Decimal type; defaultValue when the value is null or does not parse.
        /// </summary>
        public static Decimal ToDecimal(this Object value, Decimal defaultValue)
        {
            return ToDecimal(value) ?? defaultValue;
        }

        /// <summary>
        /// Converts string to Double type.
        /// </summary>
        /// <param name="value">Specifies the instance hosting the extension method.</param>
        /// <param name="defaultValue">Specifies the value used when the specified string instance is null.</param>
        /// <returns></returns>
        public static Double ToDouble(this Object value, Double defaultValue)
        {
            // The default is used both for null input and for text that does not parse, not only
            // for null.
            var result = ToDouble(value);
            if (result != null)
            {
                return result.Value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Converts string to Int64 type.
        /// </summary>
        /// <param name="value">Specifies the instance hosting the extension method.</param>
        /// <param name="defaultValue">Specifies the value used when the specified string instance is null.</param>
        /// <returns></returns>
        public static Int64 ToInt64(this Object value, Int64 defaultValue)
        {
            var result = ToInt64(value);
            if (result != null)
            {
                return result.Value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Converts string to Int32 type.
        /// </summary>
        /// <param name="value">Specifies the instance hosting the extension method.</param>
        /// <param name="defaultValue">Specifies the value used when the specified string instance is null.</param>
        /// <returns></returns>
        public static Int32 ToInt32(this Object value, Int32 defaultValue)
        {
            var result = ToInt32(value);
            if (result != null)
            {
                return result.Value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Converts string to DateTime type.
        /// </summary>
        /// <param name="value">Specifies the instance hosting the extension method.</param>
        /// <param name="defaultValue">Specifies the value used when the specified string instance is null.</param>
        /// <returns></returns>
        public static DateTime ToDateTime(this Object value, DateTime defaultValue)
        {
            var result = ToDateTime(value);
            if (result != null)
            {
                return result.Value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Converts string to Boolean type.
        /// </summary>
        /// <param name="value">Specifies the instance hosting the extension method.</param>
        /// <param name="defaultValue">Specifies the value used when the specified string instance is null.</param>
        /// <returns></returns>
        public static Boolean ToBoolean(this Object value, Boolean defaultValue)
        {
            var result = ToBoolean(value);
            if (result != null)
            {
                return result.Value;
            }

            return defaultValue;
        }
    
        /// <summary>
        /// 文本（或对象的文本）转为枚举值，不能转换时返回 defaultValue
        /// </summary>
        public static T ToEmun<T>(this Object value, T defaultValue = default(T)) where T : struct
        {
            if (value is T)
            {
                return (T)value;
            }

            T result;
            return value != null && Enum.TryParse(value.ToString(), true, out result) ? result : defaultValue;
        }

        /// <summary>
        /// 按分隔符拆分文本（去掉空项）；文本为 null 时返回 null
        /// </summary>
        public static String[] SplitExt(this String value, String separator)
        {
            return value == null ? null : value.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// 美国太平洋时间（速卖通接口的时间）转为北京时间
        /// </summary>
        public static DateTime UsTimeToCnTimeConverter(this DateTime value)
        {
            return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(value, DateTimeKind.Unspecified), FindTimeZone("Pacific Standard Time", "America/Los_Angeles"), FindTimeZone("China Standard Time", "Asia/Shanghai"));
        }

        public static DateTime? UsTimeToCnTimeConverter(this DateTime? value)
        {
            return value.HasValue ? UsTimeToCnTimeConverter(value.Value) : (DateTime?)null;
        }

        private static TimeZoneInfo FindTimeZone(String windowsId, String ianaId)
        {
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(windowsId);
            }
            catch (TimeZoneNotFoundException)
            {
                return TimeZoneInfo.FindSystemTimeZoneById(ianaId);
            }
        }
    
        /// <summary>
        /// 对象的 Json 文本
        /// </summary>
        public static String ToJsonData(this Object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Json 文本还原为对象
        /// </summary>
        public static T ToJsonData<T>(this String json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }
    
        /// <summary>
        /// 四舍五入到 digits 位小数
        /// </summary>
        public static Double ToRound(this Double value, Int32 digits)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        public static Decimal ToRound(this Decimal value, Int32 digits)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }
    }
}
