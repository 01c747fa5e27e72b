/*
 * Carrier entry point. Creating orders opens the CreateOrder window. Labels are opened by URL from
 * their tracking number, or downloaded as a PDF through a signed request. Tracking lookup is not
 * supported, because numbers come back when an order is submitted.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.SmartParcel
{
    /// <summary>
    /// UBI SmartParcel：提交订单(CreateOrder窗口，提交时即得到跟踪号)、打印标签
    /// </summary>
    public class SmartParcelLogistics : ILogistics2, ILogistics5, IDisposable
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.SmartParcel; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // If no order has a receiver with a country, the window is not shown and false is
            // returned.
            return datas.Any(d => d.Receiver != null && d.Receiver.Country != null) && CreateOrder.ShowDialog(datas, type);
        }

        /// <summary>
        /// 跟踪号在提交时已经返回，没有单独的查询
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            throw new NotSupportedException();
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // Packages without a tracking number are skipped, and the method returns true even
            // when none are opened.
            foreach (var package in packageList.Where(p => !string.IsNullOrWhiteSpace(p.TrackingNumber)))
            {
                LogisticsClientHelper.OpenUri(string.Format(Helper.labelUrl, package.TrackingNumber));
            }
            return true;
        }

        /// <summary>
        /// 一个包裹的PDF标签(带WallTech签名的GET)
        /// </summary>
        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            // Expects a stored two-entry account; this method never prompts for login.
            var account = Helper.ApiTokenAndKey();
            string url = string.Format(Helper.labelUrl, package.TrackNumber);
            // RFC1123 format in UTC. The same string is sent in the date header and included in
            // the signed text.
            string date = string.Format("{0:R}", DateTime.UtcNow);
            using (var client = new WebClient())
            {
                client.Headers.Add("X-WallTech-Date", date);
                // The signed text is the method, the date and the full URL joined by newlines,
                // keyed with account[1]. The header value is the scheme, the token, a colon and
                // the signature.
                client.Headers.Add("Authorization", "WallTech " + account[0] + ":" + Helper.EncodeAuth("GET" + "\n" + date + "\n" + url, account[1]));
                try
                {
                    return client.DownloadData(url);
                }
                catch (WebException)
                {
                    throw new NotFoundServiceException();
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
