using System.Runtime.Serialization;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 客户端账户详细信息
    /// </summary>
    [DataContract]
    public class UserDetails
    {
        /// <summary>
        /// 获取所属账户
        /// </summary>
        [DataMember]
        public string Account { get; private set; }

        /// <summary>
        /// 获取姓名(公司名称)
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// 获取联系地址
        /// </summary>
        [DataMember]
        public string Address { get; private set; }

        /// <summary>
        /// 获取联系电话(手机)
        /// </summary>
        [DataMember]
        public string Phone { get; private set; }

        /// <summary>
        /// 获取QQ(MSN)
        /// </summary>
        [DataMember]
        public string QQ { get; private set; }

        /// <summary>
        /// 获取账户余额
        /// </summary>
        [DataMember]
        public decimal Amount { get; private set; }

        /// <summary>
        /// 获取缴费记录集合
        /// </summary>
        [DataMember]
        public PaymentRecord[] PaymentRecords { get; private set; }

        /// <summary>
        /// 初始化 UserDetails 类的新实例
        /// </summary>
        /// <param name="account">用户帐号</param>
        /// <param name="name">姓名(公司名称)</param>
        /// <param name="address">联系地址</param>
        /// <param name="phone">联系电话(手机)</param>
        /// <param name="qq">QQ(MSN)</param>
        /// <param name="amount">账户余额</param>
        public UserDetails(string account, string name, string address, string phone, string qq, decimal amount, PaymentRecord[] paymentRecourds)
        {
            Account = account;
            Name = name;
            Address = address;
            Phone = phone;
            QQ = qq;
            Amount = amount;
            // Stored as given; the array may be null or empty when there are no payment records.
            PaymentRecords = paymentRecourds;
        }
    }
}
