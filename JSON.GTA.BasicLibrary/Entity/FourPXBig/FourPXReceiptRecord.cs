/*
 * Describes 4PX bag handovers. A FourPXReceiptRecord is one bag with its bag number, carrier and
 * creation time, holding the FourPXPackageRecord parcels put into it. Each parcel can carry a
 * LogisticsMode naming its shipping method.
 */
using System;

namespace JSON.GTA.Entity.FourPXBig
{
    /// <summary>
    /// 4PX 大包交接记录（FourPXBig 库），含其中的小包。
    /// </summary>
    public class FourPXReceiptRecord
    {
        public int Id { get; set; }

        /// <summary>
        /// 列表中的序号
        /// </summary>
        public int Number { get; set; }

        public string LogisticsProviders { get; set; }

        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 大包号
        /// </summary>
        public string BagCollectNo { get; set; }

        public FourPXPackageRecord[] PackageRecords { get; set; }
    }

    /// <summary>
    /// 大包中的一个小包。
    /// </summary>
    public class FourPXPackageRecord
    {
        /// <summary>
        /// PackageRecordId identifies the stored record, while Number is only the row position in a
        /// list.
        /// </summary>
        public int PackageRecordId { get; set; }

        /// <summary>
        /// 列表中的序号
        /// </summary>
        public int Number { get; set; }

        public long OrderID { get; set; }

        public string OrderNumber { get; set; }

        public string PackagerID { get; set; }

        /// <summary>
        /// LP 单号
        /// </summary>
        public string LPLNumber { get; set; }

        public double Weight { get; set; }

        public OnlineShop CurrentShop { get; set; }

        /// <summary>
        /// 未能加入大包的原因
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// 小包的物流方式（包裹所选物流的显示名与编号）；包裹没有物流时为空
        /// </summary>
        public LogisticsMode LogisticsMode { get; set; }
    }

    /// <summary>
    /// 物流方式：显示名与编号
    /// </summary>
    public class LogisticsMode
    {
        /// <summary>
        /// Name is the text shown and Code identifies the method; both are fixed once built.
        /// </summary>
        public LogisticsMode(string name, string code)
        {
            Name = name;
            Code = code;
        }

        public string Name { get; private set; }

        public string Code { get; private set; }
    }
}
