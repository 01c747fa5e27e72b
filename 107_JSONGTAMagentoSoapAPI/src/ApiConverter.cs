/*
 * Extension methods convert between the string and numeric codes used by the Magento SOAP API and
 * the program's enum types. Option types use the position of the value in a fixed array in both
 * directions. Price types are parsed by array position but formatted by lower-cased enum name.
 * Status, customer group and visibility are written as their numeric code, and booleans as "0" or
 * "1". Unknown strings parse to the enum value zero.
 */
using System;




using JSON.GTA.Magento.Entity;
using System.Linq;

namespace JSON.GTA.Magento.SoapAPI
{
    static class ApiConverter
    {
        /// <summary>
        /// The position of each entry is the MgtProductOptionType value, so "radio" at index 4
        /// parses to (MgtProductOptionType)4 and formats back to "radio"; reordering the entries
        /// changes both directions.
        /// </summary>
        private static readonly string[] _optionTypes = { "field", "area", "file", "drop_down", "radio", "checkbox", "multiple", "date", "date_time", "time" };

        private static readonly string[] _priceTypes = { "fixed", "percent" };

        public static MgtProductOptionType ToOptionType(this string value)
        {
            int optionType = Array.IndexOf(_optionTypes, value);
            // An unmatched or null value gives -1 and falls back to 0, so an unknown string
            // becomes the same enum value as "field".
            if (optionType == -1)
            {
                optionType = 0;
            }
            return (MgtProductOptionType)optionType;
        }

        public static MgtPriceType ToPriceType(this string value)
        {
            int priceType = Array.IndexOf(_priceTypes, value);
            if (priceType == -1)
            {
                priceType = 0;
            }
            return (MgtPriceType)priceType;
        }

        /// <summary>
        /// A null, non-numeric or out-of-range input gives null instead of an exception: "12" gives
        /// 12, "abc" gives null.
        /// </summary>
        public static int? ToInt32(this string value)
        {
            int result;
            if (Int32.TryParse(value, out result))
            {
                return result;
            }
            return null;
        }

        public static string ToApiValue(this MgtProductStatus item)
        {
            return ((byte)item).ToString();
        }

        public static string ToApiValue(this MgtProductCustomerGroup source)
        {
            // All is sent as the literal "all"; every other group is sent as its number.
            if (source == MgtProductCustomerGroup.All)
            {
                return "all";
            }
            return ((byte)source).ToString();
        }

        public static string ToApiValue(this MgtProductVisibility source)
        {
            return ((byte)source).ToString();
        }

        public static string ToApiValue(this MgtProductType source)
        {
            return source.ToString().ToLower();
        }

        public static string ToApiValue(this MgtProductOptionType source)
        {
            // An enum value outside the array's ten entries throws IndexOutOfRangeException.
            return _optionTypes[(int)source];
        }

        public static string ToApiValue(this MgtPriceType source)
        {
            // This reverses ToPriceType only while the member names, lower-cased, equal the
            // entries of _priceTypes.
            return source.ToString().ToLower();
        }

        public static string ToApiValue(this MgtOrderStatus source)
        {
            return source.ToString().ToLower();
        }

        public static string ToApiValue(this bool source)
        {
            return !source ? "0" : "1";
        }
    }
}
