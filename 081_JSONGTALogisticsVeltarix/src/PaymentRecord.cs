/*
 * Serializable payment entry holding a date, a payment type, a decimal amount and a voucher
 * string. The constructor copies its four arguments, and every property stays publicly settable.
 */
using System;
using System.Runtime.Serialization;
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    [DataContract]
    public class PaymentRecord
    {
        public PaymentRecord(DateTime date, PaymentType type, decimal amount, string voucher)
        {
            this.Amount = amount;
            this.Date = date;
            this.Type = type;
            this.Voucher = voucher;
        }

        [DataMember]
        public decimal Amount { get;set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public PaymentType Type { get; set; }

        [DataMember]
        public string Voucher { get; set; }
    }
}
