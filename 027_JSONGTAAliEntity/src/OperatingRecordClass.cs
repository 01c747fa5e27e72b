using System;

namespace JSON.GTA.Ali.Entity
{
   /// <summary>
   /// A single entry in an order's operation log; all four values are set at construction.
   /// </summary>
   public class  OperatingRecordClass
    {
       public OperatingRecordClass(long orderID, DateTime operatingDatetime, OperatingRecordEnum operatingFunction, string operationDetails)
        {
            this.OrderID = orderID;
            this.OperatingDatetime = operatingDatetime;
            this.OperatingFunction = operatingFunction;
            this.OperationDetails = operationDetails;
        }
       /// <summary>
       /// 操作时间
       /// </summary>
       public DateTime OperatingDatetime { get; set; }

       /// <summary>
       /// 操作功能
       /// </summary>
       public OperatingRecordEnum OperatingFunction { get; set; }

       /// <summary>
       /// 操作明细
       /// </summary>
       public string OperationDetails { get; set; }

       /// <summary>
       /// 订单编号
       /// </summary>
       public long OrderID { get; set; }
    }
}
