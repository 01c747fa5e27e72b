/*
 * Request types for the E56 service. Each class takes every value through its constructor and
 * exposes it through properties with private setters, so values are set only at construction. The
 * ArrayList in payproname is held by reference, so its contents can still change after the request
 * is built. payproname and number1 use fixed types. OrderPrintRequest and TrackingOrder leave
 * every field type open as a generic parameter, so the caller fixes each value's type.
 */
using System.Collections;

namespace JSON.GTA.Logistics.E56
{
    /// <summary>
    /// 查询运单号的请求(getOrderTrackingNo)：用户令牌与订单列表
    /// </summary>
    public class payproname
    {
        public payproname(string userToken, ArrayList ordersList)
        {
            this.userToken = userToken;
            OrdersList = ordersList;
        }

        public string userToken { get; private set; }

        /// <summary>
        /// The list is stored as given, with no copy and no null check. Its elements are untyped,
        /// so any object can be added.
        /// </summary>
        public ArrayList OrdersList { get; private set; }
    }

    /// <summary>
    /// 请求中的一个订单号
    /// </summary>
    public class number1
    {
        public number1(string orderId)
        {
            OrderID = orderId;
        }

        public string OrderID { get; private set; }
    }

    /// <summary>
    /// 按标签格式打印订单的请求(printOrderByLabelType)
    /// </summary>
    public class OrderPrintRequest<TToken, TLabelType, TFileType, TPrintBuyer, TPrintOrderId, TPrintSellerAccount, TPrintRemark, TPrintCustoms, TPrintProduct, TPrintPickingList, TPrintProductImg, TPrintTime, TProductSort, TOrders>
    {
        /// <summary>
        /// The parameters map one-to-one, in order, to the properties below. Each argument's type
        /// is fixed by the caller's type arguments. Swapping two arguments with different type
        /// arguments fails to compile, but swapping two with the same type argument compiles and
        /// silently swaps the values.
        /// </summary>
        public OrderPrintRequest(TToken userToken, TLabelType labelType, TFileType fileType, TPrintBuyer isPrintBuyer, TPrintOrderId isPrintOrderId, TPrintSellerAccount isPrintSellerAccount,
            TPrintRemark isPrintRemark, TPrintCustoms isPrintCustoms, TPrintProduct printProduct, TPrintPickingList isPrintPickingList, TPrintProductImg isPrintProductImg, TPrintTime isPrintTime,
            TProductSort productSort, TOrders ordersList)
        {
            this.userToken = userToken;
            LabelType = labelType;
            FileType = fileType;
            IsPrintBuyer = isPrintBuyer;
            IsPrintOrderId = isPrintOrderId;
            IsPrintSellerAccount = isPrintSellerAccount;
            IsPrintRemark = isPrintRemark;
            IsPrintCustoms = isPrintCustoms;
            PrintProduct = printProduct;
            IsPrintPickingList = isPrintPickingList;
            IsPrintProductImg = isPrintProductImg;
            IsPrintTime = isPrintTime;
            ProductSort = productSort;
            OrdersList = ordersList;
        }

        public TToken userToken { get; private set; }
        public TLabelType LabelType { get; private set; }
        public TFileType FileType { get; private set; }
        public TPrintBuyer IsPrintBuyer { get; private set; }
        public TPrintOrderId IsPrintOrderId { get; private set; }
        public TPrintSellerAccount IsPrintSellerAccount { get; private set; }
        public TPrintRemark IsPrintRemark { get; private set; }
        public TPrintCustoms IsPrintCustoms { get; private set; }
        public TPrintProduct PrintProduct { get; private set; }
        public TPrintPickingList IsPrintPickingList { get; private set; }
        public TPrintProductImg IsPrintProductImg { get; private set; }
        public TPrintTime IsPrintTime { get; private set; }
        public TProductSort ProductSort { get; private set; }
        public TOrders OrdersList { get; private set; }
    }

    /// <summary>
    /// 打印请求中的一个订单
    /// </summary>
    public class TrackingOrder<TOrderId>
    {
        /// <summary>
        /// Same shape as number1, but the type of the order ID is left to the caller.
        /// </summary>
        public TrackingOrder(TOrderId orderId)
        {
            OrderID = orderId;
        }

        public TOrderId OrderID { get; private set; }
    }
}
