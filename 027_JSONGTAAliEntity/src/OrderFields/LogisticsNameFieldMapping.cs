/*
 * Registers the LogisticsName field for order packets with RSEntity.LogisticsName, but every value
 * validates, Search always returns null and SetValue leaves the packet untouched, so the field
 * neither finds nor writes anything.
 */
using JSON.GTA.Entity;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity.OrderFields
{
    public class LogisticsNameFieldMapping : FieldMappingInfo<OrderPacketInfo>
    {
        public LogisticsNameFieldMapping() : base("LogisticsName", RSEntity.LogisticsName)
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
        }
    }
}
