/*
 * Holds the sender address and validates it through IDataErrorInfo: the indexer gives a message
 * per required field, and Error collects all of them.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.GardeVia
{
    /// <summary>
    /// 发件人信息(店铺默认发件地址)，联系人、地址、城市、邮编和电话必填
    /// </summary>
    public class SendAddressInfo : IDataErrorInfo
    {
        public string SendContact { get; set; }

        public string SendCompany { get; set; }

        public string SendAddress { get; set; }

        public string SendCity { get; set; }

        public string SendProvince { get; set; }

        public string SendCountry { get; set; }

        public string SendPostCode { get; set; }

        public string SendTel { get; set; }

        public string SendMobile { get; set; }

        /// <summary>
        /// Returns a message only for contact, address, city, post code and telephone when blank or
        /// whitespace; every other name, such as SendCompany, gets null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SendContact":
                        return string.IsNullOrWhiteSpace(SendContact) ? Properties.Resources.SendContactNotNull : null;
                    case "SendAddress":
                        return string.IsNullOrWhiteSpace(SendAddress) ? Properties.Resources.SendAddressNotNull : null;
                    case "SendCity":
                        return string.IsNullOrWhiteSpace(SendCity) ? Properties.Resources.SendCityNotNull : null;
                    case "SendPostCode":
                        return string.IsNullOrWhiteSpace(SendPostCode) ? Properties.Resources.SendPostCodeNotNull : null;
                    case "SendTel":
                        // The phone check passes when either number is filled: a blank SendTel
                        // with a set SendMobile returns null.
                        return string.IsNullOrWhiteSpace(SendTel) && string.IsNullOrWhiteSpace(SendMobile) ? Properties.Resources.SendTelNotNull : null;
                }
                return null;
            }
        }

        public string Error
        {
            get
            {
                // Joins the present messages with newlines, giving an empty string when all five
                // fields pass.
                return string.Join(Environment.NewLine, new[] { "SendContact", "SendAddress", "SendCity", "SendPostCode", "SendTel" }.Select(n => this[n]).Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
    }
}
