/*
 * Gives per-shop access to buyer and order messages, with one cached instance per shop. Queries
 * and new messages go straight to the message API. The update methods fetch a message list, count
 * its total and read messages, store both counts through the order data store and copy them onto
 * the buyer or order passed in. The mark-read methods tell the API to mark messages read and then
 * recount, so the stored counts match the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    public class MessageBLL
    {
        private readonly IMessageAPI _api = null;
        private readonly IMSOrderDAL _orderDAL = null;

        /// <summary>
        /// Instances are keyed by shop; every instance shares this map, and the lock below guards
        /// it.
        /// </summary>
        private static readonly Dictionary<OnlineShop, MessageBLL> _instances = new Dictionary<OnlineShop, MessageBLL>();
        public static MessageBLL EnsureInstance(OnlineShop currentShop)
        {
            // The lookup and insert run under one lock, so concurrent callers for the same shop
            // get the same instance.
            lock (_instances)
            {
                MessageBLL instance = null;

                if (!_instances.TryGetValue(currentShop, out instance))
                {
                    instance = new MessageBLL(currentShop);
                    _instances[currentShop] = instance;
                }

                return instance;
            }
        }

        private MessageBLL(OnlineShop currentShop)
        {

            this._api = new MessageApi(currentShop);
            this._orderDAL = DALFactory.EnsureInstance.CreateMSOrderDAL();
        }

        public OnlineShop CurrentShop
        {
            get { return _api.CurrentShop; }
        }

        public AliMessage[] QueryOrderMsgList(long orderId)
        {

            return this._api.QueryOrderMsgList(orderId);
        }

        public AliMessage[] QueryOrderMsgList(int currentPage, int pageSize, out int total, DateTime? startTime = null, DateTime? endTime = null, long? orderId = null)
        {
            return this._api.QueryOrderMsgList(currentPage, pageSize, out total, startTime, endTime, orderId);
        }

        public AliMessage[] QueryBuyerMsgList(string buyerId)
        {

            return this._api.QueryBuyerMsgList(buyerId);
        }


        public AliMessage[] QueryBuyerMsgList(int currentPage, int pageSize, out int total, DateTime? startTime = null, DateTime? endTime = null, string buyerId = null)
        {
            return this._api.QueryBuyerMsgList(currentPage, pageSize, out total, startTime, endTime, buyerId);
        }

        public bool AddBuyerMsg(string buyerId, string content)
        {

            return this._api.AddBuyerMsg(buyerId, content);
        }

        public bool AddOrderMsg(long orderId, string content)
        {

            return this._api.AddOrderMsg(orderId, content);
        }

        public AliMessage[] UpdateBuyerMsgCount(BuyerPersonInfo buyer)
        {

            // LoginId is used both to query the buyer's messages and to tell the buyer's own
            // messages apart from the others.
            AliMessage[] buyerMsgs = this.QueryBuyerMsgList(buyer.LoginId);

            int count = buyerMsgs.Length;
            // A message counts as read if it is marked read or was not sent by this buyer (login
            // IDs compared ignoring case). For example, 5 messages with 2 unread from the buyer
            // give a count of 5 and a read count of 3.
            int readCount = buyerMsgs.Count(m => m.IsRead || string.Compare(m.SenderLoginId, buyer.LoginId, true) != 0);

            _orderDAL.UpdateBuyerMsgCount(CurrentShop, buyer.LoginId, count, readCount);
            buyer.MsgCount = count;
            buyer.MsgReadCount = readCount;

            return buyerMsgs;
        }

        public AliMessage[] UpdateOrderMsgCount(AliOrder order)
        {
            // Merged orders are rejected before any API call or count update.
            if (order.MergeFlag)
            {
                throw new ArgumentOutOfRangeException("order");
            }


            AliMessage[] orderMsgs = QueryOrderMsgList(order.OrderID);

            int count = orderMsgs.Length;
            // Same rule as the buyer count, matched against the order's buyer login.
            int readCount = orderMsgs.Count(m => m.IsRead || string.Compare(m.SenderLoginId, order.BuyerInfo.LoginId, true) != 0);

            _orderDAL.UpdateOrderMsgCount(CurrentShop, order.OrderID, count, readCount);
            order.MsgCount = count;
            order.MsgReadCount = readCount;

            return orderMsgs;
        }

        public AliMessage[] MarkReadBuyerMsg(BuyerPersonInfo buyer)
        {

            AliMessage[] buyerMsgs = QueryBuyerMsgList(buyer.LoginId);

            // Distinct keeps each relation ID to one API call, even when several unread messages
            // share it.
            long[] unReadMsgIds = buyerMsgs.Where(m => !m.IsRead).Select(m => m.RelationId).Distinct().ToArray();

            if (unReadMsgIds.Length > 0)
            {
                foreach (long msgId in unReadMsgIds)
                {
                    this._api.UpdateReadBuyerMsg(msgId);
                }
            }

            // Querying again after marking makes the stored counts reflect the messages just
            // marked read.
            return UpdateBuyerMsgCount(buyer);
        }

        public AliMessage[] MarkReadOrderMsg(AliOrder order)
        {
            if (order.MergeFlag)
            {
                throw new ArgumentOutOfRangeException("order");
            }


            this._api.UpdateReadOrderMsg(order.OrderID);

            return UpdateOrderMsgCount(order);
        }

        /// <summary>
        /// Unlike the overload that takes an order, this one leaves the stored counts unchanged.
        /// </summary>
        public void MarkReadOrderMsg(long orderId)
        {

            this._api.UpdateReadOrderMsg(orderId);
        }

        public void MarkReadBuyerMsg(long relationId)
        {

            this._api.UpdateReadBuyerMsg(relationId);
        }
    }

}
