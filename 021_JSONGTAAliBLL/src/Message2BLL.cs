/*
 * Fetches message details through the shared messaging API, paging 100 at a time, and writes
 * message counts from those results to the order and buyer records through the DAL factory. Both
 * public query paths end in one of two private paging loops. The refresh methods read a buyer's
 * full message list, store its count as both the total and the read count, and copy the same
 * numbers onto the in-memory order or buyer. Sending a message picks the order or store type from
 * the source and external id, and can then mark the channel processed.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.DAL;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Ali.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JSON.GTA.Ali.BLL
{
	public class Message2BLL
	{
		/// <summary>
		/// Taken once from MessageQmApi.Current when the instance is built; every API call in this
		/// class goes through it.
		/// </summary>
		private readonly IMessage2Api _messageApi = MessageQmApi.Current;
		public static Message2BLL Current { get; private set; }
		/// <summary>
		/// Runs once before first use, so Current always refers to the same single instance.
		/// </summary>
		static Message2BLL()
		{
			Current = new Message2BLL();
		}

		#region Private
		private MsgDetailResult[] QueryMsgDetailListByBuyerId(OnlineShop currentShop, string buyerId, string sellerId)
		{
			List<MsgDetailResult> messages = new List<MsgDetailResult>();
			// Only the first returned channel id is used; a null result or an empty first id gives
			// an empty array with no detail query.
			string[] channelIds = _messageApi.QueryChannelIdByBuyerId(currentShop, new string[] { buyerId });
			if (channelIds != null && !string.IsNullOrEmpty(channelIds.FirstOrDefault()))
			{
				int currentPage = 1, pageSize = 100;
				while (true)
				{
					MsgDetailResult[] datas = _messageApi.QuerymsgDetail(currentShop, currentPage, pageSize, channelIds.FirstOrDefault(), string.Empty);
					if (datas == null || datas.Length == 0) break;
					messages.AddRange(datas);
					// A short page marks the end: 250 messages arrive as pages of 100, 100 and 50,
					// and the loop stops after page 3 without a fourth call.
					if (datas.Length < pageSize) break;
					currentPage++;
				}
			}
			return messages.ToArray();
		}

		private MsgDetailResult[] QueryMsgDetailList(OnlineShop currentShop, string channelId, MsgSources msgSources)
		{
            List<MsgDetailResult> messages = new List<MsgDetailResult>();
			int currentPage = 1, pageSize = 100;
			while (true)
			{
				MsgDetailResult[] datas = _messageApi.QuerymsgDetail(currentShop, currentPage, pageSize, channelId, string.Empty);
				// A null page at any point throws away pages already collected and returns an
				// empty array, unlike the buyer loop, which keeps them.
				if (datas == null)
				{
					return new MsgDetailResult[0];
				}
				if (datas.Length == 0) break;
				messages.AddRange(datas);
				if (datas.Length < pageSize) break;
				currentPage++;
			}
			return messages.ToArray();
		}
		#endregion

		#region Public
		/// <summary>
		/// 返回给定订单的消息列表
		/// </summary>
		public MsgDetailResult[] QueryOrderMsgList(OnlineShop currentShop, long orderId)
		{
			// The order id, as text, serves as the channel id.
			return QueryMsgDetailList(currentShop, orderId.ToString(), MsgSources.OrderMsg);
		}

		/// <summary>
		/// 返回给定买家的消息列表
		/// </summary>
		public MsgDetailResult[] QueryBuyerMsgList(OnlineShop currentShop, string buyerId)
		{
			return QueryMsgDetailListByBuyerId(currentShop, buyerId, currentShop.ShopIdentity);
		}

		/// <summary>
		/// 刷新订单消息数量
		/// </summary>
		public MsgDetailResult[] UpdateOrderMsgCount(AliOrder order)
		{
			// Merged orders are rejected before any query runs.
			if (order.MergeFlag) throw new ArgumentOutOfRangeException("order");
			//添加订单消息数量刷新
			MsgDetailResult[] result = QueryBuyerMsgList(order.CurrentShop, order.BuyerInfo?.LoginId);
			if (result != null)
			{
				// Counts only order-type messages whose TypeId equals this order's id; the same
				// number is saved as both total and read count.
				int orderMsgCount = result.Where(o => o.MessageType == MsgTypes.Order && o.TypeId == order.OrderID).Count();
				//更新订单消息总数，及已读数量
				DALFactory.EnsureInstance.CreateMSOrderDAL()
					.UpdateOrderMsgCount(order.CurrentShop, order.OrderID, orderMsgCount, orderMsgCount);
				//更新买家消息总数，及已读消息数量
				int buyerMsgCount = result.Count();
				DALFactory.EnsureInstance.CreateMSOrderDAL()
					.UpdateBuyerMsgCount(order.CurrentShop, order.BuyerInfo.LoginId, buyerMsgCount, buyerMsgCount);
				//状态
				order.BuyerInfo.MsgReadCount = order.BuyerInfo.MsgCount = buyerMsgCount;
				// The in-memory order and buyer are updated only after both DAL writes, so they
				// match what was stored.
				order.MsgReadCount = order.MsgCount = orderMsgCount;
			}
			else
			{
				//更新买家消息总数，及已读消息数量
				order.BuyerInfo.MsgReadCount = order.BuyerInfo.MsgCount = 0;
				//更新订单消息总数，及已读数量
				order.MsgReadCount = order.MsgCount = 0;
			}
			return result;
		}

		/// <summary>
		/// 刷新买家消息数量
		/// </summary>
		public MsgDetailResult[] UpdateBuyerMsgCount(BuyerPersonInfo buyer)
		{
			MsgDetailResult[] result = QueryBuyerMsgList(buyer.CurrentShop, buyer.LoginId);
			if (result != null)
			{
				//更新买家消息总数，及已读消息数量
				int msgCount = result.Count();
				DALFactory.EnsureInstance.CreateMSOrderDAL()
					.UpdateBuyerMsgCount(buyer.CurrentShop, buyer.LoginId, msgCount, msgCount);
				//状态
				buyer.MsgReadCount = buyer.MsgCount = msgCount;
			}
			else
			{
				//更新买家消息总数，及已读消息数量
				buyer.MsgReadCount = buyer.MsgCount = 0;
			}
			return result;
		}

		/// <summary>
		/// 返回指定会话的详细(分页)
		/// </summary>
		public MsgDetailResult[] QueryMsgDetailList(MsgRelationResult msgRelation)
		{
			return QueryMsgDetailList(msgRelation.CurrentShop, msgRelation.ChannelId, msgRelation.MsgSources);
		}

		/// <summary>
		/// 添加发招呼消息
		/// </summary>
		public bool AddMsg(OnlineShop currentShop, string channelId, string buyerId, string content, MsgSources msgSources, string imageUrl, string externId, bool isProcessed = false)
		{
			MsgTypes msgType = MsgTypes.Store;
			// The external id is kept only for order messages that have one; otherwise it is
			// cleared and the message is sent as a store message.
			if (msgSources == MsgSources.OrderMsg && !string.IsNullOrEmpty(externId))
			{
				msgType = MsgTypes.Order;
			}
			else
			{
				externId = null;
			}
			//是否成功发送
			var result = _messageApi.AddMessage(currentShop, msgType, externId, ref channelId, buyerId, content, imageUrl);
			// AddMessage takes channelId by ref, so the processed flag is set on the channel it
			// returns, and only after a successful send.
			if (result && isProcessed)
			{
				//已处理
				_messageApi.SetMsgProcessed(currentShop, channelId, true);
			}
			return result;
		}

		/// <summary>
		/// 更新会话的阅读状态
		/// </summary>
		public bool UpdateMsgRead(OnlineShop currentShop, string channelId, MsgSources msgSources)
		{
			// Sends a single channel and returns the result for that one entry.
			return _messageApi.SetMsgRead(currentShop, new[] { channelId }).First();
		}
		#endregion
	}
}
