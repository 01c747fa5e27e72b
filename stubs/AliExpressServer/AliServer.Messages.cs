// Part of the stand-in for the AliExpress open API gateway, which can't be had (see AliServer.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// The message centre: a seller's conversations with buyers (one channel a buyer) and their
    /// messages; an order's messages are also found under the order id as channel (shops.json:
    /// "messages" as {id, channel_id, buyer_id, sender_name, message_type (Order/Store ...),
    /// content, type_id, gmt_create}).
    /// </summary>
    public sealed partial class AliServer
    {
        public partial class Shop
        {
            public readonly List<JObject> Messages = new List<JObject>();
            public readonly Dictionary<string, bool> ReadChannels = new Dictionary<string, bool>();
            public readonly Dictionary<string, bool> ProcessedChannels = new Dictionary<string, bool>();
        }

        private void AddMessageRoutes()
        {
            _routes["api.queryChannelIdByBuyerId"] = QueryChannelIdByBuyerId;
            _routes["api.queryMsgDetailList"] = QueryMsgDetailList;
            _routes["api.addMessage"] = AddMessage;
            _routes["api.updateMsgProcessed"] = UpdateMsgProcessed;
            _routes["api.updateMsgRead"] = UpdateMsgRead;
            _routes["api.queryOrderMsgList"] = QueryOrderMsgList;
            _routes["api.queryMessageList"] = QueryMessageList;
            _routes["api.addOrderMessage"] = AddOrderMessage;
            _routes["api.updateReadOrderMessage"] = UpdateReadOrderMessage;
            _routes["api.updateReadMessage"] = UpdateReadMessage;
        }

        // The older order/buyer message calls (a page as {total, msgList}): the same messages; a
        // buyer's relation is the buyer's place among the shop's buyers (from 1); a message is read
        // once marked so (its "read") or its channel was read; a message without sender_login_id is
        // the seller's.

        private static bool IsOrderMessage(JObject m, string orderId)
        {
            return (string)m["message_type"] == "Order" && ((string)m["type_id"] ?? string.Empty) == orderId;
        }

        private static long RelationId(Shop shop, string buyerId)
        {
            return shop.Messages.Select(m => (string)m["buyer_id"]).Distinct().ToList().IndexOf(buyerId) + 1;
        }

        private static JObject MessagePage(Shop shop, Dictionary<string, string> parameters, List<JObject> messages)
        {
            int page = Math.Max(1, (int)Long(parameters, "currentPage"));
            int pageSize = Math.Max(1, (int)Long(parameters, "pageSize"));
            var list = messages.Skip((page - 1) * pageSize).Take(pageSize).Select(m => new JObject
            {
                { "id", m["id"] },
                { "messageType", (string)m["message_type"] ?? "Member" },
                { "content", m["content"] },
                { "gmtCreate", m["gmt_create"] },
                { "haveFile", m["file_url"] != null },
                { "fileUrl", m["file_url"] },
                { "senderLoginId", m["sender_login_id"] },
                { "senderName", m["sender_name"] },
                { "receiverLoginId", m["sender_login_id"] == null ? m["buyer_id"] : null },
                { "read", (bool?)m["read"] == true || shop.ReadChannels.ContainsKey((string)m["channel_id"] ?? string.Empty) },
                { "relationId", RelationId(shop, (string)m["buyer_id"]) },
                { "typeId", m["type_id"] },
            });
            return new JObject { { "total", messages.Count }, { "msgList", new JArray(list) } };
        }

        private JObject QueryOrderMsgList(Shop shop, Dictionary<string, string> parameters)
        {
            string orderId = Get(parameters, "orderId");
            return MessagePage(shop, parameters, shop.Messages.Where(m => (string)m["message_type"] == "Order" && (orderId == null || IsOrderMessage(m, orderId))).ToList());
        }

        private JObject QueryMessageList(Shop shop, Dictionary<string, string> parameters)
        {
            string buyerId = Get(parameters, "buyerId");
            return MessagePage(shop, parameters, shop.Messages.Where(m => (string)m["message_type"] != "Order" && (buyerId == null || (string)m["buyer_id"] == buyerId)).ToList());
        }

        /// <summary>
        /// A seller's message on an order, to the order's buyer; an unknown order or empty content is refused.
        /// </summary>
        private JObject AddOrderMessage(Shop shop, Dictionary<string, string> parameters)
        {
            string orderId = Get(parameters, "orderId");
            JObject order = Find(shop.Orders, "id", Long(parameters, "orderId"));
            if (order == null)
                throw new ApiError("isv.order-not-exist", "订单不存在");
            if (string.IsNullOrWhiteSpace(Get(parameters, "content")))
                throw new ApiError("isv.missing-parameter:content", "消息内容不能为空");
            string buyerId = order["buyerInfo"] == null ? null : (string)order["buyerInfo"]["loginId"];
            shop.Messages.Add(new JObject
            {
                { "id", shop.Messages.Count + 1 },
                { "channel_id", orderId },
                { "buyer_id", buyerId },
                { "message_type", "Order" },
                { "content", Get(parameters, "content") },
                { "type_id", orderId },
                { "gmt_create", ApiTime(DateTime.Now) },
            });
            return new JObject { { "success", true } };
        }

        private JObject UpdateReadOrderMessage(Shop shop, Dictionary<string, string> parameters)
        {
            string orderId = Get(parameters, "typeId");
            foreach (var m in shop.Messages.Where(m => IsOrderMessage(m, orderId)))
                m["read"] = true;
            return new JObject { { "success", true } };
        }

        private JObject UpdateReadMessage(Shop shop, Dictionary<string, string> parameters)
        {
            long relationId = Long(parameters, "typeId");
            foreach (var m in shop.Messages.Where(m => (string)m["message_type"] != "Order" && RelationId(shop, (string)m["buyer_id"]) == relationId))
                m["read"] = true;
            return new JObject { { "success", true } };
        }

        private static void LoadMessageData(Shop shop, JToken data)
        {
            shop.Messages.AddRange((data["messages"] as JArray ?? new JArray()).OfType<JObject>());
        }

        private static string BuyerChannel(string buyerId)
        {
            return "channel-" + buyerId;
        }

        /// <summary>
        /// The channel of each buyer named (buyerIds) who has any message.
        /// </summary>
        private JObject QueryChannelIdByBuyerId(Shop shop, Dictionary<string, string> parameters)
        {
            var ids = (Get(parameters, "buyerIds") ?? string.Empty).Split(',').Where(t => t.Length > 0);
            var list = ids.Where(id => shop.Messages.Any(m => (string)m["buyer_id"] == id))
                .Select(id => new JObject { { "buyer_id", id }, { "channel_id", BuyerChannel(id) } });
            return new JObject { { "result_list", new JArray(list) } };
        }

        /// <summary>
        /// A page of a channel's messages, oldest first; an order id as channel gives that order's
        /// messages.
        /// </summary>
        private JObject QueryMsgDetailList(Shop shop, Dictionary<string, string> parameters)
        {
            string channelId = Get(parameters, "channelId");
            int page = Math.Max(1, (int)Long(parameters, "currentPage"));
            int pageSize = Math.Max(1, (int)Long(parameters, "pageSize"));
            var list = shop.Messages.Where(m => (string)m["channel_id"] == channelId
                    || (string)m["message_type"] == "Order" && ((string)m["type_id"] ?? string.Empty) == channelId)
                .Skip((page - 1) * pageSize).Take(pageSize).Select(m => m.DeepClone());
            return new JObject { { "result_list", new JArray(list) } };
        }

        /// <summary>
        /// A message from the seller to a buyer, in the buyer's channel (opened when none is given);
        /// an order message names its order (externId). Empty content is refused.
        /// </summary>
        private JObject AddMessage(Shop shop, Dictionary<string, string> parameters)
        {
            string buyerId = Get(parameters, "buyerId");
            string content = Get(parameters, "content");
            if (string.IsNullOrWhiteSpace(buyerId))
                throw new ApiError("isv.missing-parameter:buyerId", "买家不能为空");
            if (string.IsNullOrWhiteSpace(content) && string.IsNullOrWhiteSpace(Get(parameters, "imgPath")))
                throw new ApiError("isv.missing-parameter:content", "消息内容不能为空");
            string channelId = Get(parameters, "channelId");
            if (string.IsNullOrEmpty(channelId))
                channelId = BuyerChannel(buyerId);
            string type = Get(parameters, "msgType") ?? "Store";
            shop.Messages.Add(new JObject
            {
                { "id", shop.Messages.Count + 1 },
                { "channel_id", channelId },
                { "buyer_id", buyerId },
                { "message_type", type },
                { "content", content },
                { "type_id", Get(parameters, "externId") },
                { "gmt_create", ApiTime(DateTime.Now) },
            });
            return new JObject { { "success", true }, { "channel_id", channelId } };
        }

        private JObject UpdateMsgProcessed(Shop shop, Dictionary<string, string> parameters)
        {
            shop.ProcessedChannels[Get(parameters, "channelId") ?? string.Empty] = Long(parameters, "dealStat") == 1;
            return new JObject { { "success", true } };
        }

        /// <summary>
        /// Marks channels read; a channel without messages is not found.
        /// </summary>
        private JObject UpdateMsgRead(Shop shop, Dictionary<string, string> parameters)
        {
            var ids = (Get(parameters, "channelIds") ?? string.Empty).Split(',').Where(t => t.Length > 0).ToList();
            var list = ids.Select(id =>
            {
                bool known = shop.Messages.Any(m => (string)m["channel_id"] == id);
                if (known)
                    shop.ReadChannels[id] = true;
                return new JObject { { "channel_id", id }, { "success", known } };
            });
            return new JObject { { "result_list", new JArray(list) } };
        }
    }
}
