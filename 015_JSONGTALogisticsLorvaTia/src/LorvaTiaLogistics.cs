/*
 * Implements the carrier plug-in for one logistics company: order creation and label printing both
 * hand off to modal windows, tracking lookup is not supported, and a single PDF label can be
 * fetched directly. Label requests here and in the print window are signed with an MD5 of two
 * client account values and a millisecond timestamp, then posted to the label endpoint. The reply
 * becomes PDF bytes, a URL returned as UTF-8 bytes, or an exception carrying the server code and
 * message.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using JSON.GTA.Logistics.LorvaTia.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;
using JSON.GTA.ControlLibrary;
namespace JSON.GTA.Logistics.LorvaTia
{
    class LorvaTiaLogistics : ILogistics2, IDisposable, ILogistics5
    {
        /// <summary>
        /// 物流公司
        /// </summary>
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.LorvaTia; }
        }

        /// <summary>
        /// 创建订单
        /// </summary>
        /// <param name="datas">包裹数据</param>
        /// <returns></returns> 
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // An order counts only if it has both a receiver and a receiver country. If no order
            // qualifies, no dialog opens and false is returned. When at least one qualifies, the
            // dialog still receives the whole collection, including the incomplete orders.
            if (datas.Where(d => d.Receiver != null && d.Receiver.Country != null).ToArray().Length == 0)
                return false;
            return CreateOrder.ShowDialog(datas, type);
        }

        /// <summary>
        /// 根据包裹运物流信息获取询物流公司和运单号。
        /// </summary>
        /// <param name="package">要获取物流信息的包裹。</param>
        /// <returns>返回的物流信息，如果没获取到为 null 。</returns>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 获取打印国际物流单标签。
        /// </summary>
        /// <param name="type">店铺类型。</param>
        /// <param name="packageList">要获取的包裹数据列表。</param>
        /// <returns></returns>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            List<string> nos = new List<string>();
            // Every package's tracking number is collected in order, including null or empty ones.
            // The print window sends them all as one batch.
            foreach (var package in packageList)
            {
                nos.Add(package.TrackingNumber);
            }
            // Only an explicit true dialog result counts as success; false and null both give
            // false.
            if (new PrintLabelView(nos.ToArray()).ShowDialog() == true)
                return true;
            else
                return false;
        }

        public void Dispose()
        {
        }

        private string GetAccounString(LogisticsPacket package)
        {
            var datas = Helper.GetClientAccount();
            // Counts from the code's epoch at 08:00 rather than midnight, measured against UTC
            // now. The value is therefore 8 hours (28,800,000 ms) below a plain Unix millisecond
            // timestamp.
            var ts = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 8, 0, 0)).TotalMilliseconds;
            // The signature is the MD5 of the first account value, the timestamp and the second
            // account value joined as text. For example, values "12" and "k" with timestamp 5 hash
            // the text "125k". This request always asks for the fixed FILE_STORE_PDF type for one
            // tracking number.
            a<string, string, long, string, int, string, ArrayList> requestWrapper =
                new a<string, string, long, string, int, string, ArrayList>("sGetLabel", datas[0], ts,
                    Helper.GenMD5(datas[0] + ts + datas[1], Encoding.UTF8), 1,
                    "FILE_STORE_PDF", new ArrayList() { package.TrackNumber });

            return JsonConvert.SerializeObject(requestWrapper);
        }
        /// <summary>
        /// 获取Pdf标签
        /// </summary>
        /// <param name="type"></param>
        /// <param name="package"></param>
        /// <returns></returns>
        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            byte[] file = null;
            using (var webc = new WebClient())
            {
                var requestStr = GetAccounString(package);
                webc.Headers.Add("Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
                file = webc.UploadData(Helper.GetLabel, "POST", Encoding.UTF8.GetBytes(requestStr));
                var headers=  webc.ResponseHeaders;
                // Only these two exact Content-Type strings are taken as PDF. Any other header
                // value is parsed as a JSON status reply.
                if(headers.GetValues("Content-Type")[0] == "application/pdf" || headers.GetValues("Content-Type")[0] == "application/pdf;charset=UTF-8" )
                {
                    //直接返回pdf文件流
                    return file;
                }
                else
                {
                    JObject ret = JObject.Parse(Encoding.UTF8.GetString(file));
                    int ErrCode = ret.Value<int>("ReturnValue");
                    string ErrMsg = ret.Value<string>("cMess");
                    // A positive ReturnValue with "http" in cMess means the label is hosted
                    // elsewhere, so the URL text is returned as bytes. Anything else throws with
                    // code and text joined by a colon.
                    if(ErrCode>0&&ErrMsg.Contains("http"))
                    {
                        //返回文件的url
                        return Encoding.UTF8.GetBytes(ErrMsg);
                    }
                    else
                        throw new Exception(ErrCode+":"+ErrMsg);
                }
            }
        }
    }
}
