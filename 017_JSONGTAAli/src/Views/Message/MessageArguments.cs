/*
 * Holds the per-recipient values that SendMessageTaskRecordData2 substitutes into a message
 * template by property name. The CreateTaskRecord overloads fill these values from buyers, orders
 * or conversations.
 */
using JSON.GTA.Ali.Entity;
using System;

namespace JSON.GTA.Ali.Views.Message
{  
    [Serializable]
    public class MessageArguments
    {
        public string ChannelId { get; set; }
     
        public string BuyerName { get; set; }
      


        public string BuyerId { get; set; }

        public string BuyerCountry { get; set; }

        public string BuyerLoginId { get; set; }
   

        /// <summary>
        /// Holds a single order id or several ids joined with commas when orders are merged by
        /// buyer.
        /// </summary>
        public string OrderIds { get; set; }

        public string TrackingNumbers { get; set; }

        public string LogisticsCompanys { get; set; }

    
        public string OrderCount { get; set; }


        public double PayAmount { get; set; }

        public string PackageStatus { get; set; }

        public string  PackageLaseEventTime { get; set; }

        public string PackageLaseEventMessage { get; set; }

        public string PostAccountId { get; set; }

        public long  AliShopId { get; set; }

        public string NickName { get; set; }

        public string DisplayName { get; set; }

        public MsgSources Sources { get; set; }

        /// <summary>
        /// Defaults to "-", so the placeholder still gets a value when no order supplied an issue
        /// flag.
        /// </summary>
        public string IsIssueOrder { get; set; } = "-";
    }
}
