/*
 * Connects the 4PX carrier to the host's logistics interfaces. Creating orders and printing labels
 * open dialogs. Looking up tracking numbers and downloading PDFs call 4PX directly with the token
 * of the first open account from Helper. The last tracking lookup response is kept in a field, and
 * Dispose drops it. GetPostData builds the form body that GetPdfLabel posts to Helper.PrintUri.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Authentication;
using System.Text;
using System.Xml;

namespace JSON.GTA.Logistics.FourPX
{
    public class FourPXLogistics : ILogistics2, IDisposable, ILogistics5
    {
        /// <summary>
        /// 快递公司
        /// </summary>
        public LogisticsCompany Company
        {
            get
            {
                return LogisticsCompany.FourPX;
            }
        }

        /// <summary>
        /// 创建订单
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, JSON.GTA.API.Contract.ShopType type)//创建订单
        {
            return LogisticsOrders.ShowDialog(datas, type);
        }

        /// <summary>
        /// 查询物流信息
        /// </summary>
        /// <param name="package"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, JSON.GTA.API.Contract.ShopType type)//查询物流信息
        {
            // Verification is true when accounts are stored and otherwise depends on the login
            // dialog; when it is false, control falls through to the not-found exception.
            if (Helper.Verification())
            {
                // Takes the first open account in stored order. Only one package code is sent, and
                // the loop returns the tracking number of the first response item whose ack is
                // "Success".
                string token = (from t in Helper.GetAccounts()
                                where t.IsOpen
                                select t).FirstOrDefault().Token;
                response = OrderOnline.EnsureInstance(token).FindTrackingNumber(new string[] { package.PackageCode });
                foreach (JSON.GTA.Logistics.FourPX.OrderOnlineToolService.findTrackingNumberResponse item in response)
                {
                    if (item.ack == "Success")
                    {
                        return new LogisticsResult2(item.trackingNumber, null);
                    }
                }
            }
            // Reached both when verification fails and when no item reports Success, so callers
            // get the same exception in either case.
            throw new Exception("单号不存在");
        }

        private JSON.GTA.Logistics.FourPX.OrderOnlineToolService.findTrackingNumberResponse[] response;

        /// <summary>
        /// 打印标签
        /// </summary>
        /// <param name="packageList"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool GetPrintLabels(LogisticsPackage[] packageList, JSON.GTA.API.Contract.ShopType type) //打印标签
        {
            List<string> list = new List<string>();
            foreach (LogisticsPackage item in packageList)
            {
                // A post account id, when present, is used instead of the tracking number as the
                // label key; GetPdfLabel uses the same rule.
                list.Add(!string.IsNullOrWhiteSpace(item.PostAccountId) ? item.PostAccountId : item.TrackingNumber);
            }
            return new PrintLabels(list.ToArray()).ShowDialog() == true;
        }

        /// <summary>
        /// Only drops the cached lookup response, which is the one field this class holds.
        /// </summary>
        public void Dispose()
        {
            if (this.response != null)
            {
                this.response = null;
            }
        }

        /// <summary>
        /// Builds the POST body: the token first, then a labelRequest XML asking for one PDF label
        /// of size 80x90 for the given number.
        /// </summary>
        private string GetPostData(string trac)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("token=" + Helper.Token());
            builder.Append("&request=");
            builder.Append("<labelRequest><printConfig>");
            builder.Append("<labelFormat>pdf</labelFormat>");
            builder.Append("<labelType>1</labelType>");
            builder.Append("<labelSize>label_80x90</labelSize>");
            builder.Append("<label>");
            builder.Append("<isPrintPeihuo>N</isPrintPeihuo>");
            builder.Append("</label>");
            builder.Append("</printConfig><trackingNumbers>");
            builder.Append("<trackingNumber>" + trac + "</trackingNumber>");
            builder.Append("</trackingNumbers></labelRequest>");
            return builder.ToString();
        }

        public byte[] GetPdfLabel(LogisticsPacket package, JSON.GTA.API.Contract.ShopType type)
        {
            using (WebClient wc = new WebClient())
            {
                wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                // The reply is decoded as UTF-8 and kept in r so every failure path can report it.
                string r = Encoding.UTF8.GetString(wc.UploadData(Helper.PrintUri, "POST", Encoding.UTF8.GetBytes(this.GetPostData(!string.IsNullOrWhiteSpace(package.PostAccountId) ? package.PostAccountId : package.TrackNumber))));
                try
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.LoadXml(r);
                    // Expects a success element whose text parses as a boolean. On true, a data
                    // element holds the URL of the PDF, which is downloaded with the same client.
                    if (bool.Parse(doc.GetElementsByTagName("success")[0].InnerText))
                    {
                        string url = doc.GetElementsByTagName("data")[0].InnerText;
                        return wc.DownloadData(url);
                    }
                }
                catch
                {
                    // Any exception in the try block, whether from parsing, a missing element or
                    // the download, is replaced by one whose message is the raw reply.
                    throw new Exception(r);
                }
                // Reached when success parses as false.
                throw new Exception(r);
            }
        }
    }
}
