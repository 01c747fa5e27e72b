/*
 * Holds a set of order numbers for one shop and one logistics company, checked when built. The
 * constructor rejects a shop id below 1, a blank company name and a null or empty list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract.Entity
{
    [DataContract]
    public class LogisticsData
    {
        [DataMember]
        public Int32 ShopId { get; private set; }

        [DataMember]
        public String LogisticsCompany { get; private set; }

        [DataMember]
        public ReadOnlyCollection<String> OrderNos { get; private set; }

        public LogisticsData(Int32 shopId, String logisticsCompany, IList<String> orderNos)
        {
            if (shopId <= 0)
            {
                throw new ArgumentOutOfRangeException("shopId");
            }
            // Names made only of whitespace are rejected too, and are reported as
            // ArgumentNullException.
            if (String.IsNullOrWhiteSpace(logisticsCompany))
            {
                throw new ArgumentNullException("logisticsCompany");
            }
            if (orderNos == null || orderNos.Count==0)
            {
                throw new ArgumentNullException("orderNos");
            }

            this.ShopId = shopId;
            this.LogisticsCompany = logisticsCompany;
            // ReadOnlyCollection wraps the given list instead of copying it, so later changes to
            // that list show through OrderNos.
            this.OrderNos = new ReadOnlyCollection<String>(orderNos);
        }
    }
}
