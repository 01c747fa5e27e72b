/*
 * Holds the sender address, which is stored as XML for each company and passed along when an order
 * is submitted. ViewModels loads and saves it, and SubmitSingle in Qy6Logistics reads it when the
 * file exists. Its properties raise change notifications through Qy6NotifyBase, so the bound form
 * updates as they are edited. IDataErrorInfo reports a missing contact, address or post code, one
 * message per field.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Logistics.Qy6.Properties;

namespace JSON.GTA.Logistics.Qy6
{
    /// <summary>
    /// 发件人(揽收)地址，保存在 Logistics/Config/{物流公司}Pickup.xml
    /// </summary>
    public class SendAddressInfo : Qy6NotifyBase, IDataErrorInfo
    {
        private string _sendContact, _sendCompany, _sendTel, _sendCountry, _sendProvince, _sendCity, _sendCounty, _sendAddress, _sendPostCode;

        public string SendContact { get { return _sendContact; } set { Set(ref _sendContact, value, "SendContact"); } }
        public string SendCompany { get { return _sendCompany; } set { Set(ref _sendCompany, value, "SendCompany"); } }
        public string SendTel { get { return _sendTel; } set { Set(ref _sendTel, value, "SendTel"); } }
        public string SendCountry { get { return _sendCountry; } set { Set(ref _sendCountry, value, "SendCountry"); } }
        public string SendProvince { get { return _sendProvince; } set { Set(ref _sendProvince, value, "SendProvince"); } }
        public string SendCity { get { return _sendCity; } set { Set(ref _sendCity, value, "SendCity"); } }
        public string SendCounty { get { return _sendCounty; } set { Set(ref _sendCounty, value, "SendCounty"); } }
        public string SendAddress { get { return _sendAddress; } set { Set(ref _sendAddress, value, "SendAddress"); } }
        public string SendPostCode { get { return _sendPostCode; } set { Set(ref _sendPostCode, value, "SendPostCode"); } }

        /// <summary>
        /// Only the contact, address and post code are required; company, phone, country, province,
        /// city and county may be blank. The post code uses its own resource message instead of a
        /// label plus NotNull.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SendContact": return string.IsNullOrWhiteSpace(SendContact) ? "发件人" + Resources.NotNull : null;
                    case "SendAddress": return string.IsNullOrWhiteSpace(SendAddress) ? "发件地址" + Resources.NotNull : null;
                    case "SendPostCode": return string.IsNullOrWhiteSpace(SendPostCode) ? Resources.SendPostCodeNotNull : null;
                }
                return null;
            }
        }

        public string Error
        {
            get
            {
                // Joins the messages of the three required fields with newlines; an empty string
                // means the address is complete.
                return string.Join(Environment.NewLine, new[] { "SendContact", "SendAddress", "SendPostCode" }.Select(n => this[n]).Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
    }
}
