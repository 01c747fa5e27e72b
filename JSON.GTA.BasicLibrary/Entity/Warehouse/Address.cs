/*
 * Describes seller addresses as the platform returns them and groups them by purpose. Address
 * holds one address with its contact fields, and GetPhoneOrMobile picks a single contact number
 * from it. WarehouseAddressInfo carries the three address lists for sending, pickup and refund,
 * plus the error text when fetching them fails.
 */
namespace JSON.GTA.Entity.Warehouse
{
    /// <summary>
    /// 卖家在平台上登记的地址（发货、揽收、退货）
    /// </summary>
    public class Address
    {
        public long AddressId { get; set; }

        public string Name { get; set; }

        public string Country { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        /// <summary>
        /// 区县
        /// </summary>
        public string County { get; set; }

        public string StreetAddress { get; set; }

        public string Postcode { get; set; }

        public string Phone { get; set; }

        public string Mobile { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        /// <summary>
        /// 旺旺号
        /// </summary>
        public string TrademanageId { get; set; }

        /// <summary>
        /// WarehouseOrder takes the first address in a list with this flag set as that list's
        /// default.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// 平台要求卖家补全这个地址
        /// </summary>
        public bool IsNeedToUpdate { get; set; }

        /// <summary>
        /// 国家名称（收件人）
        /// </summary>
        public string CountryName { get; set; }

        /// <summary>
        /// 手机的国家区号（收件人）
        /// </summary>
        public string PhoneCountry { get; set; }

        /// <summary>
        /// 平台加密的收件人信息的标识；解密后清空
        /// </summary>
        public string Oaid { get; set; }

        /// <summary>
        /// 电话，没有电话时手机
        /// </summary>
        public string GetPhoneOrMobile()
        {
            // A Phone that is null, empty or only whitespace falls back to Mobile, which is
            // returned as is even when it is blank too; for example a Phone of " " with Mobile set
            // gives the mobile.
            return string.IsNullOrWhiteSpace(Phone) ? Mobile : Phone;
        }
    }

    /// <summary>
    /// 卖家的发货、揽收、退货地址（SenderAddreaa 是平台接口的拼写）
    /// </summary>
    public class WarehouseAddressInfo
    {
        public Address[] SenderAddreaa { get; set; }

        public Address[] PickUpAddress { get; set; }

        public Address[] RefundAddress { get; set; }

        /// <summary>
        /// 取地址失败时接口的错误
        /// </summary>
        public string Error { get; set; }
    }
}
