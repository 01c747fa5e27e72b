/*
 * Lets the PackageCode field locate order packets: any value validates and SetValue writes
 * nothing, while Search returns the first packet whose code equals the value ignoring case, so
 * "ab12" finds "AB12".
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq; 

namespace JSON.GTA.Ali.Entity.OrderFields
{
    public class PackageCodeFieldMapping : FieldMappingInfo<OrderPacketInfo>
    {
        public PackageCodeFieldMapping() : base("PackageCode", RSEntity.PackageCode)
        {
        }

        public override bool ValidateValue(string val)
        {
            return true;
        }

        public override OrderPacketInfo Search(IEnumerable<OrderPacketInfo> datas, string value)
        {
            // String.Compare treats two nulls as equal, so a null value finds the first packet
            // without a code.
            return datas.FirstOrDefault(
                o => String.Compare(o.PackageCode, value, true) == 0);
        }

        public override void SetValue(OrderPacketInfo data, string value)
        {
        }
    }
}
