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
