/*
 * Serializable user profile holding account, name, address, phone, QQ, email, a decimal amount and
 * an array of payment records.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 用户详细信息
    /// </summary>
    [DataContract]
    public class UserDetails
    {
        /// <summary>
        /// Copies the seven arguments into their properties. PaymentRecords is not among them, so
        /// it stays null until assigned, and Email's private setter means it can only change inside
        /// this class afterwards.
        /// </summary>
        public UserDetails(string account, string name, string address, string phone, string qq,decimal amount,string email)
        {
            this.Account = account;
            this.Address = address;
            this.Amount = amount;
            this.Name = name;
            this.Phone = phone;
            this.QQ = qq;
            this.Email = email;
        }

        [DataMember]
        public string Account { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public PaymentRecord[] PaymentRecords { get;set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string QQ { get; set; }

        [DataMember]
        public string Email { get; private set; }
    }
}
