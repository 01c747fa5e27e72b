/*
 * Maps the Remark field onto an order packet's logistics remark. Every value validates and Search
 * always returns null; SetValue copies only non-empty values, so a null or empty input keeps the
 * remark already on the packet.
 */
using JSON.GTA.Entity;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity.OrderFields
{
    public class LogisticsRemarkFieldMapping : FieldMappingInfo<OrderPacketInfo>
    {
        public LogisticsRemarkFieldMapping() : base("Remark", RSEntity.LogisticsRemark)
        {
        }

        public override bool ValidateValue(string val)
        {
            return true;
        }

        public override OrderPacketInfo Search(IEnumerable<OrderPacketInfo> datas, string value)
        {
            return null;
        }

        public override void SetValue(OrderPacketInfo data, string value)
        {
            if (!(string.IsNullOrEmpty(value)))
            {
                data.Logistics.Remark = value;
            }
        }
    }
}
