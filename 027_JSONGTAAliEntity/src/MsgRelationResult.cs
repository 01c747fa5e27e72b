/*
 * Represents one conversation in a shop's message list: its counterpart, child account, read and
 * reply status, unread count and last message. The last message text is stored after
 * EmoticonsHelper.Replace, and both the keyword and length checks in Filter work on that stored
 * text. Filter applies a MsgCustomFilter in stages: the status list must pass first, then the
 * keywords, then the length bounds. Each later stage can only turn a pass into a fail.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 消息会话信息 OK
    /// </summary>
    public class MsgRelationResult
    {
        /// <summary>
        /// 消息会话信息
        /// </summary>
        /// <param name="msgSources">消息来源</param>
        /// <param name="channelId">消息渠道Id</param>
        /// <param name="messageTime">消息时间</param>
        /// <param name="childId">子账户Id</param>
        /// <param name="childName">子账户名称</param>
        /// <param name="otherLoginId">跟会员联系沟通Id</param>
        /// <param name="otherName">跟会员联系沟通名称</param>
        /// <param name="rank">会员等级</param>
        /// <param name="dealStatus">是否回复0（true 是,false 否）</param>
        /// <param name="readStatus">是否已读（true 已读,false 未读）</param>
        /// <param name="unreadCount">未读数量</param>
        /// <param name="lastMessageId">最后一条消息Id</param>
        /// <param name="lastMessageContent">最后一条消息内容</param>
        ///<param name="lastMessageIsOwn">最后一条消息是否自己发出（ly 系统发出，nk 客户发出，tb 淘宝卖家发出）</param>
        public MsgRelationResult(OnlineShop currentShop, MsgSources msgSources, string channelId, DateTime messageTime, long childId, string childName, string otherLoginId, string otherName, MsgRank rank,
              bool dealStatus, bool readStatus, long unreadCount, long lastMessageId, string lastMessageContent, bool lastMessageIsOwn, string orderId)
        {
            CurrentShop = currentShop;
            MsgSources = msgSources;
            ChannelId = channelId;
            MessageTime = messageTime;
            ChildId = childId;
            ChildName = childName;
            OtherLoginId = otherLoginId;
            OtherName = otherName;
            Rank = rank;
            // dealStatus and readStatus feed ReplyStatus and the NoReply, Read and Unread filter
            // states.
            DealStatus = dealStatus;
            ReadStatus = readStatus;
            UnreadCount = unreadCount;
            LastMessageId = lastMessageId;
            // Stored after replacement, so LastMessageContent can differ in length from the
            // lastMessageContent argument.
            LastMessageContent = EmoticonsHelper.Replace(lastMessageContent);
            LastMessageIsOwn = lastMessageIsOwn;
            OrderId = orderId;
        }

        /// <summary>
        /// 消息所在账户
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }
        //此Id用在订单消息跳转订单页面
        public string OrderId { get; private set; }
        /// <summary>
        /// 消息来源
        /// </summary>
        public MsgSources MsgSources { get; private set; }

        /// <summary>
        /// 未读数量
        /// </summary>
        public long UnreadCount { get; private set; }

        /// <summary>
        /// 消息渠道Id
        /// </summary>
        public string ChannelId { get; private set; }

        /// <summary>
        /// 最后一条消息Id
        /// </summary>
        public long LastMessageId { get; private set; }

        /// <summary>
        /// 是否已读（true 已读,false 未读）
        /// </summary>
        public bool ReadStatus { get; private set; }

        /// <summary>
        /// 是否回复（true 是,false 否）
        /// </summary>
        public bool DealStatus { get; private set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        public MsgRank Rank { get; private set; }

        /// <summary>
        /// 最后一条消息内容
        /// </summary>
        public string LastMessageContent { get; private set; }

        /// <summary>
        /// 最后一条消息是否自己发出
        /// </summary>
        public bool LastMessageIsOwn { get; private set; }

        /// <summary>
        /// 子账户名称
        /// </summary>
        public string ChildName { get; private set; }

        /// <summary>
        /// 消息时间
        /// </summary>
        public DateTime MessageTime { get; private set; }

        /// <summary>
        /// 子账户Id
        /// </summary>
        public long ChildId { get; private set; }

        /// <summary>
        /// 和会员联系沟通Id
        /// </summary>
        public string OtherLoginId { get; private set; }

        /// <summary>
        /// 和会员联系沟通名称
        /// </summary>
        public string OtherName { get; private set; }
        /// <summary>
        /// 订单消息数量(包括订单消息及订单推送消息)
        /// </summary>
        public int OrderMessageCount { get; private set; }
        public string ReplyStatus
        {
            get
            {
                // Gives "未处理" for conversations not yet replied to and an empty string otherwise,
                // so the value can be shown directly.
                if (!DealStatus)
                {
                    return "未处理";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 根据自定义筛选条件
        /// </summary>
        public bool Filter(MsgCustomFilter filter)
        {
            // Starts false, so a filter whose Status list is null or empty rejects every
            // conversation, because the later stages only run while result is true.
            bool result = false;

            if (filter != null)
            {
                #region 状态
                if (filter.Status != null && filter.Status.Count > 0)
                {
                    foreach (var item in filter.Status)
                    {
                        // States combine with OR, and the loop stops once one matches. E.g. Status
                        // {Unread, NoReply} with ReadStatus true and DealStatus false: Unread
                        // gives false, NoReply gives true, and the conversation passes.
                        if (result) { break; }
                        switch (item)
                        {
                            case MsgCategoryState.NoReply:
                                result = DealStatus == false;
                                break;
                            case MsgCategoryState.Read:
                                result = ReadStatus;
                                break;
                            case MsgCategoryState.Unread:
                                result = ReadStatus == false;
                                break;
                            // All passes every conversation regardless of its flags.
                            case MsgCategoryState.All:
                                result = true;
                                break;
                            // An unrecognised state sets nothing and leaves result false.
                            default:
                                break;
                        }
                    }
                }
                #endregion

                #region 条件
                if (result && filter.Contents != null && filter.Contents.Count > 0)
                {
                    // Passes when StringUtility.IndexOf finds any keyword, searching from position
                    // 0 and honouring IgnoreCase and FullWord.
                    result = filter.Contents.Any(m => StringUtility.IndexOf(LastMessageContent, m, 0, filter.IgnoreCase, filter.FullWord) > -1);
                    // NotIncluded inverts the match: keywords ["refund"] with content "refund
                    // please" match, so the conversation is rejected.
                    if (filter.IsConditionKinds == FilterConditionKinds.NotIncluded)
                    {
                        result = !result;
                    }
                }
                #endregion

                #region 长度
                // Bounds are inclusive, and a value of 0 or less disables that side; with
                // MinLength 5 and MaxLength 5 only five-character content passes.
                if (result && filter.MinLength > 0)
                {
                    result = LastMessageContent.Length >= filter.MinLength;
                }
                if (result && filter.MaxLength > 0)
                {
                    result = LastMessageContent.Length <= filter.MaxLength;
                }
                #endregion
            }
            else
            {
                // A null filter accepts every conversation.
                result = true;
            }
            return result;
        }
    }
}
