/*
 * Read-only result of submitting a waybill: the tracking number and sender details, set once by
 * the constructor and exposed through private setters for the data contract.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 订单运单号及发件人基本信息
    /// </summary>
    [DataContract]
    public class TrackingNumberBasic
    {
        /// <summary>
        /// Arguments are positional strings: the fourth goes to PostAccountAddress and the fifth to
        /// PostReturnPostOffice, although the assignments below run in another order. Callers must
        /// therefore keep the address before the return office. No value is checked, so nulls pass
        /// through.
        /// </summary>
        public TrackingNumberBasic(string trackingNumber, string postAccountId, string prostAccountName, string postAccountAddress, string psotReturnPostOffice)
        {
            TrackingNumber = trackingNumber;
            PostAccountId = postAccountId;
            PostAccountName = prostAccountName;
            PostReturnPostOffice = psotReturnPostOffice;
            PostAccountAddress = postAccountAddress;
        }

        /// <summary>
        /// 获取运单号
        /// </summary>
        [DataMember]
        public string TrackingNumber { get; private set; }

        /// <summary>
        /// 获取寄件人证件号码
        /// </summary>
        [DataMember]
        public string PostAccountId { get; private set; }

        /// <summary>
        /// 获取寄件人名称
        /// </summary>
        [DataMember]
        public string PostAccountName { get; private set; }

        /// <summary>
        /// 获取寄件人详细地址
        /// </summary>
        [DataMember]
        public string PostAccountAddress { get; private set; }

        /// <summary>
        /// 获取退件邮局
        /// </summary>
        [DataMember]
        public string PostReturnPostOffice { get; private set; }
    }
}
