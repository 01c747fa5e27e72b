/*
 * Holds one operation record for an order: which order, when, which operation and a free-text
 * description, all set together by the constructor and still writable afterwards.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单的一条操作记录（订单库 AliOperatingRecord 表的一行）
    /// </summary>
    public class OperatingRecordClass
    {
        /// <summary>
        /// Performs no checks, so a null operationDetails is stored as given.
        /// </summary>
        public OperatingRecordClass(long orderID, DateTime operatingDatetime, OperatingRecordEnum operatingFunction, string operationDetails)
        {
            OrderID = orderID;
            OperatingDatetime = operatingDatetime;
            OperatingFunction = operatingFunction;
            OperationDetails = operationDetails;
        }

        /// <summary>
        /// 订单号
        /// </summary>
        public long OrderID { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime OperatingDatetime { get; set; }

        /// <summary>
        /// 操作
        /// </summary>
        public OperatingRecordEnum OperatingFunction { get; set; }


        /// <summary>
        /// 操作内容
        /// </summary>
        public string OperationDetails { get; set; }
    }
}
