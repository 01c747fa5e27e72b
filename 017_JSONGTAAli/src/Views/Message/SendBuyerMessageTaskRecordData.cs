/*
 * Builds buyer-addressed message task records from orders or buyer profiles, each recipient
 * becoming one row whose values line up by position with a static array of placeholder keys. The
 * factories check their input, create the rows and wrap them in a SendMessageTaskRecord with the
 * message-center source, and the base class fills the placeholders before this class posts the
 * text.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using System;
using System.Linq;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Views.Message
{
    [Serializable]
    public class SendBuyerMessageTaskRecordData : SendMessageTaskRecordData
    {
        internal SendBuyerMessageTaskRecordData(params string[] arguments)
            : base(arguments)
        { }

        /// <summary>
        /// Arguments[0] is the buyer login id in both factory layouts, so the message goes to the
        /// buyer and not to an order.
        /// </summary>
        protected override bool SendMessage(MessageBLL bll, string content)
        {
            return bll.AddBuyerMsg(this.Arguments[0], content);
        }

        /// <summary>
        /// Four keys that match, by position, the four values the order-based factory puts in each
        /// row: login id, name, order count and joined order ids.
        /// </summary>
        public readonly static string[] ArgumentKeysByOrder = new string[] { lang.SendOrderMessageArgumentBuyerId, lang.SendOrderMessageArgumentBuyerName,
        lang.SendOrderMessageArgumentRelatedOrderCount,lang.SendOrderMessageArgumentRelatedOrderIds};

        public readonly static string[] ArgumentKeysByBuyer = new string[] { lang.SendOrderMessageArgumentBuyerId, lang.SendOrderMessageArgumentBuyerName};

        public readonly static string[] ArgumentKeysByTrackLogistics = new string[] { lang.SendOrderMessageArgumentBuyerId, lang.SendOrderMessageArgumentBuyerName,
        lang.SendOrderMessageArgumentRelatedOrderCount,lang.SendOrderMessageArgumentRelatedOrderIds
        ,lang.SendOrderMessageArgumentTrackingNumber
        ,lang.SendOrderMessageArgumentLogistics,lang.SendOrderMessageArgumentLogisticsStatus
        ,lang.SendOrderMessageArgumentLogisticsLaseEventTime,lang.SendOrderMessageArgumentLogisticsLaseEventMessage};

        public static SendMessageTaskRecord CreateTaskRecord(OnlineShop currentShop, bool isTask,bool isMergeByBuyer, AliOrder[] orders)
        {
            if (orders == null)
            {
                throw new ArgumentNullException("orders");
            }
            if (orders.Length == 0)
            {
                throw new ArgumentOutOfRangeException("orders");
            }

            List<SendBuyerMessageTaskRecordData> datas = new List<SendBuyerMessageTaskRecordData>();
            // When merging, orders with the same LoginId share one row; for example, orders 11 and
            // 12 from buyer A and 13 from B give A with count "2" and ids "11,12", and B with "1"
            // and "13".
            if (isMergeByBuyer)
            {
                foreach (var items in orders.GroupBy(tmp => tmp.BuyerInfo.LoginId))
                {
                    var itemArray = items.ToArray();
                    // Only the first order's buyer name in each group is used.
                    datas.Add(new SendBuyerMessageTaskRecordData(items.Key, itemArray[0].BuyerInfo.Name, itemArray.Length.ToString(),
                        string.Join(",", itemArray.Select(tmp => tmp.OrderID))));
                }
            }
            else
            {
                foreach (var item in orders)
                {
                    // Without merging, each order yields its own row with count "1", so a buyer
                    // with several orders gets several messages.
                    datas.Add(new SendBuyerMessageTaskRecordData(item.BuyerInfo.LoginId, item.BuyerInfo.Name, "1", item.OrderID.ToString()));
                }
            }
            return new SendMessageTaskRecord(currentShop, isTask,MsgSources.MsgCenter, ArgumentKeysByOrder, datas.ToArray());
        }

        public static SendMessageTaskRecord CreateTaskRecord(OnlineShop currentShop, bool isTask, BuyerPersonInfo[] buyers)
        {
            if (buyers == null)
            {
                throw new ArgumentNullException("buyers");
            }
            if (buyers.Length == 0)
            {
                throw new ArgumentOutOfRangeException("buyers");
            }
            SendBuyerMessageTaskRecordData[] datas = new SendBuyerMessageTaskRecordData[buyers.Length];
            for (int i = 0; i < datas.Length; i++)
            {
                // Only login id and name are set, to match the two keys of ArgumentKeysByBuyer;
                // the record constructor rejects a first row whose argument count differs from the
                // key count.
                datas[i] = new SendBuyerMessageTaskRecordData(buyers[i].LoginId, buyers[i].Name);
            }
            return new SendMessageTaskRecord(currentShop, isTask,MsgSources.MsgCenter, ArgumentKeysByBuyer, datas);
        }
    }
}
