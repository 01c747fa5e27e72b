/*
 * Carries the data for sending one package of an order, along with the outcome of that send.
 * OrderPacketSendInfo fixes the order, the package and the derived shop and order ids at
 * construction. The carrier, tracking, memo and IOSS fields and the per-item OrderSubs are filled
 * in later, and IsSuccess and ErrorMessage hold the result. Each OrderSubList groups shipments
 * under an item index and a send type, and each ShipmentResultList gives one tracking number,
 * service name and tracking site.
 */
using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    public class OrderPacketSendInfo
    {
        public OrderPacketSendInfo(AliOrder order, long packageId, String packageCode)
        {
            this.AliOrder = order;
            this.PackageId = packageId;
            this.PackageCode = packageCode;
            // Reads order.CurrentShop.ShopId and order.OrderID here, so both order and its
            // CurrentShop must be non-null or the constructor throws NullReferenceException. These
            // ids are copied values and do not follow later changes to the order.
            this.ShopId = order.CurrentShop.ShopId;
            this.OrderId = order.OrderID;
        }

        public AliOrder AliOrder
        {
            get;
            private set;
        }

        public int ShopId
        {
            get;
            private set;
        }

        public long PackageId
        {
            get;
            private set;
        }

        public String PackageCode
        {
            get;
            private set;
        }

        public long OrderId
        {
            get;
            private set;
        }

        public SendType SendType
        {
            get;
            private set;
        }

        /// <summary>
        /// Not initialized by the constructor, so it stays null until a caller assigns a list.
        /// </summary>
        public List<OrderSubList> OrderSubs
        {
            get;
            set;
        }
        /// <summary>
        /// 物流服务商名称
        /// </summary>
        public String LogisticsServiceName
        {
            get;
            set;
        }

        /// <summary>
        /// 物流单号
        /// </summary>
        public String LogisticsTracking
        {
            get;
            set;
        }
        /// <summary>
        /// 查询网站
        /// </summary>
        public String TrackSite
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public String Memo
        {
            get;
            set;
        }
        /// <summary>
        /// IOSS税号
        /// </summary>
        public String Ioss
        {
            get;
            set;
        }
        /// <summary>
        /// 物流商简称
        /// </summary>
        public String ActualCarrier
        {
            get;
            set;
        }
        public bool IsSuccess
        {
            get;
            set;
        }
        public string ErrorMessage
        {
            get;
            set;
        }
    }
    public class OrderSubList
    {
        public SendType SendType
        {
            get;
            set;
        }
        /// <summary>
        /// 订单的明细序号，拆分订单发货的时候有用
        /// </summary>
        public int OrderSubIndex
        {
            get;
            set;
        }
        public List<ShipmentResultList> Shipments
        {
            get;
            set;
        }
    }
    public class ShipmentResultList
    {
        /// <summary>
        /// 物流单号
        /// </summary>
        public string LogisticsNo
        {
            get;
            set;
        }
        /// <summary>
        /// 服务名称
        /// </summary>
        public string ServiceName
        {
            get;
            set;
        }
        /// <summary>
        /// 售达方查看物流消息的第三方物流网站
        /// </summary>
        public string TrackingWebSite
        {
            get;
            set;
        }
    }
}
