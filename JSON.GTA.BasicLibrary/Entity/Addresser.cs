/*
 * Sender address record that validates itself through IDataErrorInfo. The indexer checks one named
 * column, and Error walks the required columns in order and returns the first message. Postcode,
 * Phone and StreetAddress are aliases over Zip, Tel and Street, so recipient-side and sender-side
 * code read and write the same storage.
 */
using System.ComponentModel;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 发件人（User.db 的 ADDRESSER 表）。
    /// </summary>
    public class Addresser : IDataErrorInfo
    {
        /// <summary>
        /// 0 表示尚未保存
        /// </summary>
        public int ID { get; set; }

        public string Name { get; set; }

        public string Company { get; set; }

        public string Country { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string Street { get; set; }

        public string Address { get; set; }

        public string Zip { get; set; }

        public string Tel { get; set; }

        public string Mobile { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// 阿里旺旺
        /// </summary>
        public string TrademanageId { get; set; }

        public bool IsDefault { get; set; }

        #region 收件人（提交线上物流的包裹）
        /// <summary>
        /// 邮编（Zip）
        /// </summary>
        public string Postcode { get { return Zip; } set { Zip = value; } }

        /// <summary>
        /// 电话（Tel）
        /// </summary>
        public string Phone { get { return Tel; } set { Tel = value; } }

        /// <summary>
        /// 街道地址（Street）
        /// </summary>
        public string StreetAddress { get { return Street; } set { Street = value; } }

        /// <summary>
        /// StreetAddress2, CountryName, PhoneCountry and Oaid have their own storage, unlike the
        /// three aliases above.
        /// </summary>
        public string StreetAddress2 { get; set; }

        public string CountryName { get; set; }

        /// <summary>
        /// 手机的国家区号
        /// </summary>
        public string PhoneCountry { get; set; }

        /// <summary>
        /// 平台加密的收件人标识（有它时收件人信息由平台解出）
        /// </summary>
        public string Oaid { get; set; }
        #endregion

        /// <summary>
        /// 第一个不合格字段的提示；都合格时为空
        /// </summary>
        public string Error
        {
            get
            {
                // Name is checked before Address, so when both are blank only the Name message
                // comes back.
                foreach (var name in new[] { "Name", "Address" })
                {
                    string error = this[name];
                    if (!string.IsNullOrEmpty(error))
                        return error;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 发件人姓名与地址必填
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Only Name and Address are validated; any other column name, including null,
                // returns an empty string.
                switch (columnName)
                {
                    case "Name":
                        return string.IsNullOrWhiteSpace(this.Name) ? "请填写发件人姓名" : string.Empty;
                    case "Address":
                        return string.IsNullOrWhiteSpace(this.Address) ? "请填写发件人地址" : string.Empty;
                }
                return string.Empty;
            }
        }

        public override string ToString()
        {
            // Joined by one space; a null Name or Address formats as an empty string.
            return string.Format("{0} {1}", this.Name, this.Address);
        }
    }
}
