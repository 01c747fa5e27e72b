/*
 * Equality comparer for removing duplicate DRPLogisics records, for example with Distinct. Two
 * records are equal when order number, tracking number and channel code all match, and the hash
 * uses the same three fields so equal records hash alike.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 分销系统返回的同一条物流记录（同一订单号、运单号与渠道）：一个订单的几个包裹会各自返回它，只留一条
    /// </summary>
    public class DRPLogisicsComparer : IEqualityComparer<DRPLogisics>
    {
        public bool Equals(DRPLogisics x, DRPLogisics y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            return x.OrderNumber == y.OrderNumber && x.TrackingNumber == y.TrackingNumber && x.ChannelCode == y.ChannelCode;
        }

        public int GetHashCode(DRPLogisics obj)
        {
            return Tuple.Create(obj.OrderNumber, obj.TrackingNumber, obj.ChannelCode).GetHashCode();
        }
    }
}
