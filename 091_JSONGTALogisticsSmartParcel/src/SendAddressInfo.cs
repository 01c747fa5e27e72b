/*
 * Holds the sender fields and validates only the postcode through IDataErrorInfo.
 */
using System.ComponentModel;
using JSON.GTA.Logistics.SmartParcel.Properties;

namespace JSON.GTA.Logistics.SmartParcel
{
    /// <summary>
    /// 发件人信息(店铺默认发货地址)
    /// </summary>
    public class SendAddressInfo : IDataErrorInfo
    {
        public string SendContact { get; set; }
        public string SendCountry { get; set; }
        public string SendProvince { get; set; }
        public string SendCity { get; set; }
        public string SendAddress { get; set; }
        public string SendPostCode { get; set; }
        public string SendTel { get; set; }
        public string SendMobile { get; set; }

        public string Error
        {
            // Error repeats the postcode check, so a blank postcode is the only thing that makes
            // the object invalid.
            get { return this["SendPostCode"]; }
        }

        public string this[string columnName]
        {
            get
            {
                // The message is the field label joined with the shared "not null" resource text.
                // Any other column name returns an empty string.
                return columnName == "SendPostCode" && string.IsNullOrWhiteSpace(SendPostCode) ? "发件人邮编" + Resources.NotNull : string.Empty;
            }
        }
    }
}
