/*
 * Maps the TrackingNumber field onto order packets for writing only: every value validates, Search
 * always returns null, and SetValue assigns the value as given, so null or empty overwrites an
 * existing number.
 */
using JSON.GTA.Entity;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity.OrderFields
{
    public class TrackingNumberFieldMapping : FieldMappingInfo<OrderPacketInfo>
    {
        public TrackingNumberFieldMapping() : base("TrackingNumber", RSEntity.TrackingNumber)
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
            data.TrackingNumber = value;
        }
    }
}
