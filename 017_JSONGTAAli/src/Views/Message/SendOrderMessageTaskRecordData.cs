/*
 * Builds an order-message task record with one row per order, using the order id, buyer name,
 * tracking numbers and logistics names as placeholder values, and posts each row's text to its
 * order through AddOrderMsg.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using System;
using System.Linq;

namespace JSON.GTA.Ali.Views.Message
{
    [Serializable]
    public class SendOrderMessageTaskRecordData : SendMessageTaskRecordData
    {
        internal SendOrderMessageTaskRecordData(params string[] arguments)
            : base(arguments)
        { }

        public long OrderId
        {
            get
            {
                // The factory below writes the order id text into Arguments[0], so parsing it
                // gives back the numeric id.
                return long.Parse(this.Arguments[0]);
            }
        }

        protected override bool SendMessage(MessageBLL bll, string content)
        {
            return bll.AddOrderMsg(long.Parse(this.Arguments[0]), content);
        }

        public readonly static string[] ArgumentKeysByOrder = new string[] { lang.SendOrderMessageArgumentOrderId,lang.SendOrderMessageArgumentBuyerName,lang.SendOrderMessageArgumentTrackingNumber
        ,lang.SendOrderMessageArgumentLogistics};


        public readonly static string[] ArgumentKeysByTrackLogistics = new string[] { lang.SendOrderMessageArgumentOrderId,lang.SendOrderMessageArgumentBuyerName,
        lang.SendOrderMessageArgumentTrackingNumber
        ,lang.SendOrderMessageArgumentLogistics,lang.SendOrderMessageArgumentLogisticsStatus
        ,lang.SendOrderMessageArgumentLogisticsLaseEventTime,lang.SendOrderMessageArgumentLogisticsLaseEventMessage};

        public static SendMessageTaskRecord CreateTaskRecord(OnlineShop currentShop, bool isTask, AliOrder[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            if (items.Length == 0)
            {
                throw new ArgumentOutOfRangeException("items");
            }

            SendOrderMessageTaskRecordData[] datas = new SendOrderMessageTaskRecordData[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                // The tracking number and logistics slots start empty, so orders without packet
                // data still match the four keys and their placeholders become blank.
                string[] arguments = new string[]{ items[i].OrderID.ToString(), items[i].BuyerInfo != null ? items[i].BuyerInfo.Name : string.Empty
                    , string.Empty
                    ,string.Empty};
                if (items[i].OrderPacketInfoList != null)
                {
                    // Only packets with a logistics entry and a non-blank tracking number are
                    // kept, and both joined lists come from this same array, so the nth tracking
                    // number pairs with the nth carrier name.
                    var opi = items[i].OrderPacketInfoList.Where(tmp => tmp.Logistics != null && !String.IsNullOrWhiteSpace(tmp.TrackingNumber)).ToArray();
                    if (opi != null)
                    {
                        arguments[2] = string.Join(",", opi.Select(tmp => tmp.TrackingNumber));
                        arguments[3] = string.Join(",", opi.Select(tmp => tmp.Logistics.DisplayName));
                    }
                }
                datas[i] = new SendOrderMessageTaskRecordData(arguments);
            }
            // The order-message source gives the record its 1500-character content limit.
            return new SendMessageTaskRecord(currentShop, true, MsgSources.OrderMsg, ArgumentKeysByOrder, datas.ToArray());
        }
    }
}
