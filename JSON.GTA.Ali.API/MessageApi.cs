/*
 * Wraps the older order-message and buyer-message gateway calls for one shop, which is fixed when
 * the object is constructed. Each paged query goes through Query, which checks the page arguments,
 * calls the gateway and turns every msgList entry into an AliMessage tagged with its source. The
 * whole-list overloads pass a page callback to ReadAll, which keeps asking for pages of 50 until
 * the reported total is covered. Sending and marking as read are single calls whose answers are
 * not read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 订单留言与买家留言（旧一代的留言接口，021 MessageBLL 用）：一个店铺一个对象；
    /// 分页查询（每页至多 50 条）、整单/整个买家的全部留言、发留言、设为已读。
    /// </summary>
    public interface IMessageAPI
    {
        OnlineShop CurrentShop { get; }
        AliMessage[] QueryOrderMsgList(long orderId);
        AliMessage[] QueryOrderMsgList(int currentPage, int pageSize, out int total, DateTime? startTime, DateTime? endTime, long? orderId);
        AliMessage[] QueryBuyerMsgList(string buyerId);
        AliMessage[] QueryBuyerMsgList(int currentPage, int pageSize, out int total, DateTime? startTime, DateTime? endTime, string buyerId);
        bool AddOrderMsg(long orderId, string content);
        bool AddBuyerMsg(string buyerId, string content);
        void UpdateReadOrderMsg(long orderId);
        void UpdateReadBuyerMsg(long buyerRelationId);
    }

    public class MessageApi : QmApiBase, IMessageAPI
    {
        /// <summary>
        /// 一页的最大条数，也是取全部留言时的页大小
        /// </summary>
        private const int PageSize = 50;

        public MessageApi(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public AliMessage[] QueryOrderMsgList(long orderId)
        {
            // Only positive order ids are accepted, and the whole list is read with no time
            // filter.
            if (orderId <= 0)
                throw new ArgumentOutOfRangeException("orderId");
            return ReadAll((int page, out int total) => QueryOrderMsgList(page, PageSize, out total, null, null, orderId));
        }

        public AliMessage[] QueryOrderMsgList(int currentPage, int pageSize, out int total, DateTime? startTime, DateTime? endTime, long? orderId)
        {
            return Query("api.queryOrderMsgList", MsgSources.OrderMsg, currentPage, pageSize, out total, startTime, endTime, "orderId", orderId);
        }

        public AliMessage[] QueryBuyerMsgList(string buyerId)
        {
            // A null, empty or blank buyer id is rejected here, while the paged overload instead
            // leaves it out of the request.
            if (string.IsNullOrWhiteSpace(buyerId))
                throw new ArgumentNullException("buyerId");
            return ReadAll((int page, out int total) => QueryBuyerMsgList(page, PageSize, out total, null, null, buyerId));
        }

        public AliMessage[] QueryBuyerMsgList(int currentPage, int pageSize, out int total, DateTime? startTime, DateTime? endTime, string buyerId)
        {
            // Buyer messages come from a different gateway method and are tagged MsgCenter rather
            // than OrderMsg; a blank buyerId is sent as null, so the query is not filtered by
            // buyer.
            return Query("api.queryMessageList", MsgSources.MsgCenter, currentPage, pageSize, out total, startTime, endTime, "buyerId", string.IsNullOrWhiteSpace(buyerId) ? null : buyerId);
        }

        public bool AddOrderMsg(long orderId, string content)
        {
            // The result is true whenever Call returns, because the answer is not inspected.
            Call(CurrentShop, "api.addOrderMessage", Params("orderId", orderId, "content", content));
            return true;
        }

        public bool AddBuyerMsg(string buyerId, string content)
        {
            Call(CurrentShop, "api.addMessage", Params("buyerId", buyerId, "content", content));
            return true;
        }

        public void UpdateReadOrderMsg(long orderId)
        {
            // Both read-marking calls send their id under the same typeId parameter.
            Call(CurrentShop, "api.updateReadOrderMessage", Params("typeId", orderId));
        }

        public void UpdateReadBuyerMsg(long buyerRelationId)
        {
            Call(CurrentShop, "api.updateReadMessage", Params("typeId", buyerRelationId));
        }

        /// <summary>
        /// A custom delegate is needed because Func cannot carry the out parameter that passes back
        /// the total.
        /// </summary>
        private delegate AliMessage[] PageReader(int page, out int total);

        /// <summary>
        /// 逐页读到回答的总数为止（总数在每页后重算）
        /// </summary>
        private static AliMessage[] ReadAll(PageReader readPage)
        {
            var result = new List<AliMessage>();
            // Starting at one makes sure the first page is read; after that the page count comes
            // from the answer.
            int totalPage = 1;
            for (int page = 1; page <= totalPage; page++)
            {
                int total;
                result.AddRange(readPage(page, out total));
                // This is ceiling division by the fixed PageSize of 50: a total of 120 gives
                // (120+49)/50 = 3 pages, so pages 2 and 3 follow, and a total of 0 ends the loop
                // after page 1. The count is recomputed after each page, so a total that changes
                // between calls moves the stopping point.
                totalPage = (total + PageSize - 1) / PageSize;
            }
            return result.ToArray();
        }

        private AliMessage[] Query(string apiName, MsgSources source, int currentPage, int pageSize, out int total, DateTime? startTime, DateTime? endTime, string key, object value)
        {
            // Pages start at 1, and the size must be from 1 to 50.
            if (currentPage <= 0)
                throw new ArgumentOutOfRangeException("currentPage");
            if (pageSize > PageSize || pageSize <= 0)
                throw new ArgumentOutOfRangeException("pageSize");
            JObject json = Call(CurrentShop, apiName, Params("currentPage", currentPage, "pageSize", pageSize, "startTime", startTime, "endTime", endTime, key, value));
            // A negative total is treated as zero, and a zero total returns an empty array without
            // reading msgList.
            total = Math.Max(0, Int(json, "total"));
            if (total == 0)
                return new AliMessage[0];
            return Items(json, "msgList").Select(m => ParseMsgItem(m, source)).ToArray();
        }

        private static AliMessage ParseMsgItem(JToken m, MsgSources source)
        {
            AliMessateType type;
            // The message type is matched case-insensitively against the AliMessateType names; an
            // unknown or missing value makes the whole query throw ApiException.
            if (!System.Enum.TryParse(Str(m, "messageType"), true, out type))
                throw new JSON.GTA.Exceptions.ApiException("messageType");
            // A missing gmtCreate becomes DateTime.MinValue, the content is HTML-decoded, and
            // fileUrl is kept only when haveFile is true.
            return new AliMessage(Long(m, "id"), Time(m, "gmtCreate") ?? DateTime.MinValue, Str(m, "senderLoginId"), Str(m, "senderName"),
                Str(m, "receiverLoginId"), Str(m, "receiverName"), HttpUtility.HtmlDecode(Str(m, "content")), Bool(m, "haveFile") ? Str(m, "fileUrl") : null,
                Bool(m, "read"), Long(m, "relationId"), type, Long(m, "typeId"), Str(m, "productUrl"), source);
        }
    }
}
