/*
 * Holds one message as a fixed record. The constructor stores every argument, then derives
 * CustomMessageType from the message source and category. All public properties have private
 * setters, so the values set at construction, including the derived category, cannot change
 * afterwards. HasFile is not stored; it is computed from FileUrl on each read.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    //消息对象 ok
    public class AliMessage
    {
        /// <summary>
        /// 消息对象
        /// </summary>
        /// <param name="id">消息Id</param>
        /// <param name="sendTime">发送时间</param>
        /// <param name="senderLoginId">发送者Id</param>
        /// <param name="senderName">发送者名称</param>
        /// <param name="receiverLoginId">接受者Id</param>
        /// <param name="receiverName">接受者名称</param>
        /// <param name="content">消息内容</param>
        /// <param name="fileUrl">文件路径</param>
        /// <param name="relationId">消息联系人 Id</param>
        /// <param name="type">消息类型</param>
        /// <param name="typeId">类型Id</param>
        /// <param name="productUrl">商品路径</param>
        /// <param name="messageType">消息标记</param>
        public AliMessage(long id, DateTime sendTime, string senderLoginId, string senderName, string receiverLoginId,
            string receiverName, string content, string fileUrl, bool isRead, long relationId, AliMessateType type,
            long typeId, string productUrl,MsgSources messageType)
        {
            // Values are stored as given, with no null or range checks, so callers decide what
            // empty strings or zero ids mean.
            Id = id;
            SendTime = sendTime;
            SenderLoginId = senderLoginId;
            SenderName = senderName;
            ReceiverLoginId = receiverLoginId;
            ReceiverName = receiverName;
            Content = content;
            FileUrl = fileUrl;
            IsRead = isRead;
            RelationId = relationId;
            Type = type;
            TypeId = typeId;
            ProductUrl = productUrl;
            MessageType = messageType;
            // Runs last because it reads MessageType and Type; moved above their assignments, it
            // would branch on their default values and leave CustomMessageType wrong.
            SetMessageType();
        }

        //设置消息类型
        private void SetMessageType()
        {
             // Order-source messages get OrderMessage whatever their Type, and the early return
             // keeps the MsgCenter switch below from overwriting it.
             if (MessageType == MsgSources.OrderMsg)
            {
                CustomMessageType = AliCustomMessageType.OrderMessage;
                return;
            }
            // For message-center messages the category comes from Type: Order, Member, Product and
            // Store each map to their own MsgCenter value.
            if (MessageType == MsgSources.MsgCenter)
            {
                switch (Type)
                {
                    case AliMessateType.Order:
                        CustomMessageType = AliCustomMessageType.MsgCenterOrder;
                        break;
                    case AliMessateType.Member:
                        CustomMessageType = AliCustomMessageType.MsgCenterMember;
                        break;
                    case AliMessateType.Product:
                        CustomMessageType = AliCustomMessageType.MsgCenterProduct;
                        break;
                    case AliMessateType.Store:
                        CustomMessageType = AliCustomMessageType.MsgCenterStore;
                        break;
                    // Any other Type, and any source other than OrderMsg or MsgCenter, leaves
                    // CustomMessageType at the enum's default (zero) value, since nothing else
                    // assigns it.
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// 消息Id
        /// </summary>
        public long Id { get; private set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime SendTime
        {
            get;
            private set;
        }

        /// <summary>
        /// 发送者Id
        /// </summary>
        public string SenderLoginId { get; private set; }

        /// <summary>
        /// 发送者名称
        /// </summary>
        public string SenderName { get; private set; }

        /// <summary>
        /// 接受者Id
        /// </summary>
        public string ReceiverLoginId { get; private set; }


        /// <summary>
        /// 接受者名称
        /// </summary>
        public string ReceiverName { get; private set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Content { get; private set; }

        /// <summary>
        /// 是否有文件
        /// </summary>
        public bool HasFile
        {
            // True only when FileUrl holds at least one character; null and empty both count as no
            // file, while whitespace counts as a file.
            get { return !string.IsNullOrEmpty(FileUrl); }
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FileUrl { get; private set; }

        /// <summary>
        /// 是否已读
        /// </summary>
        public bool IsRead { get; private set; }


        /// <summary>
        /// 消息联系人Id
        /// </summary>
        public long RelationId { get; private set; }


        /// <summary>
        /// 消息类型
        /// </summary> 
        public AliMessateType Type
        {
            get; private set;
        }

        /// <summary>
        /// 类型Id
        /// </summary>
        public long TypeId
        {
            get;
            private set;
        }

        /// <summary>
        /// 商品链接
        /// </summary>
        public string ProductUrl
        {
            get;
            private set;
        }

        /// <summary>
        /// 消息标记
        /// </summary>
        public MsgSources MessageType
        {
            get;
            private set;
        }
        
        /// <summary>
        /// 消息类型
        /// </summary>
        public AliCustomMessageType CustomMessageType
        {
            // Written only by SetMessageType during construction; e.g. MessageType MsgCenter with
            // Type Product yields MsgCenterProduct, while MessageType OrderMsg with Type Product
            // yields OrderMessage.
            get;
            private set;
        }
    }
}
