using JSON.GTA.Entity;
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 消息详情数据 OK
    /// </summary>
    public class MsgDetailResult
    {
        /// <summary>
        /// 消息详情数据
        /// </summary>
        /// <param name="id">消息id</param>
        /// <param name="gmtCreate">创建时间</param>
        /// <param name="senderName">发送者名称</param>
        /// <param name="messageType">消息类型</param>
        /// <param name="content">消息内容</param>
        /// <param name="typeId">订单编号，仅对订单消息有效</param>
        /// <param name="filePath">插入的图片链接</param>
        /// <param name="summary">摘要</param>
        /// <param name="currentShop">消息所在账户</param>
        public MsgDetailResult(OnlineShop currentShop, long id, DateTime gmtCreate, string senderName,
            MsgTypes messageType, string content, long typeId, MsgFilePath2[] filePath, MsgSummary2 summary,string channelId)
        {
            CurrentShop = currentShop;
            Id = id;
            GmtCreate = gmtCreate;
            SenderName = senderName;
            MessageType = messageType;
            // Content is passed through the emoticon replacement once, at construction; later
            // assignments to the settable Content skip it.
            Content = EmoticonsHelper.Replace(content);
            TypeId = typeId;
            FilePath = filePath;
            Summary = summary;
            ChannelId = channelId;
        }

        /// <summary>
        /// 消息id
        /// </summary>
        public long Id { get; private set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime GmtCreate { get; private set; }

        /// <summary>
        /// 发送者名称 
        /// </summary>
        public string SenderName { get; private set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        public MsgTypes MessageType { get; private set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 订单编号,仅对订单消息有效
        /// </summary>
        public long TypeId { get; private set; }

        /// <summary>
        /// 插入的图片链接
        /// </summary>
        public MsgFilePath2[] FilePath { get; private set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public MsgSummary2 Summary { get; private set; }

        /// <summary>
        /// 消息所在账户
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 会话Id
        /// </summary>
        public string ChannelId { get; private set; }
    }
    /// <summary>
    /// 消息图片链接
    /// </summary>
    public class MsgFilePath2
    {
        /// <summary>
        /// 缩略图
        /// </summary>
        public string SPath { get; private set; }
        /// <summary>
        /// 中图
        /// </summary>
        public string MPath { get; private set; }

        /// <summary>
        /// 大图
        /// </summary>
        public string LPath { get; private set; }

        public MsgFilePath2(string sPath, string mPath, string lPath)
        {
            SPath = sPath;
            MPath = mPath;
            LPath = lPath;
        }
    }

    /// <summary>
    /// 消息摘要
    /// </summary>
    public class MsgSummary2
    {
        /// <summary>
        /// 商品标题
        /// </summary>
        public string ProductName { get; private set; }

        /// <summary>
        /// 商品图片url
        /// </summary>
        public string ProductImageUrl { get; private set; }

        /// <summary>
        /// 商品详情url
        /// </summary>
        public string ProductDetailUrl { get; private set; }

        /// <summary>
        /// 订单详情url
        /// </summary>
        public string OrderUrl { get; private set; }

        /// <summary>
        /// 发送者淘宝昵称
        /// </summary>
        public string SenderName { get; private set; }

        /// <summary>
        /// 接受者淘宝昵称
        /// </summary>
        public string ReceiverName { get; private set; }

        public MsgSummary2(string productName, string productImageUrl, string productDetailUrl, string orderUrl, string senderName, string receiverName)
        {
            ProductName = productName;
            ProductImageUrl = productImageUrl;
            ProductDetailUrl = productDetailUrl;
            OrderUrl = orderUrl;
            SenderName = senderName;
            ReceiverName = receiverName;
        }
    }
}
