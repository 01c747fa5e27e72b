/*
 * Talks to the message-centre gateway through one shared stateless instance, with the shop passed
 * into every call. Buyer ids are resolved to channel ids, a channel's messages are read page by
 * page, and new messages, processed state and read state are written back per channel. Batch
 * answers are keyed by buyer_id or channel_id and then mapped back onto the caller's array, so the
 * results keep the input order and length.
 */
using System;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 站内信与订单留言（消息中心）：买家的会话、会话中的消息、发消息、已读与已处理。
    /// </summary>
    public interface IMessage2Api
    {
        /// <summary>买家（登录名）的会话 Id，与 buyerIds 同序；没有会话的为 null。</summary>
        string[] QueryChannelIdByBuyerId(OnlineShop shop, string[] buyerIds);

        /// <summary>会话中的一页消息（订单的会话 Id 是订单号）。</summary>
        MsgDetailResult[] QuerymsgDetail(OnlineShop shop, int currentPage, int pageSize, string channelId, string extendsField);

        /// <summary>给买家发消息；没有会话 Id 时新建会话并写回 channelId。</summary>
        bool AddMessage(OnlineShop shop, MsgTypes msgType, string externId, ref string channelId, string buyerId, string content, string imageUrl);

        bool SetMsgProcessed(OnlineShop shop, string channelId, bool isProcessed);

        /// <summary>把会话设为已读，与 channelIds 同序。</summary>
        bool[] SetMsgRead(OnlineShop shop, string[] channelIds);
    }

    public class MessageQmApi : QmApiBase, IMessage2Api
    {
        /// <summary>
        /// This single shared instance holds no per-shop state.
        /// </summary>
        private static readonly MessageQmApi _current = new MessageQmApi();

        public static IMessage2Api Current
        {
            get { return _current; }
        }

        public string[] QueryChannelIdByBuyerId(OnlineShop shop, string[] buyerIds)
        {
            JObject json = Call(shop, "api.queryChannelIdByBuyerId", Params("buyerIds", buyerIds));
            // A missing buyer_id is keyed as an empty string, and two entries with the same key
            // make ToDictionary throw.
            var channels = Items(json, "result_list").ToDictionary(r => Str(r, "buyer_id") ?? string.Empty, r => Str(r, "channel_id"));
            // Results are mapped back in input order: a null buyerIds gives an empty array, and a
            // null or unmatched buyer id gives null.
            return (buyerIds ?? new string[0]).Select(b => b != null && channels.ContainsKey(b) ? channels[b] : null).ToArray();
        }

        public MsgDetailResult[] QuerymsgDetail(OnlineShop shop, int currentPage, int pageSize, string channelId, string extendsField)
        {
            // An empty extendsField is left out of the request by sending null.
            JObject json = Call(shop, "api.queryMsgDetailList", Params("channelId", channelId, "currentPage", currentPage, "pageSize", pageSize, "extendsField", string.IsNullOrEmpty(extendsField) ? null : extendsField));
            return Items(json, "result_list").Select(m =>
            {
                // The summary is built only when it is a JSON object; any other form gives a null
                // summary.
                JToken summary = m["summary"];
                // A missing message_type defaults to Store, and a message without channel_id keeps
                // the requested channelId.
                return new MsgDetailResult(shop, Long(m, "id"), Time(m, "gmt_create") ?? DateTime.MinValue, Str(m, "sender_name"),
                    Enum(m, "message_type", MsgTypes.Store), Str(m, "content"), Long(m, "type_id"),
                    Items(m, "file_path").Select(f => new MsgFilePath2(Str(f, "s_path"), Str(f, "m_path"), Str(f, "l_path"))).ToArray(),
                    summary == null || summary.Type != JTokenType.Object ? null : new MsgSummary2(Str(summary, "product_name"), Str(summary, "product_image_url"), Str(summary, "product_detail_url"), Str(summary, "order_url"), Str(summary, "sender_name"), Str(summary, "receiver_name")),
                    Str(m, "channel_id") ?? channelId);
            }).ToArray();
        }

        public bool AddMessage(OnlineShop shop, MsgTypes msgType, string externId, ref string channelId, string buyerId, string content, string imageUrl)
        {
            // The existing channelId, which may be null, is sent with the request, and the enum
            // name is sent as msgType.
            JObject json = Call(shop, "api.addMessage", Params("channelId", channelId, "buyerId", buyerId, "msgType", msgType.ToString(), "externId", externId, "content", content, "imgPath", imageUrl));
            if (!Bool(json, "success"))
                return false;
            // channelId is rewritten only on success, and only when the answer carries channel_id,
            // so a failed send leaves the caller's value untouched.
            channelId = Str(json, "channel_id") ?? channelId;
            return true;
        }

        public bool SetMsgProcessed(OnlineShop shop, string channelId, bool isProcessed)
        {
            // Sends dealStat 1 for processed and 0 for unprocessed, and returns the answer's
            // success flag.
            JObject json = Call(shop, "api.updateMsgProcessed", Params("channelId", channelId, "dealStat", isProcessed ? 1 : 0));
            return Bool(json, "success");
        }

        public bool[] SetMsgRead(OnlineShop shop, string[] channelIds)
        {
            JObject json = Call(shop, "api.updateMsgRead", Params("channelIds", channelIds));
            var read = Items(json, "result_list").ToDictionary(r => Str(r, "channel_id") ?? string.Empty, r => Bool(r, "success"));
            // A channel counts as read only if the answer lists it with success true; null ids and
            // unlisted ids give false.
            return (channelIds ?? new string[0]).Select(c => c != null && read.ContainsKey(c) && read[c]).ToArray();
        }
    }
}
